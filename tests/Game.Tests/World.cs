using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts from a cleared engine world, with the project's assets registered and a temporary data folder.</summary>
public abstract class World : IDisposable {
	protected readonly string dataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

	protected World() {
		Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", dataPath);
		EngineHost.Reset();
		ProjectAssets.Register();
	}

	public void Dispose() {
		EngineHost.Reset();
		if (Directory.Exists(dataPath)) Directory.Delete(dataPath, true);
	}

	protected static T Make<T>(string name = "Object") where T : Component {
		return new GameObject(name).AddComponent<T>();
	}
}
