/*
 * Displays timeLeft, written by Timer, as a countdown for the last ten seconds, using either a
 * sprite or a GUI label.
 */
using UnityEngine;

public class TimerRenderer : MonoBehaviour
{

    public float timeLeft = 45f;
    public int fontSize = 10;
    public FontStyle fontStyle;
    public Color fontColor;
    private GUIStyle guiStyle;
    public bool usingSprites = true;
    /// <summary>
    /// Indexed by whole seconds. It needs 11 entries, because 10.0 floors to index 10.
    /// </summary>
    public Sprite[] numbers;
    private SpriteRenderer renderer;

    // Use this for initialization
    void Start()
    {
        guiStyle = new GUIStyle();
        guiStyle.fontSize = fontSize;
        guiStyle.fontStyle = fontStyle;
        guiStyle.normal.textColor = fontColor;
        guiStyle.alignment = TextAnchor.MiddleCenter;
        renderer = (SpriteRenderer) gameObject.GetComponent(typeof(SpriteRenderer));
        renderer.enabled = false;
    }

    // Update is called once per frame
    void Update()
    {
        if (usingSprites)
        {
            // For example, 7.4 shows numbers[7]. The sprite is hidden at 0 or below, and above 10.
            if (timeLeft <= 10 && timeLeft > 0)
            {
                renderer.enabled = true;
                renderer.sprite = numbers[Mathf.FloorToInt(timeLeft)];
            }
            else
            {
                renderer.enabled = false;
            }
        }
    }

    void OnGUI()
    {
        if (!usingSprites)
        {
            if (timeLeft <= 10)
            {
                // Rounds up, so 7.4 shows 8. There is no lower bound, so 0 and negative values
                // also show.
                GUI.Label(new Rect(Screen.width * .5f - 50, Screen.height * .33f - 10, 100, 20), "" + Mathf.Ceil(timeLeft), guiStyle);
            }
        }
    }
}
