using UnityEngine;

/// <summary>
/// The achievements AchievementTracker.Init reads; shows a newly completed one for showTime seconds.
/// </summary>
public class AchievementViewer : MonoBehaviour {
	public AchievementData[] achievements = new AchievementData[0];
	public LocalizedText display;
	public float showTime = 3.0f;

	private float showTimer = 0.0f;

	void Update() {
		if (showTimer > 0) {
			showTimer -= Time.deltaTime;
			if (showTimer <= 0 && display) {
				display.Erase();
			}
		}
	}

	public void ShowAchievement(int index) {
		if (display) {
			display.Write(achievements[index].key);
		}
		showTimer = showTime;
	}

	/// <summary>
	/// Marks every achievement incomplete and hides the notice.
	/// </summary>
	public void ClearAll() {
		foreach (AchievementTracker.AchievementData achievement in AchievementTracker.achievements) {
			achievement.isComplete = false;
		}
		showTimer = 0.0f;
		if (display) {
			display.Erase();
		}
	}
}
