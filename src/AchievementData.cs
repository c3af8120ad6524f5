/// <summary>
/// One achievement as set in the AchievementViewer's inspector.
/// </summary>
[System.Serializable]
public class AchievementData {
	public string key;
	public AchievementTracker.AchievementData.CheckStat[] checkStat = new AchievementTracker.AchievementData.CheckStat[0];
	public bool add = false;
	public string[] unlocks = new string[0];
}
