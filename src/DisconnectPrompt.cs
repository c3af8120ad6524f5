/*
 * Handles a disconnect prompt: menu-next disconnects, menu-back calls DontDisconnect, and either
 * answer destroys the prompt object.
 */
using UnityEngine;

public class DisconnectPrompt : MonoBehaviour
{
	void Start ()
	{
	
	}

	void Update ()
	{
		if (InputParser.GetMenuNextDown ()) {
			if (NetworkManager.instance) {
				NetworkManager.instance.Disconnect ();
			}
			Destroy (gameObject);
		} else if (InputParser.GetMenuBackDown ()) {
			if (NetworkManager.instance) {
				NetworkManager.instance.DontDisconnect ();
			}
			Destroy (gameObject);
		}
	}

	void OnDestroy ()
	{
	
	}
}
