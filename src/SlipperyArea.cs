/*
 * Holds a slipperiness setting, default 70, and filters trigger enter and exit events to
 * Player-tagged objects.
 */
using UnityEngine;

public class SlipperyArea : MonoBehaviour
{
	public float slipperiness = 70;

	void OnTriggerEnter(Collider other)
	{
		if (other.gameObject.tag == "Player")
		{
           
		}
	}

	void OnTriggerExit(Collider other)
	{
		if (other.gameObject.tag == "Player")
		{
            
		}
	}
}
