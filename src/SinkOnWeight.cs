/*
 * Sinks a target object while at least one Player-tagged collider is inside this trigger, then
 * raises it back to its starting position once the trigger is empty. Enter and exit events keep a
 * count and per-player slots indexed by MovementController.playerNum. Update also releases slots
 * whose player object was destroyed, so those players still leave the count.
 */
using UnityEngine;

public class SinkOnWeight : MonoBehaviour
{
	public float downSpeed;
	public float upSpeed;
	public GameObject target;
	private int playersIn;
	private bool weight;
	private Vector3 originalPosition;

	/// <summary>
	/// Nine slots, so playerNum must be 0–8.
	/// </summary>
	private GameObject[] playerObjects = new GameObject[9];
	private bool[] playerShouldBeThere = new bool[9];

	private void Start()
	{
        originalPosition = target.transform.position;
	}

	private void Update()
	{
		if (weight)
		{
			// Moves downSpeed / 100 units each frame with no lower bound. For example, downSpeed 5
			// sinks 0.05 per frame.
			target.transform.position += new Vector3(0, -downSpeed / 100f, 0);
		}
		else
		{
			if (target.transform.position.y < originalPosition.y)
			{
				target.transform.position += new Vector3(0, upSpeed / 100f, 0);
				// Snaps to the original position if the last step overshot, so the target never
				// ends above its start.
				if (target.transform.position.y > originalPosition.y)
				{
					target.transform.position = originalPosition;
				}
			}
		}

		for (int i = 0; i < 9; i += 1)
		{
			// A destroyed player raises no exit event, and Unity's null check on a destroyed
			// object catches it here.
			if (playerShouldBeThere[i] && playerObjects[i] == null)
			{
				playerShouldBeThere[i] = false;
				playersIn -= 1;
				if (playersIn == 0)
				{
					weight = false;
				}
			}
		}
	}

	private void OnTriggerEnter(Collider other)
	{
		if(other.gameObject.tag == "Player")
		{
            if (playersIn == 0)
            {
                weight = true;
            }
			playersIn += 1;
			int playerNum = other.GetComponent<MovementController>().playerNum;
			playerObjects[playerNum] = other.gameObject;
			playerShouldBeThere[playerNum] = true;
		}
	}

	private void OnTriggerExit(Collider other)
	{
        if (other.gameObject.tag == "Player")
        {
            playersIn -= 1;
            if (playersIn == 0)
            {
                weight = false;
            }
            int playerNum = other.GetComponent<MovementController>().playerNum;
            playerObjects[playerNum] = null;
			playerShouldBeThere[playerNum] = false;
        }
    }
}
