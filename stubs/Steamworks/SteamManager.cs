// Stand-in for Steamworks.NET: SteamManager, its helper script. Steam is up once one has awoken; it runs the
// callbacks every frame and lives across scene loads.
using UnityEngine;
using Steamworks;

public class SteamManager : MonoBehaviour {
	static SteamManager instance;
	bool initialized;

	public static bool Initialized { get { return instance != null && instance.initialized; } }

	void Awake() {
		if (instance != null) {
			Destroy(gameObject);
			return;
		}
		instance = this;
		DontDestroyOnLoad(gameObject);
		initialized = SteamAPI.Init();
	}

	void Update() {
		if (initialized) SteamAPI.RunCallbacks();
	}
}
