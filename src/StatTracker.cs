using System.Collections.Generic;

/// <summary>
/// The player's lifetime stats; each change is checked against the achievements that watch it.
/// </summary>
public static class StatTracker {
	[System.Serializable]
	public class Stat {
		public string key;
		public int value;
		public string toString;

		public Stat(string newKey, int newValue, string newToString) {
			key = newKey;
			value = newValue;
			toString = newToString;
		}
	}

	static List<Stat> stats;

	public static void ModStat(string key, int amount) {
		SetStat(key, GetStat(key) + amount);
	}

	public static void SetStat(string key, int value) {
		Stat stat = Find(key);
		if (stat == null) {
			stat = new Stat(key, 0, key);
			Stats().Add(stat);
		}
		stat.value = value;
		if (SteamManager.Initialized) {
			Steamworks.SteamUserStats.SetStat(key, value);
		}

		foreach (int achievement in AchievementTracker.GetWatchers(key)) {
			AchievementTracker.CheckAchievement(achievement);
		}
	}

	public static int GetStat(string key) {
		Stat stat = Find(key);
		return stat != null ? stat.value : 0;
	}

	/// <summary>
	/// Forgets every stat (the save itself is cleared by SaveManager.ClearData).
	/// </summary>
	public static void ResetStats() {
		stats = new List<Stat>();
	}

	/// <summary>
	/// Stores the stats, the achievements and what they unlock, then saves.
	/// </summary>
	public static void SaveStats(bool forceSave) {
		SaveManager.SaveStatArray(Stats().ToArray());
		// Before AchievementTracker.Init an empty list would overwrite the saved flags.
		if (AchievementTracker.achievements.Length > 0) {
			AchievementTracker.SaveAchievements();
			AchievementTracker.CheckAllUnlocks();
		}
		SaveManager.saveFile.statsSaved = true;
		SaveManager.saveWhenAble = true;
		SaveManager.SaveData(forceSave);
	}

	// The stats are read from the save on first use.
	static List<Stat> Stats() {
		if (stats == null) {
			stats = new List<Stat>(SaveManager.LoadStatArray());
		}
		return stats;
	}

	static Stat Find(string key) {
		return Stats().Find(s => s.key == key);
	}
}
