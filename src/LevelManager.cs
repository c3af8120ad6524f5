/*
 * Drives one level's camera and round flow. Update refreshes the tagged players each frame, passes
 * their state to Platform, kills any who leave the view and ends the round through GameManager
 * transitions. It also spawns coloured backplanes on a timer. LateUpdate then moves the camera
 * along scrollDir once players have moved; the speed comes from auto-scroll, sudden death,
 * catch-up after a waypoint, or how far a player has passed the scroll line. Waypoints chain the
 * camera from one Transform to the next, and CameraWaypoint components on them can change the
 * direction, offset and auto-scroll.
 */
using UnityEngine;

public class LevelManager : MonoBehaviour
{
    #region Level Info
    public string levelName = string.Empty;
    public string levelDescription = string.Empty;
    public string startingComment = "go";
    #endregion
    #region Camera Scroll / Zoom
    public ColourPalette levelPalette;

    /// <summary>
    /// When set, the all-dead round end passes the string returned by BowhemothManager.Respawn() to
    /// the transition.
    /// </summary>
    public bool isBowhemoth = false;
    /// <summary>
    /// Off-screen kills only run while autoZoom is off, because zooming out is then the response to
    /// a player leaving the view.
    /// </summary>
    public bool killOffscreen = true;
    /// <summary>
    /// Freezes every camera move in LateUpdate, including waypoint progress and auto-scroll.
    /// </summary>
    public bool lockCamera = false;
    public Vector3 scrollDir = Vector3.right;
    /// <summary>
    /// Distance from the camera, along the scroll line, to the point where the pushing line sits;
    /// players past that point pull the camera forward.
    /// </summary>
    public float scrollOffset = 0;
    public bool disableScrollLine = false;
    public bool drawScrollLine = false;
    /// <summary>
    /// A non-zero value replaces scrollDir as the line used to test players, while the camera still
    /// travels along scrollDir.
    /// </summary>
    public Vector3 scrollLineOverride = Vector3.zero;
    public float suddenDeathSpeed = 1;
    public float catchupSpeed = 15;
    /// <summary>
    /// Fraction used to find how far a leading player pulls the camera in one frame; with 0.15 and
    /// a player 4 units ahead of the line, the pull is 0.6 units.
    /// </summary>
    public float lerpRate = 0.15f;
    /// <summary>
    /// Start reads cameraWaypoint.Length, so it must be assigned, even if empty; an empty array
    /// turns waypoint following off.
    /// </summary>
    public Transform[] cameraWaypoint;
    public bool loopWaypoints = false;
    public bool waypointUsesScrollLine = false;

    public bool autoZoom = false;
    public float autoZoomSpeed = 5;
    /// <summary>
    /// x is the smallest and y the largest orthographic size that AutoZoom allows.
    /// </summary>
    public Vector2 autoZoomMinMax = new Vector2(10, 20);

    private void Start()
    {
        // Caches the GameManager and main camera transform; both are dereferenced every frame
        // afterward.
        gameManager = (GameManager)GameManager.instance.GetComponent(typeof(GameManager));

        if (gameManager.transition == null)
        {
            gameManager.transition = transition;
        }

        mainCamera = Camera.main.transform;

        Platform.ClearPlayerData();

        // Waypoint following is on only when at least one waypoint is assigned.
        if (cameraWaypoint.Length == 0)
        {
            useWaypoints = false;
        }
        else
        {
            useWaypoints = true;
        }

        if (useWaypoints)
        {
            // The first leg aims from the camera's starting spot toward waypoint 0, and that
            // position is kept so Update can notice if the waypoint moves.
            scrollDir = cameraWaypoint[0].position - mainCamera.position;
            startWaypoint = cameraWaypoint[0].position;
        }

        // Online play or game mode 4 forces constant sudden-death scrolling at the online speed.
        if (NetworkManager.instance != null || GameManager.instance.gameMode == 4)
        {
            suddenDeathSpeed = onlineScrollSpeed;
            forceSuddenDeath = true;
        }

        guiStyle = new GUIStyle();
        guiStyle.font = timerFont;
        guiStyle.fontSize = 200;
        guiStyle.alignment = TextAnchor.MiddleCenter;
        guiStyle.normal.textColor = Color.black;

        // The first backplane appears after one full switchRate has passed.
        switchTimer = switchRate;
    }

    private void Update()
    {
        if (useWaypoints) 
        {
            // If waypoint 0 moves, for example under animation, the direction is re-aimed from the
            // camera's current position.
            if (startWaypoint != cameraWaypoint[0].position)
            {
                scrollDir = cameraWaypoint[0].position - mainCamera.position;
                startWaypoint = cameraWaypoint[0].position;
            }
        }

        // The list is refreshed each frame by tag; LateUpdate and AutoZoom use this same array.
        playerList = GameObject.FindGameObjectsWithTag("Player");

        MovementController tempController;

        foreach (GameObject tempPlayer in playerList)
        {
            tempController = tempPlayer.GetComponent<MovementController>();
            if (tempController != null)
            {
                // Publishes each player's number, position, height scale, collider and up
                // direction for Platform to read.
                Platform.SetPlayerData(tempController.playerNum, tempPlayer.transform.position, tempPlayer.transform.localScale.y, tempController.collider, tempController.GetUpDir());
            }
            tempController = null;
        }

        if (autoZoom)
        {
            AutoZoom (playerList);
        }

        if (levelEnd == false && LevelTransition.instance == null)
        {
            if (killOffscreen && !autoZoom)
            {
                MovementController tempController2;
                foreach (GameObject tempPlayer in playerList)
                {
                    tempController2 = tempPlayer.GetComponent<MovementController>();
                    // Bounds are measured from the camera centre: 28 units left or right, 18 below
                    // and 23 above. The death angle and offset depend on which side was crossed,
                    // so a player left behind at x = camera − 30 dies with angle 90.
                    if ((mainCamera.position.x - tempPlayer.transform.position.x) > 28)
                    {
                        if (tempController2 != null)
                            tempController2.Kill(tempPlayer.transform.position + new Vector3(3, 0, 0), 90, false, true, false, false, false);
                    }
                    else if ((mainCamera.position.x - tempPlayer.transform.position.x) < -28)
                    {
                        if (tempController2 != null)
                            tempController2.Kill(tempPlayer.transform.position + new Vector3(3, 0, 0), 270, false, true, false, false, false);
                    }
                    else if ((mainCamera.position.y - tempPlayer.transform.position.y) > 18)
                    {
                        if (tempController2 != null)
                            tempController2.Kill(tempPlayer.transform.position + new Vector3(0, 4, 0), 0, true, false, false, false, false);
                    }
                    else if ((mainCamera.position.y - tempPlayer.transform.position.y) < -23)
                    {
                        if (tempController2 != null)
                            tempController2.Kill(tempPlayer.transform.position + new Vector3(0, 9, 0), 180, true, false, false, false, false);
                    }
                }
                // A gamepad index of -1 falls back to player 0, the player that the
                // single-survivor check compares against.
                int tempID = InputParser.GetGamePad() == -1 ? 0 : InputParser.GetGamePad();

                if (gameManager.IsItCMaster())
                {
                    // The round ends when nobody is left, or when the only survivor is this local
                    // player.
                    if (playerList.Length == 0 || (playerList.Length == 1 && playerList[0].GetComponent<MovementController>().playerNum == tempID))
                    {
                        levelEnd = true;

                        if (Application.loadedLevelName != "MenuPressScore")
                        {
                            if (colourmasterFirstPlayer == -1)
                            {
                                int tempPlayerCount = gameManager.GetComponent<PlayerSpawner>().PlayersNum();
                                // With no first player recorded, the local player scores half the
                                // spawned player count rounded up; 5 players give 3 points and 4
                                // give 2. The transition code then differs by that same case.
                                gameManager.updateScore(tempID, Mathf.CeilToInt(tempPlayerCount / 2f), false);
                            }
                            gameManager.CreateTransition(colourmasterFirstPlayer == -1 ? -10 : -11, -1, string.Empty, false);

                            if (gameManager.gameMode != 0)
                            {
                                StatTracker.ModStat("numComplete", 1);
                            }
                        }
                    }
                }

                // With everyone dead, the round ends only after the level has run for more than 2
                // seconds, and never in king-of-the-hill mode or on the score menu scene.
                if (levelEnd == false && Application.loadedLevelName != "MenuPressScore" && playerList.Length == 0 && gameManager.IsItKoth() == false && Time.timeSinceLevelLoad > 2)
                {
                    levelEnd = true;
                    if (gameManager.gameMode != 0)
                    {
                        StatTracker.ModStat("numComplete", 1);
                    }
                    gameManager.CreateTransition(-5, -1, isBowhemoth && BowhemothManager.bowhemothManager != null ? BowhemothManager.bowhemothManager.Respawn() : string.Empty, false);
                }
                else if (levelEnd == false && lastStandingWins && playerList.Length == 1 && FindObjectOfType<StartingGrid>().startingTimer <= -1)
                {
                    if (gameManager.gameMode != 0)
                    {
                        StatTracker.ModStat("numComplete", 1);
                    }
                    int match_winner = playerList[0].GetComponent<MovementController>().playerNum;
                    gameManager.updateScore(match_winner, 1, false);
                    // The tiebreaker achievement needs a tied score and a winner controlled on
                    // this machine.
                    if (gameManager.isItTie() && NetworkManager.playersIControl[match_winner])
                    {
                        AchievementTracker.CompleteAchievement("tiebreaker");
                    }
                    SoundManager.Play("GUI/Win");
                    levelEnd = true;
                    // levelEnd is set before the transition, so this and the other end checks run
                    // at most once per level.
                    gameManager.CreateTransition(match_winner, -1);
                }
            }
            
            if (pauseTimer == false)
            {
                // levelTime counts down only while pauseTimer is false and the level has not
                // ended; once it reaches zero it logs every frame and does nothing else.
                levelTime -= Time.deltaTime;
                if (levelTime <= 0)
                {
                    Debug.Log("Pause Timer just got triggered.  What are we doing here?");
                }
            }
        }

        if (backplane != null)
        {
            if (switchTimer <= 0)
            {
                // Adding switchRate rather than resetting keeps any overshoot, so the average
                // spawn rate stays at one backplane per switchRate seconds.
                switchTimer += switchRate;
                // The backplane appears at the camera's x and y, at depth 21, rotated 270 degrees
                // about x.
                GameObject tempPlane = (GameObject)Instantiate(backplane, new Vector3(mainCamera.position.x, mainCamera.position.y, 21), Quaternion.Euler(270, 0, 0));
                if (colorSequence == string.Empty)
                {
                    // An empty colorSequence means random colours, so NextColor never reads an
                    // empty string.
                    tempPlane.GetComponent<BackPlane>().SetColor(RandBackColor());
                }
                else
                {
                    tempPlane.GetComponent<BackPlane>().SetColor(NextColor());
                }
                // animationModifier speeds up the fade and shortens the life together; a value of
                // 2 halves the lifetime and doubles the animator speed.
                tempPlane.GetComponent<BackPlane>().lifetime /= animationModifier;
                tempPlane.GetComponent<Animator>().speed *= animationModifier;
            }
            else
            {
                switchTimer -= Time.deltaTime;
            }
        }
    }

    /// <summary>
    /// The camera runs in LateUpdate so that it follows player positions already updated this
    /// frame.
    /// </summary>
    private void LateUpdate()
    {
        if (!lockCamera)
        {
            Vector3 currentScrollLine;
            if (scrollLineOverride != Vector3.zero)
            {
                currentScrollLine = scrollLineOverride.normalized;
            }
            else
            {
                currentScrollLine = scrollDir.normalized;
            }

            // Sudden death starts when one player or none remain, or when Start forced it. Online,
            // the last-man speed then replaces suddenDeathSpeed for the rest of the level.
            if (playerList.Length <= 1 || forceSuddenDeath)
            {
                suddenDeath = true;
                if (playerList.Length <= 1)
                {	
                    if (NetworkManager.instance != null)
                        suddenDeathSpeed = onlineLastManSpeed;
                }
            }
            else
            {
                suddenDeath = false;
            }

            if (useWaypoints)
            {
                bool reachedWaypoint = false;
                Vector3 cameraToWaypoint = new Vector3(cameraWaypoint[currWaypoint].position.x - (mainCamera.position.x + currentScrollLine.x * scrollOffset),
                                                    cameraWaypoint[currWaypoint].position.y - (mainCamera.position.y + currentScrollLine.y * scrollOffset), 0);

                // A waypoint counts as reached once it lies more than 90 degrees from the scroll
                // line as seen from the pushing point, so it has fallen behind that point.
                if (QuickAngle(currentScrollLine, cameraToWaypoint) > 90)
                    reachedWaypoint = true;

                if (reachedWaypoint)
                {
                    bool waypointUsedScrollDir = false;
                    scrollLineOverride = Vector3.zero;
                    CameraWaypoint newWaypoint = cameraWaypoint[currWaypoint].gameObject.GetComponent<CameraWaypoint>();
                    Debug.Log("Reached waypoint " + cameraWaypoint[currWaypoint].name);
                    if (newWaypoint != null)
                    {
                        // A CameraWaypoint component may change the auto-scroll, direction, offset
                        // and line override; a bare Transform just stops auto-scroll.
                        waypointUsedScrollDir = GetWaypoint(newWaypoint);
                    }
                    else
                    {
                        autoScroll = false;
                    }

                    // Sets catch-up mode, so the camera moves at catchupSpeed while a player stays
                    // ahead of the line.
                    catchingUp = true;
                    Vector3 tempCamWaypoint = cameraWaypoint[currWaypoint].position;

                    currWaypoint++;

                    // After the last waypoint the index wraps to 0 when looping; otherwise
                    // waypoints are switched off and scrollDir keeps its last value.
                    if (currWaypoint == cameraWaypoint.Length)
                    {
                        if (loopWaypoints)
                        {
                            currWaypoint = 0;
                        }
                        else
                        {
                            useWaypoints = false;
                        }
                    }
                    if (useWaypoints && !waypointUsedScrollDir)
                    {
                        // Unless the waypoint set its own direction, the next leg runs from the
                        // reached waypoint to the next one.
                        scrollDir = cameraWaypoint[currWaypoint].position - tempCamWaypoint;
                    }

                    // The line is recomputed because GetWaypoint may have changed scrollDir or the
                    // override in this same frame.
                    if (scrollLineOverride != Vector3.zero)
                    {
                        currentScrollLine = scrollLineOverride.normalized;
                    }
                    else
                    {
                        currentScrollLine = scrollDir.normalized;
                    }
                }
            }

            bool lerpCam = false;
            targetPosition = mainCamera.position;
            float lerpVelocity = 0;
            Vector3 playerVector = Vector3.zero;
            if (drawScrollLine)
            {
                Debug.DrawRay(mainCamera.position + currentScrollLine * scrollOffset,
                    new Vector3(currentScrollLine.y, -currentScrollLine.x, 0) * 100);
                Debug.DrawRay(mainCamera.position + currentScrollLine * scrollOffset,
                    new Vector3(-currentScrollLine.y, currentScrollLine.x, 0) * 100);

                Debug.DrawLine(mainCamera.position, mainCamera.position + (currentScrollLine * scrollOffset));
            }
            foreach (GameObject tempPlayer in playerList)
            {
                // Players whose colour number is 9 are ignored for camera pushing and get no
                // distance recorded.
                if (tempPlayer && GameManager.instance.GetComponent<CostumesManager>().GetColorNum(tempPlayer.GetComponent<MovementController>().playerNum) != 9)
                {
                    Vector3 playerToScrollLine = new Vector3(tempPlayer.transform.position.x - (mainCamera.position.x + currentScrollLine.x * scrollOffset),
                                                        tempPlayer.transform.position.y - (mainCamera.position.y + currentScrollLine.y * scrollOffset), 0);
                    if (drawScrollLine)
                    {
                        Debug.DrawRay(mainCamera.position + currentScrollLine * scrollOffset, playerToScrollLine, Color.green);
                    }
                    // Stores how far along scrollDir the player is from the pushing point,
                    // unsigned, in a slot indexed by player number.
                    playerDistances[tempPlayer.GetComponent<MovementController>().playerNum] = Vector3.Magnitude(Vector3.Project(playerToScrollLine, scrollDir));

                    // Only players in front of the pushing point, under 90 degrees from the line,
                    // pull the camera.
                    if (QuickAngle(currentScrollLine, playerToScrollLine) < 90 && !disableScrollLine)
                    {
                        lerpCam = true;
                        if (currentScrollLine.normalized == scrollDir.normalized)
                        {
                            targetPosition = mainCamera.position + Vector3.Project(playerToScrollLine, scrollDir);
                        }
                        else
                        {
                            targetPosition = mainCamera.position + scrollDir.normalized * (Vector3.Project(playerToScrollLine, currentScrollLine).magnitude / (Mathf.Cos(Mathf.Deg2Rad * QuickAngle(currentScrollLine, scrollDir))));
                        }

                        // Keeps the largest single-frame pull among the leading players; this
                        // value is a per-frame distance and is not scaled by deltaTime.
                        lerpVelocity = Mathf.Max(lerpVelocity, (Vector3.Lerp(mainCamera.position, targetPosition, lerpRate) - mainCamera.position).magnitude);
                    }
                }
            }

            // Catch-up lasts only while some player is still ahead of the line, and it ends on the
            // first frame with none.
            catchingUp = lerpCam && catchingUp;

            if (autoScroll || suddenDeath || catchingUp || lerpCam)
            {
                // Takes the fastest active mode, converted to distance for this frame; with
                // auto-scroll at 5, sudden death at 1 and deltaTime 0.02, the camera moves 0.1
                // units.
                float finalVelocity = Time.deltaTime *
                    Mathf.Max((autoScrollSpeed * BoolToFloat(autoScroll)),
                    (suddenDeathSpeed * BoolToFloat(suddenDeath)),
                    (catchupSpeed * BoolToFloat(catchingUp)));

                // During catch-up the player pull is ignored, so the camera moves at catchupSpeed
                // alone.
                if (!catchingUp)
                {
                    finalVelocity = Mathf.Max(finalVelocity, lerpVelocity);
                }

                // Moves toward a point 100 scrollDir lengths ahead, so the camera travels straight
                // along scrollDir by finalVelocity.
                mainCamera.position = Vector3.MoveTowards(mainCamera.position, mainCamera.position + (scrollDir * 100), finalVelocity);
            }
        }

    }

    /// <summary>
    /// Applies a waypoint's settings and returns true only when it set scrollDir, so the caller
    /// knows not to aim at the next waypoint. A non-zero direction passed through TriggerAutoScroll
    /// also turns waypoint following off.
    /// </summary>
    public bool GetWaypoint(CameraWaypoint newWaypoint)
    {
        bool waypointUsedScrollDir = false;
        if (newWaypoint.activateAutoScroll)
        {
            TriggerAutoScroll(newWaypoint.activateAutoScroll, newWaypoint.scrollSpeedOverride, newWaypoint.scrollDirOverride);		
        }
        else
        {
            autoScroll = false;
        }
        if (newWaypoint.scrollDirOverride != Vector3.zero)
        {
            scrollDir = newWaypoint.scrollDirOverride;
            waypointUsedScrollDir = true;
        }
        if (newWaypoint.overrideScrollOffset == true)
        {
            scrollOffset = newWaypoint.newScrollOffset;
        }
        if (newWaypoint.scrollLineOverride != Vector3.zero)
        {
            scrollLineOverride = newWaypoint.scrollLineOverride;
        }
        return waypointUsedScrollDir;
    }

    /// <summary>
    /// Returns the distance recorded in the last LateUpdate, 0 for a player never measured; player
    /// numbers must be 0 to 8 to fit the 9-slot array.
    /// </summary>
    public float PlayerDistanceFromScroll(int playerNum)
    {
        return playerDistances[playerNum];
    }

    /// <summary>
    /// A zero direction or a zero speed leaves the current value as it is. A new direction also
    /// stops waypoint following, since fixed auto-scroll then takes over.
    /// </summary>
    public void TriggerAutoScroll(bool trigger, float scrollSpeed, Vector3 newScrollDir)
    {
        autoScroll = trigger;
        if (newScrollDir.magnitude != 0)
        {
            scrollDir = newScrollDir;
            useWaypoints = false;
        }
        if (scrollSpeed != 0)
        {
            autoScrollSpeed = scrollSpeed;
        }
    }

    /// <summary>
    /// Grows the orthographic size by autoZoomSpeed per second while any player is more than 28
    /// units away horizontally or 18 vertically. The size is clamped to autoZoomMinMax; with speed
    /// 5 and deltaTime 0.02 it rises by 0.1 per frame.
    /// </summary>
    private void AutoZoom(GameObject[] playerList)
    {
        bool needToMoveBack = false;
        bool needToMoveForward = false;
        foreach (GameObject tempPlayer in playerList)
        {
            if (Mathf.Abs(mainCamera.position.x - tempPlayer.transform.position.x) > 28)
            {
                needToMoveBack = true;
            }
            else if (Mathf.Abs(mainCamera.position.y - tempPlayer.transform.position.y) > 18)
            {
                needToMoveBack = true;
            }
        }

        Camera.main.orthographicSize = Mathf.Clamp(
            Camera.main.orthographicSize + 
            ((BoolToFloat(needToMoveBack) - 
            BoolToFloat(needToMoveForward)) * 
            (autoZoomSpeed * Time.deltaTime)), 
            autoZoomMinMax.x, 
            autoZoomMinMax.y);

    }


    /// <summary>
    /// True from reaching a waypoint until no player is ahead of the scroll line.
    /// </summary>
    private bool catchingUp;


    #endregion

    #region Level Clean Up

    public bool showTimer = true;

    public float animationModifier = 1;

    public float levelTime = 60;
    public Font timerFont;
    public float switchRate = 1.4f;

    public bool pauseTimer;

    private bool suddenDeath = false;

    private bool autoScroll;
    public float autoScrollSpeed = 5.0f;

    public float onlineScrollSpeed = 3.0f;
    public float onlineLastManSpeed = 7.0f;

    private Vector3 targetPosition;

    private bool forceSuddenDeath;

    private GUIStyle guiStyle;

    public GameObject backplane;

    private int lastColor = -1;

    public string colorSequence;

    public bool lastStandingWins;

    /// <summary>
    /// -1 means no first player is recorded; it chooses both the score award and the transition
    /// code when the colour-master round ends.
    /// </summary>
    public int colourmasterFirstPlayer = -1;

    public bool checkpointReached = false;
    #endregion

    private float switchTimer = 0;

    private int RandBackColor()
    {
        // Online, colours come from GameManager, so every client can get the same value.
        if (NetworkManager.instance != null)
            return gameManager.getRandBackColor();
        
        int tempColor = lastColor;
        // Rerolls until the colour differs from the previous one; with lastColor at -1 the first
        // roll is always accepted. Random.Range(0,4) returns 0 to 3.
        while (tempColor == lastColor)
        {
            tempColor = Random.Range(0,4);
        }
        lastColor = tempColor;
        return tempColor;
    }

    private int NextColor()
    {
        // Reads the first digit, then rotates it to the end, so "0312" returns 0 and becomes
        // "3120".
        int tempColor = (int)char.GetNumericValue(colorSequence[0]);
        colorSequence = colorSequence.Substring(1)+colorSequence[0];
        // A character that is not a digit 0 to 3, which includes non-digits that give -1, falls
        // back to a random colour.
        if (tempColor < 0 || tempColor > 3)
        {
            if (NetworkManager.instance != null)
                return gameManager.getRandBackColor();
            else
                return Random.Range(0, 4);
        }
        return tempColor;
    }

    private float BoolToFloat (bool tempBool)
    {
        if (tempBool)
            return 1.0f;
        return 0.0f;
    }

    private bool levelEnd = false;

    private Transform mainCamera;

    private GameObject[] playerList;
    private GameManager gameManager;

    public GameObject transition;
    public string forceNextLevel;

    private bool useWaypoints = false;
    private Vector3 startWaypoint;

    /// <summary>
    /// One slot per player number 0 to 8, filled in LateUpdate and read through
    /// PlayerDistanceFromScroll.
    /// </summary>
    float[] playerDistances = new float[9];

    private int currWaypoint = 0;

    /// <summary>
    /// Returns the angle between two vectors in degrees, 0 to 180. A zero-length vector gives NaN,
    /// and then both the over-90 and under-90 tests in LateUpdate are false.
    /// </summary>
    private float QuickAngle(Vector3 a, Vector3 b)
    {
        return Mathf.Acos ((a.x * b.x + a.y * b.y + a.z * b.z) / (Mathf.Sqrt (a.x * a.x + a.y * a.y + a.z * a.z) * (Mathf.Sqrt (b.x * b.x + b.y * b.y + b.z * b.z)))) * Mathf.Rad2Deg;
    }

    void OnGUI()
    {
    }
}
