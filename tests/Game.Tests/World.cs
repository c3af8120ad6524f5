using System;
using System.IO;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts from a cleared engine world, with the project's assets registered and a temporary data folder.</summary>
public abstract class World : IDisposable {
	protected readonly string dataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

	protected World() {
		Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", dataPath);
		EngineHost.Reset();
		ProjectAssets.Register();
		// A transition or an online menu of an earlier test may have left these on: statics outlive the world.
		InputParser.pause = NetworkManager.tryingToConnect = false;
	}

	public void Dispose() {
		EngineHost.Reset();
		if (Directory.Exists(dataPath)) Directory.Delete(dataPath, true);
	}

	protected static T Make<T>(string name = "Object") where T : Component {
		return new GameObject(name).AddComponent<T>();
	}

	protected static Camera MainCamera(Vector3 position, string name = "Main Camera") {
		Camera camera = Make<Camera>(name);
		camera.tag = "MainCamera";
		camera.transform.position = position;
		return camera;
	}

	protected static GameManager Manager() {
		GameObject go = null;
		EngineHost.Build(() => go = Scenes.GameManagerObject());
		return go.GetComponent<GameManager>();
	}

	/// <summary>The example's run level loaded with these slots ready; returns the players it spawned, by number.
	/// The level and the players are awake, their Start still to come.</summary>
	protected static MovementController[] RunLevel(params int[] ready) {
		Scenes.Register();
		CostumesManager costumes = Manager().GetComponent<CostumesManager>();
		foreach (int slot in ready) costumes.SetReadyPlayers(slot, true);
		Application.LoadLevel(Scenes.RunLevelScene);
		EngineHost.Frame();
		MovementController[] players = Object.FindObjectsOfType<MovementController>();
		Array.Sort(players, (a, b) => a.playerNum - b.playerNum);
		return players;
	}

	/// <summary>A key tapped as a player would: one frame down, then time for the game to settle.</summary>
	protected static void Tap(KeyCode key, float wait = 0.3f) {
		EngineHost.Tap(key);
		EngineHost.Run(wait);
	}

	/// <summary>A key held, then seen released, as loops that wait for a key over frames need.</summary>
	protected static void PressAndRelease(KeyCode key) {
		EngineHost.Press(key);
		EngineHost.Frames(2);
		EngineHost.Release(key);
		EngineHost.Frames(2);
	}

	/// <summary>A click on the target through the frame loop's mouse messages, then time for the game to settle.</summary>
	protected static void Click(Camera camera, Component target) {
		EngineHost.SetMouse(camera.WorldToScreenPoint(target.transform.position));
		EngineHost.MouseButton(0, true);
		EngineHost.Frame();
		EngineHost.MouseButton(0, false);
		EngineHost.Run(0.3f);
	}

	protected static void Until(Func<bool> done) {
		for (int i = 0; i < 1200 && !done(); i++) EngineHost.Frame();
		Assert.True(done());
	}

	protected static bool Playing(string clip) {
		return Array.Exists(Object.FindObjectsOfType<AudioSource>(), s => s.isPlaying && s.clip.name == clip);
	}
}
