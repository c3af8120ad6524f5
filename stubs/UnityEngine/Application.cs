// Stand-in for the engine (Unity): Application, the scene list and the program's life.
using System;
using System.IO;

namespace UnityEngine {
	public static class Application {
		public static int loadedLevel { get; internal set; }
		public static string loadedLevelName { get; internal set; } = "";
		public static int levelCount { get { return EngineHost.sceneNames.Count; } }
		public static string persistentDataPath {
			get {
				string path = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
				if (string.IsNullOrEmpty(path)) path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "GameData");
				Directory.CreateDirectory(path);
				return path;
			}
		}

		public static void LoadLevel(int index) { Check(index); EngineHost.pendingLevel = index; }
		public static void LoadLevel(string name) { LoadLevel(EngineHost.SceneIndex(name)); }
		public static AsyncOperation LoadLevelAsync(int index) {
			Check(index);
			EngineHost.pendingAsync = new AsyncOperation { level = index };
			return EngineHost.pendingAsync;
		}
		public static AsyncOperation LoadLevelAsync(string name) { return LoadLevelAsync(EngineHost.SceneIndex(name)); }
		static void Check(int index) { if (index < 0 || index >= levelCount) throw new ArgumentException("Level " + index + " is not in the scene list"); }

		/// <summary>As the engine does when it quits, PlayerPrefs are saved.</summary>
		public static void Quit() { PlayerPrefs.Save(); EngineHost.quitRequested = true; }
		/// <summary>This stand-in is no licensed engine: the answer is always no.</summary>
		public static bool HasProLicense() { return false; }
	}
}
