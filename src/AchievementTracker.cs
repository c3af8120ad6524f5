/*
 * Keeps an in-memory list of achievements, built from the definitions on GameManager's
 * AchievementViewer and merged with completion flags saved under "Achievements". Init must run
 * first, since the other methods read the shared achievements array and viewer it sets. Stats
 * drive progress: GetWatchers finds the achievements that list a stat key, and CheckAchievement
 * compares stat values to targets. CompleteAchievement then sets the flag, shows it on the viewer,
 * reports it to Steam and saves. When Steam is in use, startup flags come from Steam rather than
 * being recomputed from stats.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public static class AchievementTracker {
	private static AchievementViewer viewer;
	public static AchievementData[] achievements = new AchievementData[0];
	/// <summary>
	/// Makes Init a one-time call until ResetAchievements clears this flag.
	/// </summary>
	private static bool initialized = false;

	public static void Init() {
		if (!initialized) {
			initialized = true;
			viewer = GameManager.instance.GetComponent<AchievementViewer> ();

			// Without a viewer there are no definitions, so the array stays empty and every lookup
			// returns false.
			if (viewer != null) {
				bool[] tempData = SaveManager.LoadBoolArray ("Achievements");


				// Saved flags are matched by position only when their count equals the definition
				// count.
				if (VerifyAchievements (tempData)) {
					string listString = string.Empty;
					
					achievements = new AchievementData[viewer.achievements.Length];
					for (int i = 0; i < viewer.achievements.Length; i++) {
						achievements [i] = new AchievementData (viewer.achievements [i].key, viewer.achievements [i].checkStat, tempData [i], viewer.achievements [i].add);
						listString += viewer.achievements [i].key + ": " + tempData [i] + ", ";
					}

					CheckAllAchievements();
				} else {
					achievements = new AchievementData[viewer.achievements.Length];
					for (int i = 0; i < viewer.achievements.Length; i++) {
						achievements [i] = new AchievementData (viewer.achievements [i].key, viewer.achievements [i].checkStat, false, viewer.achievements[i].add);
					}

					// On a count mismatch, only the overlapping positions are copied; for example,
					// 5 definitions and 3 saved flags fill the first 3 and leave the last 2 false.
					if (tempData.Length > 0) {
						for (int i = 0; i < Mathf.Min (achievements.Length, tempData.Length); i++) {
							achievements [i].isComplete = tempData [i];
						}
					}

					CheckAllAchievements();
				}
			}
		}
	}

	/// <summary>
	/// Linear search by key that returns the first match, or false for an unknown key.
	/// </summary>
	public static bool GetAchievement(string tarKey) {
		for (int i = 0; i < achievements.Length; i++) {
			if (achievements [i].key == tarKey) {
				return achievements [i].isComplete;
			}
		}

		return false;
	}

	public static bool GetAchievement(int index) {
		if (index < achievements.Length) {
			return achievements [index].isComplete;
			
		}
		
		return false;
	}

	/// <summary>
	/// Returns false for an unknown key or an achievement already complete, so repeat calls do not
	/// show or save again.
	/// </summary>
	public static bool CompleteAchievement(string tarKey) {
		for (int i = 0; i < achievements.Length; i++) {
			if (achievements [i].key == tarKey) {
				return CompleteAchievement (i);
			}
		}
		
		return false;
	}

	public static bool CompleteAchievement(int index) {
		if (index < achievements.Length && !achievements[index].isComplete) {
			if (index < achievements.Length) {
				achievements [index].isComplete = true;
				viewer.ShowAchievement (index);

				// Steam is told only when its manager is initialized, but the local flag is set
				// either way.
				if (SteamManager.Initialized) {
					Steamworks.SteamUserStats.SetAchievement(achievements[index].key);
				}

				StatTracker.SaveStats(true);
				return true;
			}
			
			return false;
		} else {
			return false;
		}
	}

	public static void PrintAchievements() {
		for (int i = 0; i < achievements.Length; i++) {
			Debug.Log(achievements[i].key + ": " + achievements[i].isComplete);
		}
	}

	public static void SaveAchievements() {
		bool[] tempDatas = new bool[achievements.Length];
		for (int i = 0; i < achievements.Length; i++) {
			tempDatas[i] = achievements[i].isComplete;
		}

		SaveManager.SaveBoolArray ("Achievements", tempDatas);
	}

	#region WATCHERS
	/// <summary>
	/// Returns the indices of achievements that list the stat key; an achievement listing the key
	/// twice appears twice.
	/// </summary>
	public static int[] GetWatchers(string tarKey) {
		List<int> watchingAchievement = new List<int>();
		for (int i = 0; i < achievements.Length; i++) {
			for (int s = 0; s < achievements[i].checkStat.Length; s++) {
				if (achievements[i].checkStat[s].key == tarKey) {
					watchingAchievement.Add(i);
				}
			}
		}

		if (watchingAchievement.Count > 0) {
			return watchingAchievement.ToArray ();
		} else {
			return new int[0];
		}
	}

	/// <summary>
	/// With allCheck set, a met condition sets the flag without showing it on the viewer or saving,
	/// which the startup sweep relies on.
	/// </summary>
	public static void CheckAchievement(int index, bool allCheck = false) {
		// An achievement with no stat conditions is never unlocked here.
		if (achievements [index].checkStat.Length > 0) {
			bool unlock = true;
			// Additive mode sums every listed stat and compares the total with the target of the
			// last entry; for example, stats of 3 and 4 with a last target of 6 give 7 >= 6, which
			// unlocks it. Otherwise each stat must reach its own target.
			if (achievements[index].add) {

				int currCount = 0;
				int tarCount = 0;
				for (int i = 0; i < achievements[index].checkStat.Length; i++) {
					currCount += StatTracker.GetStat(achievements[index].checkStat[i].key);

					tarCount = achievements[index].checkStat[i].tarValue;
				}

				unlock = currCount >= tarCount;
			} else {
				for (int i = 0; i < achievements[index].checkStat.Length; i++) {
					unlock = unlock && StatTracker.GetStat (achievements [index].checkStat [i].key) >= achievements [index].checkStat [i].tarValue;
				}
			}

			if (unlock && !allCheck) {
				CompleteAchievement (index);
			} else if (unlock && allCheck && !achievements[index].isComplete) {
				if (SteamManager.Initialized) {
					Steamworks.SteamUserStats.SetAchievement(achievements [index].key);
					Steamworks.SteamUserStats.StoreStats();
				}

				achievements [index].isComplete = true;
			}
		}
	}

	[System.Serializable]
	public class AchievementData
	{
		[System.Serializable]
		public class CheckStat {
			public string key;
			public int tarValue;

			/// <summary>
			/// A single-key condition defaults to a target of 1, so the stat must be at least 1.
			/// </summary>
			public CheckStat(string newKey) {
				key = newKey;
				tarValue = 1;
			}

			public CheckStat(string newKey, int newTar) {
				key = newKey;
				tarValue = newTar;
			}
		}

		public string key;
		public bool isComplete = false;
		public CheckStat[] checkStat = new CheckStat[0];
		public bool add = false;
		
		public AchievementData(string newKey, bool newComplete = false, bool newAdd = false) {
			key = newKey;
			isComplete = newComplete;
			checkStat = new CheckStat[0];
			add = newAdd;
		}
		
		public AchievementData(string newKey, CheckStat[] newCheckStat, bool newComplete = false, bool newAdd = false) {
			key = newKey;
			isComplete = newComplete;
			checkStat = newCheckStat;
			add = newAdd;
		}
	}

	/// <summary>
	/// Clears the state so that the next Init rebuilds the array from the viewer and the saved
	/// data.
	/// </summary>
	public static void ResetAchievements() {
		initialized = false;
		achievements = new AchievementData[0];
		PrintAchievements ();
	}

	#endregion

	#region STEAM
	private static void CheckAllAchievements() {
		// With Steam active, Steam's state overwrites a local flag wherever its query succeeds;
		// otherwise incomplete stat-based achievements are rechecked quietly.
		if (GameSettings.instance.useSteam && SteamManager.Initialized) {
			bool unlocked;
			for (int i = 0; i < achievements.Length; i++) {
				if(Steamworks.SteamUserStats.GetAchievement(achievements[i].key, out unlocked)) {
					achievements[i].isComplete = unlocked;
				}
			}
		} else {
			for (int i = 0; i < achievements.Length; i++) {
				if(!achievements[i].isComplete && achievements[i].checkStat.Length > 0) {
					CheckAchievement(i, true);
				}
			}
		}
	}
	#endregion

	#region UNLOCKS

	/// <summary>
	/// Applies the unlock lists of completed achievements, relying on the viewer definitions
	/// sharing indices with the achievements array.
	/// </summary>
	public static void CheckAllUnlocks() {
		for (int i = 0; i < achievements.Length; i++) {
			if (achievements [i].isComplete) {
				if (viewer.achievements [i].unlocks.Length > 0) {
					CheckUnlocks (viewer.achievements [i].unlocks);
				}
			}
		}
	}

	public static void CheckUnlocks(string[] newUnlocks) {
		for (int i = 0; i < newUnlocks.Length; i++) {
			UnlockTracker.SetUnlocked(newUnlocks[i]);
		}
	}

	private static bool VerifyAchievements(bool[] tempData) {
		if (viewer.achievements.Length == tempData.Length) {
			return true;
		} else {
			return false;
		}
	}
	#endregion
}
