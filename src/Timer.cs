/*
 * Counts timeLeft down on every unpaused frame and copies it to timerRenderer. In levels other
 * than index 0, reaching zero loads the next level. In level 0 it instead advances a menu, then
 * pauses with 11 seconds left. Each level load restores the inspector value, except menu scenes
 * and "JWhiteboxEverything", which start paused at 11.
 */
using UnityEngine;

public class Timer : MonoBehaviour
{

    public float timeLeft = 60f;
    public int fontSize = 160;
    public FontStyle fontStyle;
    public bool paused;
    public Color fontColor = Color.white;
    private float timeReset;
    private GUIStyle guiStyle;
    public TimerRenderer timerRenderer;

    // Use this for initialization
    void Start()
    {
        // Captures the inspector value before a menu scene overrides it.
        timeReset = timeLeft;
        guiStyle = new GUIStyle();
        if (Application.loadedLevelName.Contains("Menu"))
        {
            timeLeft = 11f;
            paused = true;
        }
        guiStyle.fontSize = fontSize;
        guiStyle.fontStyle = fontStyle;
        guiStyle.normal.textColor = fontColor;
        guiStyle.alignment = TextAnchor.MiddleCenter;
    }

    // Update is called once per frame
    void Update()
    {
        if (!paused)
        {
            timeLeft -= Time.deltaTime;
            if (Application.loadedLevel != 0)
            {
                // timeLeft is not reset here. OnLevelWasLoaded restores it once the new level
                // loads.
                if (timeLeft <= 0f)
                {
                    GameManager gameManager = (GameManager) GameManager.instance.GetComponent(typeof(GameManager));
                    gameManager.LoadNextLevel();
                }
            }
            else if (Application.loadedLevel != Application.levelCount - 1)
            {
                // Applies in level 0 when it is not also the last level. "MenuDemo" advances
                // DemoMenu, and any other scene advances PartyMenu.
                if (Application.loadedLevelName == "MenuDemo")
                {
                    if (timeLeft <= 0f)
                    {
                        DemoMenu demoMenu = (DemoMenu) GameObject.Find("_DemoMenu").GetComponent(typeof(DemoMenu));
                        timeLeft = 11f;
                        paused = true;
                        demoMenu.goToNext();
                    }
                }
                else
                {
                    if (timeLeft <= 0f)
                    {
                        PartyMenu partyMenu = (PartyMenu) GameObject.Find("_PartyMenu").GetComponent(typeof(PartyMenu));
                        timeLeft = 11f;
                        paused = true;
                        partyMenu.goToNext();
                    }
                }
            }
        }
        // Runs while paused too, so the renderer always gets the current value.
        timerRenderer.timeLeft = timeLeft;
    }

    void OnLevelWasLoaded(int level)
    {
        timeLeft = timeReset;
        if (Application.loadedLevelName.Contains("Menu") ||Application.loadedLevelName == "JWhiteboxEverything")
        {
            timeLeft = 11f;
            paused = true;
        }
        else
        {
            paused = false;
        }
    }

    void OnGUI()
    {
    }
}
