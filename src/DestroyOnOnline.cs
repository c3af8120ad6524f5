/*
 * Destroys its own object at start whenever a network manager instance exists.
 */
using UnityEngine;

public class DestroyOnOnline : MonoBehaviour
{
	void Start ()
	{
		if (NetworkManager.instance) {
			Destroy (gameObject);
		}
	}
}
