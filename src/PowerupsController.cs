using UnityEngine;

/// <summary>
/// Sits on "_LevelManager": the level's power-up state and settings.
/// </summary>
public class PowerupsController : MonoBehaviour {
	public bool[] extraPunch = new bool[9]; //per player: the next punch is the extra punch (attack 4), lost on death
	public float lightningSeconds = 3.0f; //how long the lightning stuns
	public GameObject electrifiedHueObject; //the effect put on a stunned male skeleton
	public GameObject electrifiedValObject; //the effect put on a stunned female skeleton
	public float runningHorizontalOffset; //where the dash trail sits relative to the player
	public float runningVerticalOffset;

	//whether this player's power-up holds a changed time scale: no power-up here changes it
	public bool IsSwitching(int player) {
		return false;
	}

	public void NoMoreTimeScale() {
	}
}
