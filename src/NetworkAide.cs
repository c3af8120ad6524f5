/*
 * Relays breakable hits and trigger switches to other Photon clients by array index. Start gives
 * each element its index and this relay, the Send methods broadcast buffered RPCs, and the RPC
 * handlers look the element up by index.
 */
using UnityEngine;

public class NetworkAide : Photon.MonoBehaviour
{
	public Breakable[] breakables;
	public TriggerScript[] triggers;

	void Start ()
	{
		// Null slots are skipped but keep their index, so indices line up across clients with the
		// same arrays.
		for (int f = 0; f < breakables.Length; f++) {
			if (breakables [f] != null) {
				breakables [f].PrepareNetwork (f, this);
			}
		}
		for (int g = 0; g < triggers.Length; g++) {
			if (triggers [g] != null) {
				triggers [g].PrepareNetwork (g, this);
			}
		}
	}

	public void SendBreakRPC (int num, int damage, int type, int player)
	{
		if (num != -1) {
			// OthersBuffered stores the call for players who join later and does not run it on the
			// sender.
			photonView.RPC ("Break", PhotonTargets.OthersBuffered, num, damage, type, player);
		}
	}

	[RPC]
	public void Break (int num, int damage, int type, int player)
	{
		// Out-of-range or negative indices from the network are ignored.
		if (breakables == null || num < 0 || num >= breakables.Length) {
			return;
		}
		if (breakables [num] != null) {
			breakables [num].Hit (damage, type, player, true);
		}
	}

	public void SendTriggerRPC (int num, bool on)
	{
		if (num != -1) {
			photonView.RPC ("Trigger", PhotonTargets.OthersBuffered, num, on);
		}
	}

	[RPC]
	public void Trigger (int num, bool on)
	{
		if (triggers == null || num < 0 || num >= triggers.Length) {
			return;
		}
		if (triggers [num] != null) {
			if (on) {
				triggers [num].Activate (true);
			} else {
				triggers [num].Disactivate (true);
			}
		}
	}
}
