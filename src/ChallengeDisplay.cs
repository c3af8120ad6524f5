using UnityEngine;

/// <summary>
/// The panel beside the challenge map that ChallengeMenu fills with the selected challenge.
/// </summary>
public class ChallengeDisplay : MonoBehaviour
{
    public TextMesh nameText;
    public TextMesh worldText;
    public TextMesh descriptionText;
    public TextMesh recordText;
    public TextMesh medalsText;

    /// <summary>
    /// One per medal tier, loosest first, like Challenge.clearTimes.
    /// </summary>
    public TextMesh[] clearTimeTexts = new TextMesh[3];

    /// <summary>
    /// The selected challenge's three medals; earned ones are lit.
    /// </summary>
    public SpriteRenderer[] recordMedals = new SpriteRenderer[3];
    public Color unearnedColor = new Color(0f, 0f, 0f, 0.5f);

    /// <summary>
    /// Indexed by world + 1: the centre (-1), then the four quadrants (0 to 3).
    /// </summary>
    public string[] worldNames = { "satura", "forest", "island", "prison", "nightmare" };

    /// <summary>
    /// Colours the name by difficulty (0 to 3).
    /// </summary>
    public Color[] difficultyColors = { Color.green, Color.yellow, Color.red, Color.magenta };

    /// <summary>
    /// How far a new medal pops out before it shrinks back to its normal size.
    /// </summary>
    public float popScale = 1.5f;

    /// <summary>
    /// The space poster's six fragments, and the board their flight home starts from.
    /// </summary>
    public GameObject[] fragments = new GameObject[6];
    public Transform grid;

    private int shownRating = -1;
    private int shownMedals;

    private void Update()
    {
        for (int i = 0; i < this.recordMedals.Length; i++)
        {
            this.recordMedals[i].transform.localScale = Vector3.MoveTowards(this.recordMedals[i].transform.localScale, Vector3.one, Time.deltaTime * 2);
        }

        this.medalsText.transform.localScale = Vector3.MoveTowards(this.medalsText.transform.localScale, Vector3.one, Time.deltaTime * 2);
    }

    public void SetName(string newName)
    {
        this.nameText.text = newName;
    }

    public void SetWorld(int world)
    {
        this.worldText.text = this.worldNames[world + 1];
    }

    public void SetDescription(string newDescription)
    {
        this.descriptionText.text = newDescription;
    }

    public void SetClearTimes(float[] times)
    {
        for (int i = 0; i < this.clearTimeTexts.Length; i++)
        {
            this.clearTimeTexts[i].text = FormatTime(times[i]);
        }
    }

    /// <summary>
    /// A record below 0 means none yet.
    /// </summary>
    public void SetRecord(float record)
    {
        this.recordText.text = record < 0 ? "--:--" : FormatTime(record);
    }

    /// <summary>
    /// Lights one medal per rating step (-1 none, 2 all three); new ones pop out.
    /// </summary>
    public void SetRecordMedals(int rating, bool newMedals)
    {
        for (int i = 0; i < this.recordMedals.Length; i++)
        {
            this.recordMedals[i].color = i <= rating ? Color.white : this.unearnedColor;

            if (newMedals && i <= rating && i > this.shownRating)
            {
                this.recordMedals[i].transform.localScale = Vector3.one * this.popScale;
            }
        }

        this.shownRating = rating;
    }

    public void SetDifficultyColor(int difficulty)
    {
        this.nameText.color = this.difficultyColors[difficulty];
    }

    /// <summary>
    /// The map's medal total; it pops out when newMedals brings it up.
    /// </summary>
    public void SetMedals(int medals, bool newMedals)
    {
        this.medalsText.text = medals.ToString();

        if (newMedals && medals > this.shownMedals)
        {
            this.medalsText.transform.localScale = Vector3.one * this.popScale;
        }

        this.shownMedals = medals;
    }

    /// <summary>
    /// Whole seconds as minutes and seconds; e.g. 75 gives "1:15".
    /// </summary>
    private static string FormatTime(float seconds)
    {
        int total = Mathf.FloorToInt(seconds);
        return (total / 60) + ":" + (total % 60).ToString("00");
    }
}
