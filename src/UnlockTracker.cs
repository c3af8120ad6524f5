using System;
using System.Collections.Generic;

/// <summary>
/// What the player has unlocked and the downloadable content owned (none: nothing grants it).
/// </summary>
public static class UnlockTracker {
	public static List<DownloadableContent> dlcs = new List<DownloadableContent>();

	// The two main songs are never locked, so the song pickers always find one.
	static readonly string[] unlockedFromStart = { "MUS_MainMenuLoop", "MUS_MainLoop" };

	/// <summary>
	/// An empty key locks nothing.
	/// </summary>
	public static bool GetUnlocked(string key) {
		return key == "" || Array.IndexOf(unlockedFromStart, key) >= 0 ||
			Array.IndexOf(SaveManager.saveFile.unlocks, key) >= 0;
	}

	public static void SetUnlocked(string key) {
		if (!GetUnlocked(key)) {
			List<string> unlocks = new List<string>(SaveManager.saveFile.unlocks);
			unlocks.Add(key);
			SaveManager.saveFile.unlocks = unlocks.ToArray();
			SaveManager.saveWhenAble = true;
		}
	}
}
