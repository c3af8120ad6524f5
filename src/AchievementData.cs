/// <summary>
/// One achievement as set in the AchievementViewer's inspector: its key (also its Steam name), the
/// stats it watches (in add mode their sum is checked against the last target), and the unlock
/// keys it grants.
/// </summary>
[System.Serializable]
public class AchievementData {
	public string key;
	public AchievementTracker.AchievementData.CheckStat[] checkStat = new AchievementTracker.AchievementData.CheckStat[0];
	public bool add = false;
	public string[] unlocks = new string[0];
}
