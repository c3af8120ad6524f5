using UnityEngine;

/// <summary>
/// One cell of the challenge map: its lock, completion and record.
/// </summary>
public class Challenge : MonoBehaviour
{
    /// <summary>
    /// Grid position; a negative x marks the central challenge.
    /// </summary>
    public Vector2 coord;
    public string description = string.Empty;

    /// <summary>
    /// Times in seconds for one, two and three medals, loosest first.
    /// </summary>
    public float[] clearTimes = new float[3];

    /// <summary>
    /// Best time so far; below 0 means none yet.
    /// </summary>
    public float recordTime = -1f;

    /// <summary>
    /// -1 not cleared, 0 to 2 for one to three medals.
    /// </summary>
    public int completeRating = -1;
    public bool complete;
    public bool unlocked;

    /// <summary>
    /// 2 is a party challenge and 3 a boss; anything lower is a plain one.
    /// </summary>
    public int difficulty;

    /// <summary>
    /// In space, the poster fragment this cell brings home when first cleared; -1 for none.
    /// </summary>
    public int fragmentNum = -1;

    public string targetScene = string.Empty;
    public int targetChallenge;

    public void SetUnlocked(bool setValue)
    {
        this.unlocked = setValue;
    }

    /// <summary>
    /// Used on load, where only the flag is saved: the rating comes from recordTime.
    /// </summary>
    public void SetComplete(bool setValue)
    {
        int rating = -1;

        if (setValue)
        {
            rating = 0;

            for (int i = 1; i < this.clearTimes.Length; i++)
            {
                if (this.recordTime >= 0 && this.recordTime <= this.clearTimes[i])
                {
                    rating = i;
                }
            }
        }

        this.SetComplete(rating);
    }

    public void SetComplete(int rating)
    {
        this.completeRating = rating;
        this.complete = rating >= 0;
    }

    /// <summary>
    /// Each medal won on the map gets its own sound.
    /// </summary>
    public void NewMedal()
    {
        SoundManager.Play("GUI/Medal", false, 1f, false);
    }
}
