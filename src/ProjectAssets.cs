using UnityEngine;

/// <summary>
/// The prefabs that the scripts load by a fixed path ("Music/_MusicPlayer"),
/// built in code in their plainest working form. The host registers them once at start-up with Register().
/// </summary>
public static class ProjectAssets {
	public static void Register() {
		EngineHost.RegisterAsset("Music/_MusicPlayer", EngineHost.BuildAsset(MusicPlayerPrefab));
	}

	static GameObject MusicPlayerPrefab() {
		GameObject player = new GameObject("_MusicPlayer");
		player.AddComponent<AudioSource>();
		player.AddComponent<MusicPlayer>();
		return player;
	}

}
