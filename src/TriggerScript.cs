using UnityEngine;

/// <summary>
/// A switch zone: the targets are on while a player stands in it; online, switches go through NetworkAide.
/// </summary>
public class TriggerScript : MonoBehaviour
{
	public GameObject[] targets = new GameObject[0];

	private int networkNum = -1;
	private NetworkAide networkAide;
	private int playersInside;

	public void PrepareNetwork(int newNum, NetworkAide newAide)
	{
		networkNum = newNum;
		networkAide = newAide;
	}

	void OnTriggerEnter(Collider other)
	{
		if (other.tag == "Player")
		{
			playersInside++;
			if (playersInside == 1)
			{
				Activate(false);
			}
		}
	}

	void OnTriggerExit(Collider other)
	{
		if (other.tag == "Player" && playersInside > 0)
		{
			playersInside--;
			if (playersInside == 0)
			{
				Disactivate(false);
			}
		}
	}

	/// <summary>
	/// commandFromAide marks a switch replayed from the network, which is not sent back.
	/// </summary>
	public void Activate(bool commandFromAide)
	{
		Send(true, commandFromAide);
		foreach (GameObject target in targets)
		{
			target.SetActive(true);
		}
	}

	public void Disactivate(bool commandFromAide)
	{
		Send(false, commandFromAide);
		foreach (GameObject target in targets)
		{
			target.SetActive(false);
		}
	}

	private void Send(bool on, bool commandFromAide)
	{
		if (NetworkManager.instance && !commandFromAide && networkAide != null)
		{
			networkAide.SendTriggerRPC(networkNum, on);
		}
	}
}
