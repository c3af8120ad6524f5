using UnityEngine;

/// <summary>
/// Build-wide switches, set in the inspector.
/// </summary>
public class GameSettings : MonoBehaviour {
	public static GameSettings instance;

	// With Steam running, achievements are read from Steam rather than from the local save.
	public bool useSteam = true;

	void Awake() {
		instance = this;
	}
}
