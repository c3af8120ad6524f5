/*
 * Runs one item of a linked on-screen menu. Each frame the selected item reads input and does one
 * of two things: it follows its left, right, up, down, back or next links through Jump, which
 * deselects it and calls Select on the target, or it fires PreActivate, which calls the virtual
 * Activate that subclasses override. The static fields (currSelected, cooldownTimer, the hold
 * timers, the first-press flags and the previous axis values) are shared by every item, so the
 * whole menu has one selection and one cooldown. Subclasses hook in through AtStart, AtUpdate,
 * OnSelect, OnDeselect, the direction callbacks, Next, Back and AnimaticEnd.
 */
using UnityEngine;

public class MenuObject : MonoBehaviour {
    public enum directions { forward, back, up, down, left, right }

    /// <summary>
    /// The item that most recently ran Select. Select clears the old holder's selected flag before
    /// replacing it, so at most one item stays selected through this path.
    /// </summary>
    protected static MenuObject currSelected;

    protected bool triggered = false;
    protected Renderer myRenderer;
    protected Animator animator;
    protected GameManager gameManager;

    /// <summary>
    /// Seconds the current direction has been held. These reset to zero when the direction is
    /// released or a jump already happened this frame.
    /// </summary>
    static protected float timePressingDown = 0.0f;
    static protected float timePressingUp = 0.0f;
    static protected float timePressingLeft = 0.0f;
    static protected float timePressingRight = 0.0f;

    /// <summary>
    /// normalCooldown starts after a held direction with an existing link is released. fastCooldown
    /// paces the repeats once a hold passes pressedLongEnough. Example: holding right jumps at
    /// once, then after 0.75 s held it jumps each time the cooldown runs out, about every 0.1 s.
    /// </summary>
    protected float normalCooldown = 0.1f;
    protected float fastCooldown = 0.1f;
    /// <summary>
    /// Axis values saved at the end of each processed frame. The next frame compares against them
    /// to detect that a direction was just released.
    /// </summary>
    static protected float previousHorizontal;
    static protected float previousVertical;
    protected float pressedLongEnough = 0.75f;

    /// <summary>
    /// Mark that the first press in a direction already jumped, so holding does not jump again
    /// until the long-press threshold is reached.
    /// </summary>
    static protected bool firstDown = false;
    static protected bool firstUp = false;
    static protected bool firstLeft = false;
    static protected bool firstRight = false;

    protected Vector3 cameraTarget;
    protected bool movingCameraStart = false;
    protected bool movingCameraActivated = false;

    protected bool transitionStart = false;

    /// <summary>
    /// Set by Jump and cleared near the top of every Update. Within one frame it stops a second
    /// move and resets the hold timers.
    /// </summary>
    protected bool alreadyMoved;

    protected float timeSelected = 0;
    protected float activatedTime = 0;
    /// <summary>
    /// Shared by all items and counted down only in the selected item's Update while its input
    /// block runs. Activation, next and every directional move wait until it reaches zero.
    /// </summary>
    static protected float cooldownTimer = 0.0f;
    /// <summary>
    /// Set when activation fires. Update clears it together with triggered after one second, which
    /// allows another activation.
    /// </summary>
    public bool activated = false;

    /// <summary>
    /// Counts down in Update. When it crosses zero, AnimaticEnd is called once.
    /// </summary>
    protected float galleryTime = 0.0f;
    /// <summary>
    /// Set by NextByForce. It makes the next-link branch or the gallery branch act as if next were
    /// pressed, and is cleared when one of them uses it.
    /// </summary>
    protected bool forcedNext = false;

    protected LocalizedText galleryInstructionsText;



    public bool onTouchSelect = true;
    public bool onTouchActivate = true;

    //movement targets
    public GameObject left;
    public GameObject right;
    public GameObject up;
    public GameObject down;
    public GameObject back;
    public GameObject next;
    /// <summary>
    /// Used in place of next when fewer than two controllers are connected.
    /// </summary>
    public GameObject nextIfOnlyOneController;
    public GameObject start;
    public GameObject startIfOnlyOneController;
    /// <summary>
    /// Jumped to once the item has been selected longer than XSeconds. This is checked only inside
    /// the input block.
    /// </summary>
    public GameObject afterXSeconds;
    public float XSeconds;
    /// <summary>
    /// Jump sends any jump to this object instead of its target when GameManager forces Japanese as
    /// the start language.
    /// </summary>
    public GameObject toThisInstedIfJapan;
    public GameObject transition;
    protected bool careAboutHover = false;

    //properties
    public bool selected = false;
    public bool extraordinaryCircumstances = false;
    /// <summary>
    /// Checked on the target of a jump. Values below 2 always allow the jump; otherwise at least
    /// this many controllers must be connected.
    /// </summary>
    public int withAmountOfControllers = 0;
    /// <summary>
    /// When set, input, hover selection and ActivateByForce work only on the Photon master client.
    /// </summary>
    public bool onlyByMaster = false;
    /// <summary>
    /// When set, next and back count only for player slots that AllowToActivate has enabled in
    /// whoCanActivate.
    /// </summary>
    public bool limitedPlayers = false;
    /// <summary>
    /// The blink cycle keeps the renderer shown for 1 s and hidden for 0.5 s.
    /// </summary>
    protected float blinkTimer = 1.5f;
    protected bool fading = true;
    /// <summary>
    /// One slot per player index 0 to 8, passed to InputParser as the player number.
    /// </summary>
    protected bool[] whoCanActivate = new bool[9];

    //behaviors
    public float startDelay = 0.0f;
    public float loadDelay = 0.0f;
    public float transitionDelay = 0.0f;
    /// <summary>
    /// Counts down while selected. Once it is at or below zero and activateAutomatically is set,
    /// the item activates itself unless it is blocked.
    /// </summary>
    public float autoDelay = 0.0f;
    public bool blinking = false;
    public bool fadingInAndOut = false;
    public bool activateWithMenuNext = false;
    public bool activateWithMenuBack = false;
    public bool activateWithStart = false;
    public bool activateWithTouchscreen = false;
    /// <summary>
    /// Skips the immediate jump on first press, so a direction moves only after it has been held
    /// past pressedLongEnough.
    /// </summary>
    public bool dontAccountForPress = false;
    public bool activateInColourmasterOnly = false;
    public bool activateAutomatically = false;
    /// <summary>
    /// Vector3.zero means no camera snap. Any other value is where the camera jumps when this item
    /// is selected.
    /// </summary>
    public Vector3 cameraPos = Vector3.zero;
    /// <summary>
    /// When both limits are equal, manual camera panning is disabled. Otherwise the camera x is
    /// kept moving only between them.
    /// </summary>
    public float cameraMoveLeftLimit;
    public float cameraMoveRightLimit;
    public float cameraSpeedMultiplier = 1.0f;
    public bool comeBackHere = false;
    public MenuObject activateAfterMe;
    /// <summary>
    /// Negative disables it. Otherwise, once selected longer than this many seconds, the game goes
    /// back to the logo and a transition starts.
    /// </summary>
    public float restartGameAfter = -1;

    //actions
    public Language setLanguage;
    public float galleryZoom;
    public string[] galleryGameName;
    public string galleryItem = "";
    public float gallerySize = 0.5f;
    public string galleryDescription = "";
    public string galleryInstructions = "";
    public AudioSource playWhileSelected;
    public bool isPlayingVoices = false;
    public bool checkAllowOnline = false;
    public bool dELETESAVEDATA = false;
    public bool applyQualitySettings = false;
    public bool restoreQualitySettings = false;
    public bool resetDefaultAllControls = false;
    public bool resetDefaultControls = false;

    /// <summary>
    /// The controller count seen last frame. Input is ignored on any frame where the count has
    /// changed.
    /// </summary>
    private int connectedControllers = 0;

    [HideInInspector]
    public bool blocked = false;


    // Use this for initialization
    void Start() {
        // An item with a start delay begins hidden, and Update shows it once the delay has run out
        // while selected.
        myRenderer = GetComponent<Renderer>();
        animator = GetComponent<Animator>();
        if (startDelay > 0) {
            myRenderer.enabled = false;
            if (animator) {
                animator.enabled = false;
            }
        }
        gameManager = GameManager.instance;
        // Mouse hover selects items only when they have a collider and the main camera has a
        // ClickCheck.
        careAboutHover = GetComponent<Collider>() != null && Camera.main.GetComponent<ClickCheck>() != null;

        // Every slot starts as !limitedPlayers, so a limited item accepts no one until
        // AllowToActivate grants a slot, and an unlimited one starts with all slots true.
        for (int n = 0; n < 9; n++) {
            whoCanActivate[n] = !limitedPlayers;
        }

        // The instructions label is found by name only for items that have instructions. Select
        // writes to it under the same length test.
        if (galleryInstructions.Length > 1) {
            galleryInstructionsText = GameObject.Find("InstructionsText").GetComponent<LocalizedText>();
        }

        // An item marked selected in the scene becomes the shared current selection.
        if (selected) {
            currSelected = this;
        }

        // Applies one fade step using this frame's deltaTime. Alpha falls to 0 and then rises back
        // to 1, with the fading flag flipping at each end.
        if (fadingInAndOut && fading && GetComponent<TextMesh>() != null) {
            GetComponent<TextMesh>().color -= new Color(0, 0, 0, Time.deltaTime);
            if (GetComponent<TextMesh>().color.a <= 0) {
                fading = false;
            }
        }
        if (fadingInAndOut && !fading && GetComponent<TextMesh>() != null) {
            GetComponent<TextMesh>().color += new Color(0, 0, 0, Time.deltaTime);
            if (GetComponent<TextMesh>().color.a >= 1) {
                fading = true;
            }
        }

        if (fadingInAndOut && fading && GetComponent<SpriteRenderer>() != null) {
            GetComponent<SpriteRenderer>().color -= new Color(0, 0, 0, Time.deltaTime);
            if (GetComponent<SpriteRenderer>().color.a <= 0) {
                fading = false;
            }
        }
        if (fadingInAndOut && !fading && GetComponent<SpriteRenderer>() != null) {
            GetComponent<SpriteRenderer>().color += new Color(0, 0, 0, Time.deltaTime);
            if (GetComponent<SpriteRenderer>().color.a >= 1) {
                fading = true;
            }
        }

        AtStart();
    }

    //specific triggers on specific situations
    void OnLevelWasLoaded() {
        // After a scene load the transition guard is cleared, so TransitionFunction can run again,
        // and a preselected item reclaims currSelected.
        triggered = false;
        if (selected) {
            currSelected = this;
        }
    }

    /// <summary>
    /// Clears the guard that lets TransitionFunction run only once.
    /// </summary>
    public void UnTrigger() {
        triggered = false;
    }

    // Update is called once per frame
    void Update() {
        // timeSelected restarts from zero on every new selection, so all delays based on it count
        // from the moment of selection.
        if (selected) {
            timeSelected += Time.deltaTime;
        }
        else {
            timeSelected = 0;
        }

        if (galleryTime > 0) {
            galleryTime -= Time.deltaTime;
            if (galleryTime <= 0) {
                AnimaticEnd();
                galleryTime = 0.0f;
            }
        }
        // Setting transitionStart makes TransitionFunction run later in this frame. From then on
        // Jump refuses all moves.
        if (restartGameAfter > 0 && restartGameAfter < timeSelected) {
            gameManager.BackToLogo();
            transitionStart = true;
        }

        // Example: activated at t=0 means that after just over 1 s both activated and triggered
        // are cleared, and the item can fire again.
        if (activated) {
            activatedTime += Time.deltaTime;
            if (activatedTime > 1f) {
                activated = false;
                triggered = false;
            }
        }
        else {
            activatedTime = 0;
        }

        if (selected && playWhileSelected) {
            if (!playWhileSelected.isPlaying) {
                playWhileSelected.Play();
            }
            // The volume follows the voice or effects setting every frame while the clip plays.
            playWhileSelected.volume = isPlayingVoices ? SoundManager.playerVol : SoundManager.sfxVol;
        }
        else if (!selected && playWhileSelected && playWhileSelected.isPlaying) {
            playWhileSelected.Stop();
        }
        // The camera snaps to cameraTarget once after selection. A manual pan sets
        // movingCameraActivated, which stops further snaps.
        if (selected && movingCameraStart && !movingCameraActivated) {
            if (cameraTarget == Camera.main.transform.position) {
                movingCameraStart = false;
            }
            else {
                Camera.main.transform.position = cameraTarget;
            }
        }
        // Cleared before reading input so that only jumps made during this frame block later moves
        // in the same frame.
        alreadyMoved = false;

        // During the start delay only this countdown runs. The input, blink and fade work below
        // waits until the delay ends.
        if (startDelay > 0 && selected) {
            startDelay -= Time.deltaTime;
            if(startDelay <= 0) {
                myRenderer.enabled = true;
                if (animator) {
                    animator.enabled = true;
                }
            }
        }
        else {
            if (selected && autoDelay > 0) {
                autoDelay -= Time.deltaTime;
            } else if (selected && activateAutomatically && !activated && !blocked) {
                activated = true;
                PreActivate();
            }
            // TransitionFunction guards itself with triggered, so calling it every frame starts
            // only one transition.
            if(transitionStart) {
                TransitionFunction();
            }
            if (triggered) {
                loadDelay -= Time.deltaTime;
                if(loadDelay <= 0) {
                }
            }

            // Waiting 0.1 s after selection keeps the press that moved the selection here from
            // also acting on this item in the same frame.
            if (selected && timeSelected > 0.1f) {
                if ((!onlyByMaster || PhotonNetwork.isMasterClient)) {
                    // Input is skipped on a frame where the controller count changed since the
                    // last frame.
                    if (connectedControllers == InputParser.ControllerCount()) {

                        if (cooldownTimer > 0) {
                            cooldownTimer -= Time.deltaTime;
                        }

                        bool pressedNext = false;
                        bool pressedBack = false;
                        bool pressedLeft = false;
                        bool pressedRight = false;
                        bool pressedUp = false;
                        bool pressedDown = false;
                        bool touching = false;


                        // With inputs blocked, every pressed flag stays false, so the release
                        // handling below treats all directions as let go.
                        if (!CustomInput.blockInputs) {
                            // In limited mode the Return key counts as next, but only if at least
                            // one player slot is allowed.
                            if (limitedPlayers) {
                                for (int n = 0; n < 9; n++) {
                                    if (whoCanActivate[n]) {
                                        if (InputParser.GetMenuNextDown(n, false) || Input.GetKeyDown(KeyCode.Return)) {
                                            pressedNext = true;
                                        }
                                        if (InputParser.GetMenuBackDown(n, false)) {
                                            pressedBack = true;
                                        }
                                    }
                                }

                            }
                            else {
                                if (InputParser.GetMenuNextDown(false)) {
                                    pressedNext = true;
                                }
                                if (InputParser.GetMenuBackDown(false)) {
                                    pressedBack = true;
                                }
                            }

                            // Axes past ±0.5 count as pressed. Example: horizontal -0.7 sets
                            // pressedLeft.
                            if (InputParser.GetHorizontal(false) < -0.5f) {
                                pressedLeft = true;
                            }
                            if (InputParser.GetHorizontal(false) > 0.5f) {
                                pressedRight = true;
                            }
                            if (InputParser.GetVertical(false) < -0.5f) {
                                pressedDown = true;
                            }
                            if (InputParser.GetVertical(false) > 0.5f) {
                                pressedUp = true;
                            }

                            RaycastHit checkTouchScreen;
                            // A touch counts only if a ray from the touch position along +z hits
                            // this object's own collider.
                            if (InputParser.GetTouching(false) && GetComponent<Collider>() != null &&
                                Physics.Raycast(InputParser.GetTouchPos(false), Vector3.forward, out checkTouchScreen) &&
                                checkTouchScreen.collider.gameObject == gameObject) {
                                touching = true;
                            }
                        }
                        // On release, the hold state resets. If the direction was held last frame
                        // and has a link, a normal cooldown starts. Example: after letting go of
                        // right with previousHorizontal at 0.9, cooldownTimer becomes 0.1.
                        if (!pressedRight || alreadyMoved) {
                            timePressingRight = 0;
                            firstRight = false;
                            if (right != null && previousHorizontal > 0.5f) {
                                cooldownTimer = normalCooldown;
                            }
                        }
                        if (!pressedLeft || alreadyMoved) {
                            timePressingLeft = 0;
                            firstLeft = false;
                            if (left != null && previousHorizontal < -0.5f) {
                                cooldownTimer = normalCooldown;
                            }
                        }
                        if (!pressedUp || alreadyMoved) {
                            timePressingUp = 0;
                            firstUp = false;
                            if (up != null && previousVertical > 0.5f) {
                                cooldownTimer = normalCooldown;
                            }
                        }
                        if (!pressedDown || alreadyMoved) {
                            timePressingDown = 0;
                            firstDown = false;
                            if (down != null && previousVertical < -0.5f) {
                                cooldownTimer = normalCooldown;
                            }
                        }
                        // Set by an activation or a next jump. It skips all directional, back and
                        // gallery handling this frame.
                        bool finalDecision = false;

                        if (cooldownTimer <= 0) {
                            // && binds tighter than ||, so the Colourmaster condition limits only
                            // touch activation.
                            if (activateWithMenuNext && pressedNext ||
                                activateWithMenuBack && pressedBack ||
                                activateWithTouchscreen && touching && (!activateInColourmasterOnly || gameManager.IsItCMaster())) {
                                finalDecision = true;
                                // These settings actions run on any matching press, even when
                                // activation is then skipped because the item is already activated
                                // or blocked.
                                if (applyQualitySettings) {
                                    QualityControl.ApplySettings();
                                }
                                if (restoreQualitySettings) {
                                    QualityControl.RestoreSettings();
                                }
                                if (resetDefaultControls) {
                                    CustomInput.ResetToDefault(MenuObjectSettings.controlsPlayer);
                                }
                                if (resetDefaultAllControls) {
                                    CustomInput.ResetToDefault();
                                }
                                // Playing the select sound and setting activated before
                                // PreActivate stops repeat activations until Update clears the
                                // flag.
                                if (cooldownTimer <= 0 && !activated && !blocked) {
                                    SoundManager.Play("GUI/MenuSelect", false, 1.0f, true);
                                    activated = true;
                                    PreActivate();
                                }
                            }
                        }

                        if (cooldownTimer <= 0) {
                            // The next link reads unrestricted next input, not the per-slot check.
                            // A gallery item needs galleryItem to be empty or unlocked.
                            if (InputParser.GetMenuNextDown(false) || forcedNext) {
                                if (next != null) {
                                    if (galleryItem == "" || UnlockTracker.GetUnlocked(galleryItem)) {
                                        forcedNext = false;
                                        finalDecision = true;
                                        // Settings are restored before the save data,
                                        // achievements, stats and challenge statics are cleared,
                                        // and applied again afterwards.
                                        if (dELETESAVEDATA) {
                                            QualityControl.RestoreSettings();
                                            GameManager.instance.GetComponent<AchievementViewer>().ClearAll();
                                            SaveManager.ClearData();
                                            StatTracker.ResetStats();
                                            ChallengeMenu.ClearStatics();
                                            QualityControl.ApplySettings();
                                        }
                                        if (applyQualitySettings) {
                                            QualityControl.ApplySettings();
                                        }
                                        if (restoreQualitySettings) {
                                            QualityControl.RestoreSettings();
                                        }
                                        if (InputParser.ControllerCount() < 2 && nextIfOnlyOneController != null) {
                                            Jump(nextIfOnlyOneController, directions.forward);
                                        }
                                        else {
                                            Jump(next, directions.forward);
                                        }
                                    }
                                }
                            }
                        }
                        if (!finalDecision) {
                            // Only the first pressed direction, in the order right, left, up,
                            // down, is handled. Each frame the Hold callback runs; the first press
                            // jumps at once, and after pressedLongEnough it jumps again each time
                            // fastCooldown runs out.
                            if (pressedRight && !alreadyMoved) {
                                RightHold();
                                timePressingRight += Time.deltaTime;
                                if (cooldownTimer <= 0 && !firstRight && !dontAccountForPress) {
                                    Jump(right, directions.right);
                                    firstRight = true;
                                    Right();
                                }
                                if (cooldownTimer <= 0 && timePressingRight > pressedLongEnough) {
                                    cooldownTimer = fastCooldown;
                                    Jump(right, directions.right);
                                }
                            }
                            else if (pressedLeft && !alreadyMoved) {
                                // The same pattern as right, applied to the left link.
                                LeftHold();
                                timePressingLeft += Time.deltaTime;
                                if (cooldownTimer <= 0 && !firstLeft && !dontAccountForPress) {
                                    Jump(left, directions.left);
                                    firstLeft = true;
                                    Left();
                                }
                                if (cooldownTimer <= 0 && timePressingLeft > pressedLongEnough) {
                                    cooldownTimer = fastCooldown;
                                    Jump(left, directions.left);
                                }
                            }
                            else if (pressedUp && !alreadyMoved) {
                                // The same pattern as right, applied to the up link.
                                UpHold();
                                timePressingUp += Time.deltaTime;
                                if (cooldownTimer <= 0 && !firstUp && !dontAccountForPress) {
                                    Jump(up, directions.up);
                                    firstUp = true;
                                    Up();
                                }
                                if (cooldownTimer <= 0 && timePressingUp > pressedLongEnough) {
                                    cooldownTimer = fastCooldown;
                                    Jump(up, directions.up);
                                }
                            }
                            else if (pressedDown && !alreadyMoved) {
                                // The same pattern as right, applied to the down link.
                                DownHold();
                                timePressingDown += Time.deltaTime;
                                if (cooldownTimer <= 0 && !firstDown && !dontAccountForPress) {
                                    Jump(down, directions.down);
                                    firstDown = true;
                                    Down();
                                }
                                if (cooldownTimer <= 0 && timePressingDown > pressedLongEnough) {
                                    cooldownTimer = fastCooldown;
                                    Jump(down, directions.down);
                                }
                            }
                            else if (cooldownTimer <= 0 && InputParser.GetMenuBackDown(false) && back != null && !NetworkManager.instance) {
                                Debug.Log("Back");
                                Jump(back, directions.back);
                            }
                            else if (cooldownTimer <= 0 && InputParser.GetMenuBackDown(false) && NetworkManager.instance) {
                                NetworkManager.instance.AskToDisconnect();
                            }
                            else if (gameObject.GetComponent<MenuObjectGallery>() && cooldownTimer <= 0) {
                                // An item with a gallery component sends next, forced next and
                                // back to the virtual Next and Back instead of jumping.
                                if (pressedNext || forcedNext || pressedBack) {
                                    forcedNext = false;
                                    if (pressedBack) {
                                        Back();
                                    }
                                    else {
                                        Next();
                                    }
                                }
                            }
                        }

                        // Saved for the release detection at the start of the next frame's input
                        // handling.
                        previousHorizontal = InputParser.GetHorizontal(false);
                        previousVertical = InputParser.GetVertical(false);

                        // Example: with XSeconds 5, the jump fires once timeSelected passes 5 s.
                        // The counter resets first, so the check cannot fire twice.
                        if (timeSelected > XSeconds && afterXSeconds != null) {
                            timeSelected = 0;
                            Jump(afterXSeconds, directions.forward);
                        }

                        // Horizontal presses also pan the camera, within the limits set in
                        // MoveCamera.
                        if (pressedLeft) {
                            MoveCamera(true);
                        }
                        if (pressedRight) {
                            MoveCamera(false);
                        }

                    }
                }
            }
            // Recorded after input so the next frame can tell whether the controller count
            // changed.
            connectedControllers = InputParser.ControllerCount();
            // The renderer toggles each time the timer runs out. It then waits 1 s while shown and
            // 0.5 s while hidden.
            if (blinking) {
                if (blinkTimer <= 0) {
                    myRenderer.enabled = !myRenderer.enabled;
                    blinkTimer = (myRenderer.enabled ? 1.0f : 0.5f);
                }
                else {
                    blinkTimer -= Time.deltaTime;
                }
            }
            // Alpha changes by deltaTime each frame, so each fade out or fade in takes about one
            // second.
            if (fadingInAndOut && fading && GetComponent<TextMesh>() != null) {
                GetComponent<TextMesh>().color -= new Color(0, 0, 0, Time.deltaTime);
                if (GetComponent<TextMesh>().color.a <= 0) {
                    fading = false;
                }
            }
            if (fadingInAndOut && !fading && GetComponent<TextMesh>() != null) {
                GetComponent<TextMesh>().color += new Color(0, 0, 0, Time.deltaTime);
                if (GetComponent<TextMesh>().color.a >= 1) {
                    fading = true;
                }
            }
            if (fadingInAndOut && fading && GetComponent<SpriteRenderer>() != null) {
                GetComponent<SpriteRenderer>().color -= new Color(0, 0, 0, Time.deltaTime);
                if (GetComponent<SpriteRenderer>().color.a <= 0) {
                    fading = false;
                }
            }
            if (fadingInAndOut && !fading && GetComponent<SpriteRenderer>() != null) {
                GetComponent<SpriteRenderer>().color += new Color(0, 0, 0, Time.deltaTime);
                if (GetComponent<SpriteRenderer>().color.a >= 1) {
                    fading = true;
                }
            }
        }
        // Called on every frame, including frames during startDelay.
        AtUpdate();
    }

    /// <summary>
    /// Pans the camera 30 units per second along x while it is inside the limits, and only when no
    /// snap is pending. Setting movingCameraActivated cancels later snaps for this selection.
    /// </summary>
    public void MoveCamera(bool left) {
        if (!movingCameraStart) {
            if (left && cameraMoveLeftLimit - cameraMoveRightLimit != 0 && Camera.main.transform.position.x > cameraMoveLeftLimit) {
                movingCameraActivated = true;
                Camera.main.transform.position += Vector3.left * 30 * Time.deltaTime;
            }
            if (!left && cameraMoveLeftLimit - cameraMoveRightLimit != 0 && Camera.main.transform.position.x < cameraMoveRightLimit) {
                movingCameraActivated = true;
                Camera.main.transform.position += Vector3.right * 30 * Time.deltaTime;
            }
        }
    }

    /// <summary>
    /// Hovering selects this item through the current item's Jump, so that item's deselect hook and
    /// sound run. If there is no other current item, Select is called directly.
    /// </summary>
    void OnMouseEnter() {
        if (ClickCheck.clickCooldown <= 0 && careAboutHover && !ClickCheck.instance.Stopped()) {


            if ((!onlyByMaster || PhotonNetwork.isMasterClient)) {
                if (!selected && onTouchSelect) {
                    if (GetCurrSelected() != null && GetCurrSelected() != this) {
                        GetCurrSelected().Jump(gameObject, directions.left);
                    }
                    else {
                        Select();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Nothing happens unless the target, after the Japan redirect, has a MenuObject, no transition
    /// has started and the controller requirement is met, so null links are ignored. Otherwise the
    /// language is set, this item is deselected, the target is selected with this item as caller, a
    /// sound matching the direction plays and then OnDeselect runs.
    /// </summary>
    public void Jump(GameObject jumpTo, directions direction = directions.forward) {
        GameObject tempThing = jumpTo;
        if (toThisInstedIfJapan && GameManager.instance.forceStartLanguage == Language.Japanese) {
            tempThing = toThisInstedIfJapan;
        }
        if (tempThing && tempThing.GetComponent<MenuObject>() && !transitionStart) {
            if (tempThing.GetComponent<MenuObject>().withAmountOfControllers < 2 || InputParser.ControllerCount() >= tempThing.GetComponent<MenuObject>().withAmountOfControllers) {
                if (setLanguage != Language.none) {
                    LocalizationDictionary.ChangeLanguage(setLanguage);
                }
                alreadyMoved = true;
                selected = false;
                tempThing.GetComponent<MenuObject>().Select(this);
                switch (direction) {
                case directions.forward:
                    SoundManager.Play("GUI/MenuSelect", false, 1.0f, false);
                    break;
                case directions.up:
                    SoundManager.PlayMenuScroll(3);
                    break;
                case directions.down:
                    SoundManager.PlayMenuScroll(0);
                    break;
                case directions.left:
                    SoundManager.PlayMenuScroll(2);
                    break;
                case directions.right:
                    SoundManager.PlayMenuScroll(1);
                    break;
                case directions.back:
                    SoundManager.Play("GUI/MenuDeselect", false, 1.0f, false);
                    break;
                }
                OnDeselect();
            }
        }
    }

    /// <summary>
    /// Clears the flag on the old selection, claims the shared selection and resets activation and
    /// selected time. OnSelect runs only when a caller is passed, as from Jump. Start and direct
    /// hover selection do not call it.
    /// </summary>
    public void Select(MenuObject caller = null) {
        if (currSelected != null && currSelected != this && currSelected.selected) {
            currSelected.selected = false;
        }
        currSelected = this;
        selected = true;
        activated = false;
        timeSelected = 0;

        if (cameraPos != Vector3.zero) {
            movingCameraStart = true;
            movingCameraActivated = false;
            cameraTarget = cameraPos;
        }

        if (caller) {
            OnSelect(caller);
        }

        if (galleryInstructions.Length > 1) {
            // The label was looked up in Start under the same length test, so this write depends
            // on Start having run.
            galleryInstructionsText.Write(galleryInstructions, false, Language.none);
        }

    }

    /// <summary>
    /// who must be 0 to 8, the size of whoCanActivate; any other value throws.
    /// </summary>
    public void AllowToActivate(int who, bool allow) {
        whoCanActivate[who] = allow;
    }

    /// <summary>
    /// Activates without the activated and blocked checks and without setting activated. Only the
    /// shared cooldown and the master-client rule apply.
    /// </summary>
    public void ActivateByForce() {
        if (cooldownTimer <= 0) {
            if (!onlyByMaster || PhotonNetwork.isMasterClient) {
                PreActivate();
            }
        }
    }

    /// <summary>
    /// The forced next is used on a later Update by the next-link branch, or by the gallery branch.
    /// </summary>
    public void NextByForce() {
        if (cooldownTimer <= 0) {
            forcedNext = true;

        }
    }

    /// <summary>
    /// Runs only the direction hook, with no jump. Forward and back do nothing.
    /// </summary>
    public void ForceDirection(directions whatDirection) {
        Debug.Log("ForceDirection");
        switch (whatDirection) {
        case directions.left:
            Left();
            break;
        case directions.right:
            Right();
            break;
        case directions.up:
            Up();
            break;
        case directions.down:
            Down();
            break;
        }
    }

    /// <summary>
    /// Target order: the explicit newTarget, then the link in that direction, then this item
    /// itself. Jumping to itself deselects and reselects, which resets timeSelected and calls
    /// OnSelect and then OnDeselect.
    /// </summary>
    public void ForceJump(directions direction, GameObject newTarget = null) {
        GameObject target = gameObject;
        if (newTarget) {
            target = newTarget;
        }
        else if (direction == directions.up && up != null) {
            target = up;
        }
        else if (direction == directions.down && down != null) {
            target = down;
        }
        else if (direction == directions.left && left != null) {
            target = left;
        }
        else if (direction == directions.right && right != null) {
            target = right;
        }
        Jump(target, direction);
    }

    public static MenuObject GetCurrSelected() {
        return currSelected;
    }

    protected void TransitionFunction(int nextLevel = -1) {
        // triggered makes this run once until UnTrigger, a level load or the activation timeout
        // clears it.
        if (!triggered) {
            triggered = true;

            // The network variant spawns the transition prefab itself at x = -100 and marks it as
            // a remote call. The local variant goes through GameManager and passes -3 or -7,
            // chosen by MenuObjectRunbow.hasGMP.
            if (GetComponent<MenuObjectNetwork>()) {
                transitionStart = false;
                GameObject temp = (GameObject)Instantiate(transition, Vector3.right * -100, Quaternion.identity);
                LevelTransition tempLWT = (LevelTransition)temp.GetComponentInChildren(typeof(LevelTransition));
                if (nextLevel != -1) {
                    tempLWT.nextLevel = nextLevel;
                }
                tempLWT.playerNumber = -7;
                tempLWT.remoteCall = true;
            }
            else {
                gameManager.CreateTransition(GetComponent<MenuObjectRunbow>() && GetComponent<MenuObjectRunbow>().hasGMP ? -3 : -7, nextLevel, "", true, 0d);
            }
        }
    }


    /// <summary>
    /// The single route into Activate, used by input, automatic activation and ActivateByForce.
    /// </summary>
    protected void PreActivate() {
        Activate();
    }

    //Specific behaviors to be set by children
    protected virtual void Activate() { }
    /// <summary>
    /// Called only when the selection arrives through Jump, which passes the item that was left.
    /// </summary>
    protected virtual void OnSelect(MenuObject caller) { }
    /// <summary>
    /// Runs on the item being left, after the target has already been selected.
    /// </summary>
    protected virtual void OnDeselect() { }
    protected virtual void Left() { }
    protected virtual void LeftHold() { }
    protected virtual void Right() { }
    protected virtual void RightHold() { }
    protected virtual void Up() { }
    protected virtual void UpHold() { }
    protected virtual void Down() { }
    protected virtual void DownHold() { }
    protected virtual void Next() { }
    protected virtual void Back() { }
    /// <summary>
    /// Called when galleryTime counts down past zero.
    /// </summary>
    protected virtual void AnimaticEnd() { }
    protected virtual void AtStart() { }
    protected virtual void AtUpdate() { }

}
