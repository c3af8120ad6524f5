/*
 * Start caches the main camera, GameManager and PlayerSpawner, and records the camera's starting
 * position as the title view. It also starts the GameManager's audio and moves the intro text 8
 * units down. Once startDelay has run out, Update moves the text back at 32 units per second and
 * the camera toward cameraTarget at cameraSpeed. goToNext counts calls in state, and only the
 * first call changes anything.
 */
using UnityEngine;

/// <summary>
/// Pitch menu screen. After startDelay it slides the intro text into place, and a menu next press on
/// the title view goes on through goToNext, which pans the camera to the player screen.
/// </summary>
public class PitchMenu : MonoBehaviour
{

    public float startDelay = 1f;
    public float cameraSpeed = 400;
    public float endDelay = 5;
    public Font guiFont;
    public GameObject introText;
    private Camera camera;
    private GameManager gameManager;
    private PlayerSpawner playerSpawner;
    private Vector3 titleScreen;
    private Vector3 playerScreen;
    private Vector3 introTextInit;
    private GUIStyle guiStyle;
    /// <summary>
    /// Nine entries, all true. They are passed to setPlaying in Start and again in goToNext.
    /// </summary>
    bool[] isPlaying = {true, true, true, true, true, true, true, true, true};
    private Vector3 cameraTarget;
    private int state;
    private bool playListSelected;
    public int[] playListPreset;
    private bool sellSheet;

    // Use this for initialization
    void Start()
    {
        camera = Camera.main.GetComponent<Camera>();
        gameManager = (GameManager) GameManager.instance.GetComponent(typeof(GameManager));
        playerSpawner = (PlayerSpawner) GameManager.instance.GetComponent(typeof(PlayerSpawner));
        playerSpawner.setPlaying(isPlaying);
        titleScreen = new Vector3(camera.transform.position.x, camera.transform.position.y, camera.transform.position.z);
        // Fixed world position of the player screen view.
        playerScreen = new Vector3(124, 12, -10);
        gameManager.GetComponent<AudioSource>().Play();
        cameraTarget = titleScreen;

        guiStyle = new GUIStyle();
        guiStyle.font = guiFont;
        guiStyle.fontSize = 100;
        guiStyle.alignment = TextAnchor.MiddleCenter;
        guiStyle.normal.textColor = Color.black;
        introTextInit = introText.transform.position;
        // Update moves the text back toward introTextInit.
        introText.transform.position += Vector3.up * -8;
    }

    // Update is called once per frame
    void Update()
    {
        if (startDelay > 0)
        {
            startDelay -= Time.deltaTime;
            return;
        }

        introText.transform.position = Vector3.MoveTowards(introText.transform.position, introTextInit, 32 * Time.deltaTime);

        // Input counts only while the target is still the title view. After goToNext changes the
        // target, later presses are ignored.
        if (cameraTarget == titleScreen && !sellSheet)
        {
            if (InputParser.GetMenuNextDown())
            {
                goToNext();
            }
        }
        if (camera.transform.position != cameraTarget)
        {
            // MoveTowards never overshoots. At 400 units per second and 60 fps, each step is about
            // 6.7 units.
            float step = cameraSpeed * Time.deltaTime;
            camera.transform.position = Vector3.MoveTowards(camera.transform.position, cameraTarget, step);
        }
    }

    void OnGUI()
    {
        
    }

    public void goToNext()
    {
        if (state == 0)
        {
            // Removes the object named "WaitGates" before the camera pans.
            Destroy(GameObject.Find("WaitGates"));
            cameraTarget = playerScreen;
            playerSpawner.setPlaying(isPlaying);
        }
        else if (state == 1)
        {
        }
        // Later calls reach states 1 and beyond, which do nothing.
        state++;
    }

    void drawActivate()
    {
        guiStyle.fontSize = 100;
    }

}
