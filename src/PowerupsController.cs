using UnityEngine;

/// <summary>
/// Sits on "_LevelManager" and holds the level's power-up state and settings that the players and the
/// lightning read.
/// </summary>
public class PowerupsController : MonoBehaviour {
	public bool[] extraPunch = new bool[9]; //per player: the next punch is the extra punch (attack 4), lost on death
	public float lightningSeconds = 3.0f; //how long the lightning stuns
	public GameObject electrifiedHueObject; //the effect put on a stunned male skeleton
	public GameObject electrifiedValObject; //the effect put on a stunned female skeleton
	public float runningHorizontalOffset; //where the dash trail sits relative to the player
	public float runningVerticalOffset;

	private int switchingPlayer = -1; //the player whose power-up changed the time scale, -1 for none

	//true while this player's power-up holds a changed time scale, so their death gives the normal time back
	public bool IsSwitching(int player) {
		return switchingPlayer == player;
	}

	//the round is over: no power-up holds the time scale from now on
	public void NoMoreTimeScale() {
		switchingPlayer = -1;
	}
}
