/*
 * Drives a full-screen level-change overlay as a single persistent instance. Awake pauses input
 * and keeps the parent alive across scene loads. Start resolves the destination through CheckNext,
 * and online the master client broadcasts the transition with a shared sync time. Update chooses
 * the banner text, backdrop colour and character sprite once from playerNumber, then calls Animate
 * every frame. Animate steps through a state machine: slide in after TimeSlow, force repeated
 * garbage collection, load the "Loading" scene, load the destination, wait for the minimum time or
 * the network sync time, slide out, then unpause input and destroy the whole object tree.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LevelTransition : MonoBehaviour {
    /// <summary>
    /// Set by the first Awake. A later instance whose Awake finds a live one destroys its own root
    /// instead.
    /// </summary>
    public static LevelTransition instance = null;
    /// <summary>
    /// Selects what Update shows: 0..8 is a player slot tinted with that player's colour, and other
    /// values pick fixed messages. -1 leaves the text unset, but Animate still runs.
    /// </summary>
    public int playerNumber = -1;
    /// <summary>
    /// Scene name loaded instead of nextLevel when non-empty. CheckNext may fill or replace it in
    /// challenge mode.
    /// </summary>
    public string forceLevel = string.Empty;
    /// <summary>
    /// Build index loaded when forceLevel is empty. -1 makes CheckNext ask GameManager for one, or
    /// use 0 without a GameManager.
    /// </summary>
    public int nextLevel = -1;
    public TextMesh transitionText;

    public LocalizedText transitionLocalization;
    public LocalizedText colourmasterLocalization;


    public GameObject hueObject;
    public GameObject valObject;


    public SpriteRenderer GMP1;
    public SpriteRenderer GMP2;

    public string[] GMP1SpriteStrings;
    public string[] GMP2SpriteStrings;

    public GameObject skull;
    public GameObject colourmaster;
    public GameObject runteam;

    /// <summary>
    /// Minimum seconds on the loading screen. It becomes targetTime once the slide-in has finished.
    /// </summary>
    public float minTransitionTime = 2f;
    /// <summary>
    /// Length of the current phase: 0.25 s for sliding in and out, minTransitionTime while loading.
    /// </summary>
    private float targetTime = 0.25f;

    /// <summary>
    /// Checked in Start on non-master online clients: without it the object destroys itself, and
    /// with it the client only advances GameManager's level sequence.
    /// </summary>
    public bool remoteCall = false;

    /// <summary>
    /// Photon time that every client waits for before leaving the loading state; 0 means no network
    /// sync.
    /// </summary>
    public double syncTime = 0;

    bool textIsSet = false;

    void Awake() {
        if (instance != null && instance != this)
        {
            // Removes the duplicate's whole hierarchy, not only this component.
            Destroy(transform.root.gameObject);
        }
        else
        {
            instance = this;
            // Input stays paused from creation until the screen is destroyed (state 3, or Start
            // for an online client's own transition), which clears the flag.
            InputParser.pause = true;
            spriteInitialized = false;
            if (!gameManager)
            {
                gameManager = GameManager.instance;
            }

            // The parent must outlive the two scene loads that this object itself starts: first
            // "Loading", then the destination.
            DontDestroyOnLoad(transform.parent.gameObject);
        }
    }
    // Use this for initialization
    void Start () {

        // Clears any leftover slow motion so that Time.deltaTime-based timing runs at normal
        // speed.
        Time.timeScale = 1f;
        // Runs before the RPC below, so nextLevel and forceLevel are already resolved when they
        // are sent.
        CheckNext();

        StatTracker.ModStat("numCompleteAll", 1);

        // Master sends out "I'm done" signals
        if (NetworkManager.instance != null) {
            if (PhotonNetwork.isMasterClient) {
                // The master sets the sync point 7 s ahead. Clients hold the loading screen until
                // Photon time reaches it and start sliding out 2 s later, so all screens change
                // together.
                syncTime = PhotonNetwork.time + 7f;
                gameManager.photonView.RPC("CreateTransition", PhotonTargets.Others,
                    playerNumber, nextLevel, forceLevel, true, syncTime);
            }
            else if (!remoteCall) {
                // No idea what caused the other clients to pause, but something
                // just got desynced. Kill that ish.
                InputParser.pause = false;
                Destroy(transform.root.gameObject);
            }
            else {
                // The returned level index is discarded here.
                gameManager.GetNextLevel();
            }
        }
        // Build index 3 is the only scene in which the player record is sent.
        if (NetworkManager.instance != null && Application.loadedLevel == 3) {
            NetworkManager.instance.SendPlayerRecord();
        }

        myRenderer = GetComponent<Renderer>();
    }
    // Update is called once per frame
    void Update () {
        // Runs once, because textIsSet is set inside. -1 (unset) and -7 are excluded here; -7 has
        // its own branch below.
        if (!textIsSet && playerNumber != -1 && playerNumber != -7)
        {
            CostumesManager costumesManager = GameManager.instance.GetComponent<CostumesManager>();
            Costume costume = null;
            textIsSet = true;

            transitionText.color = Color.white;

            myRenderer.material.color = Color.black;

            // Slots 0..8 tint the backdrop at 70% of the player's colour. The cheer name is the
            // costume name for a character costume, the colour name plus " val" for a
            // femaleSkeleton costume, or the colour name plus " hue" otherwise.
            if (playerNumber >= 0 && playerNumber <= 8)
            {
                myRenderer.material.color = costumesManager.GetColor(playerNumber) * 0.7f;

                costume = costumesManager.GetCostume(playerNumber);

                if (costume.character)
                {
                    LocalizationDictionary.insertNameHere = costume.name;
                }
                else if (costume.femaleSkeleton)
                {
                    LocalizationDictionary.insertNameHere = costumesManager.GetColorName(playerNumber) + " val";
                }
                else
                {
                    LocalizationDictionary.insertNameHere = costumesManager.GetColorName(playerNumber) + " hue";
                }


                transitionLocalization.Write(LocalizationDictionary.PrepareCheer(), true, Language.none);
            }
            else if (playerNumber == -3)
            {
                // The sprite arrays are indexed by game mode, with index 6 forced for
                // spaceAdventure, so both arrays need an entry at every index that can occur.
                int gameMode = gameManager.gameMode;
                if (gameManager.spaceAdventure)
                {
                    gameMode = 6;
                }

                GMP1.sprite = (Sprite)Resources.Load(LocalizedImage.GetImagePath(GMP1SpriteStrings[gameMode]), typeof(Sprite));
                GMP2.sprite = (Sprite)Resources.Load(LocalizedImage.GetImagePath(GMP2SpriteStrings[gameMode]), typeof(Sprite));

                myRenderer.material.color = new Color(0.97f, 0.9f, 0.81f, 1f);

            }
            else if (playerNumber == -5)
            {
                transitionLocalization.Write(LocalizationDictionary.PrepareJeer(), true, Language.none);

                // -5 also shows and animates the skull alongside the jeer.
                skull.GetComponent<SpriteRenderer>().enabled = true;
                skull.GetComponent<Animator>().enabled = true;
            }
            else if (playerNumber == -6)
            {
                transitionLocalization.Write(LocalizationDictionary.PrepareJeer(), true, Language.none);
            }
            else if (playerNumber == -8)
            {
                transitionLocalization.Write("get ready to runbow!", false, Language.none);
            }
            else if (playerNumber == -9)
            {
                transitionLocalization.Write("runbow ran!", false, Language.none);
            }
            else if (playerNumber == -10)
            {
                // -10 and -11 empty the main text and put the winner line on the second text, each
                // with its own graphic.
                transitionLocalization.Write(string.Empty, false, Language.none);

                colourmasterLocalization.Write("colourmaster wins!", false, Language.none);


                colourmaster.GetComponent<Renderer>().enabled = true;
            }
            else if (playerNumber == -11)
            {
                transitionLocalization.Write(string.Empty, false, Language.none);

                colourmasterLocalization.Write("run team wins!", false, Language.none);


                runteam.GetComponent<Renderer>().enabled = true;
            }
            else
            {
                // Any value not matched above, for example -2, -4 or 9, shows this fallback text.
                transitionLocalization.Write("oops!", false, Language.none);
            }
        }
        else if (playerNumber == -7 && !textIsSet)
        {
            // -7 gets a black backdrop and no text.
            myRenderer.material.color = Color.black;


            transitionLocalization.Write(string.Empty, false, Language.none);
            textIsSet = true;
        }
        // Runs once, right after the text is chosen. Both skeletons are hidden first, and for
        // slots 0..8 only the one matching the costume's femaleSkeleton flag is initialised and
        // shown.
        if (textIsSet && !spriteInitialized) {
            hueObject.GetComponent<Renderer>().enabled = false;
            hueObject.GetComponent<SkeletonAnimation>().enabled = false;
            valObject.GetComponent<Renderer>().enabled = false;
            valObject.GetComponent<SkeletonAnimation>().enabled = false;
            GameObject temp;
            if (playerNumber > -1 && playerNumber < 9) {
				temp = GameManager.instance.GetComponent<CostumesManager>().GetCostume(playerNumber).femaleSkeleton ? valObject : hueObject;
				temp.GetComponent<AnimationSetter>().InitializeFromOutside(playerNumber, temp.GetComponent<SkeletonAnimation>());
                temp.GetComponent<Renderer>().enabled = true;
                temp.GetComponent<SkeletonAnimation>().enabled = true;
            }

            spriteInitialized = true;
        }
        // Animate runs every frame, even while playerNumber is still -1.
        Animate();
    }
    /// <summary>
    /// Stops other time-scale effects by blocking TimeOverride and calling
    /// PowerupsController.NoMoreTimeScale. On a challenge win, or while a game runs with a
    /// MovementController present, it plays a slow-motion beat. WaitForSeconds counts scaled time,
    /// so 0.1 s at timeScale 0.1 lasts about 1 real second. It then sets substate 2 to release
    /// Animate's slide-in.
    /// </summary>
    IEnumerator TimeSlow() {
        TimeOverride timeOverride = FindObjectOfType<TimeOverride>();
        if (timeOverride) {
            timeOverride.blocked = true;
        }
        PowerupsController powerupsController = FindObjectOfType<PowerupsController>();
        if (powerupsController) {
            powerupsController.NoMoreTimeScale();
        }
        Time.timeScale = 1f;

        if (challengeWin || (gameManager.IsAGameRunning() && FindObjectOfType<MovementController>())) {
            Time.timeScale = 0.1f;
            yield return new WaitForSeconds(0.1f);
        } else {
            // Still yields, so substate 2 is set on a later frame rather than inside
            // StartCoroutine.
            yield return new WaitForSeconds(0f);
        }
        Time.timeScale = 1f;
        substate = 2;
    }
    
    /// <summary>
    /// Resolves the destination. With a ChallengeManager and no connection attempt in progress,
    /// forceLevel defaults to targetScene. When the challenge state is nonzero, the outcome is
    /// recorded once: -5 resets the state to 0 with timer 0, -7 aimed at targetScene sets state 3
    /// with timer -1, and anything else counts as a win with state 3. -7 and wins aimed at
    /// targetScene are redirected to the challenge or space menu. Without a challenge, a level is
    /// only fetched when neither nextLevel nor forceLevel is set.
    /// </summary>
    void CheckNext() {
        challengeManager = ChallengeManager.instance;
        if (ChallengeManager.instance != null && !NetworkManager.tryingToConnect) {
            if (challengeManager != null && !challengeInitialized) {
                if (forceLevel == string.Empty) {
                    forceLevel = challengeManager.targetScene;
                }
                if (challengeManager.GetState() != 0) {
                    if (playerNumber == -5) { // tier lost
                        challengeManager.timer = 0f;
                        challengeManager.SetState(0);
                    } else if (playerNumber == -7 && forceLevel == challengeManager.targetScene) {
                        challengeManager.timer = -1f;
                        challengeManager.SetState(3);
                        forceLevel = challengeManager.isSpace ? "MenuSpace" : "MenuChallenge";
                    } else { // tier won
                        challengeManager.SetState(3);
                        // The winning player is only handed to the menu when the current scene is
                        // the challenge scene, compared case-insensitively.
                        if (Application.loadedLevelName.ToLower() == challengeManager.targetScene.ToLower()) {
                            ChallengeMenu.mainPlayer = playerNumber;
                        }
                        // Makes TimeSlow play its slow motion even when no game is running.
                        challengeWin = true;
                        if (forceLevel == challengeManager.targetScene) {
                            forceLevel = challengeManager.isSpace ? "MenuSpace" : "MenuChallenge";
                        }
                    }
                }
                // Guards the outcome handling so a repeated call does not apply it again.
                challengeInitialized = true;
            }
        } else if (nextLevel == -1 && forceLevel == string.Empty) {
            GameManager gameManager = GameManager.instance;
            if (gameManager == null) {
                nextLevel = 0;
            }
            else {
                nextLevel = gameManager.GetNextLevel();
            }
        }
    }
    private ChallengeManager challengeManager;
    private bool challengeInitialized = false;
    private bool challengeWin = false;

    /// <summary>
    /// Advances one step per frame. State 0 runs substates 0..5 to slide in and prepare the load,
    /// state 1 loads and waits, state 2 slides out, and state 3 tears down. Each phase compares
    /// transitionTime against targetTime.
    /// </summary>
    void Animate() {
        loadTime += Time.deltaTime;
        if (state == 0 /* transition start */) {
            if (substate == 0) {
                Time.timeScale = 1f;
                // Substate 1 does nothing until TimeSlow sets 2.
                StartCoroutine(TimeSlow());
                substate = 1;
            }

            if (substate == 2) {
                Time.timeScale = 1f;
                transitionTime += Time.deltaTime;
                // Moves from x = -64 to 0. For example, at 0.125 s of 0.25 s the overlay sits at x
                // = -32, and the Lerp holds at 0 once the time is exceeded.
                transform.localPosition = new Vector3(Mathf.Lerp(-64f, 0f, transitionTime / targetTime), 0f, 5f);
            }
            // Check if it's time to start loading level
            if (transitionTime >= targetTime) {
                //check if bowhemoth async became unsafe
                if (substate < 3) {
                    // With a BowhemothManager present, the step only advances once its async work
                    // reports safe; otherwise Abort is called and the check repeats next frame.
                    if (BowhemothManager.bowhemothManager != null) {
                        if (BowhemothManager.bowhemothManager.GetAsyncSafe()) {
                            substate = 3;
                        }
                        else {
                            BowhemothManager.bowhemothManager.Abort();
                        }
                    }
                    else {
                        substate = 3;
                    }
                    // Each frame spent in this branch collects and resets the counter to 1, so the
                    // count restarts until the check above passes.
                    System.GC.Collect();
                    garbageCollectorCounter = 1;
                }
                else if (substate == 3) {
                    System.GC.Collect();
                    garbageCollectorCounter++;
                    // Substate 3 collects on five more frames as the counter goes 2..6, and
                    // substate 4 starts when it passes 5.
                    if (garbageCollectorCounter > 5) {
                        substate = 4;
                    }
                }
                else if (substate == 4) {
                    gameManager.PrintStats();
                    if (challengeManager != null) {
                        challengeManager.SaveManager();
                    }
                    // Switches to the "Loading" scene while this overlay stays up through
                    // DontDestroyOnLoad.
                    Application.LoadLevel("Loading");
                    substate = 5;
                    CheckResets();
                    if (NetworkManager.instance != null && PhotonNetwork.isMasterClient) {
                        // Only the master picks a new random seed.
                        gameManager.SetRandomSeed();
                    }
                }
                else if (substate == 5) {
                    // Enters the loading state with the timer reset and the phase length raised to
                    // minTransitionTime.
                    state++;
                    transitionTime = 0f;
                    targetTime = minTransitionTime;
                }
            }

        } else if (state == 1 /* loading screen */) {
            // Start loading level (once)
            if (!Application.HasProLicense()){
			}
            else if (levelAsync == null) {
                if (forceLevel == string.Empty) {
                    levelAsync = Application.LoadLevelAsync(nextLevel);
                }
                else {
                    levelAsync = Application.LoadLevelAsync(forceLevel);
                }
                // The async load is started only once. Holding activation lets it reach 0.9
                // progress without replacing the Loading scene until the wait below ends.
                levelAsync.allowSceneActivation = false;
            }
            transitionTime += Time.deltaTime;

            // Check if level is loaded and ready to transition into the next state
            // Wait for level to load (or gamemanager to say it's time if networking)
            bool loaded = false;

			// Without Application.HasProLicense nothing is preloaded: once the minimum time
			// passes, the level is loaded synchronously below.
			if (!Application.HasProLicense()) {
				if (transitionTime >= targetTime) {
					loaded = true;
				}
			}
			else if (syncTime == 0) {
                // If progress == 0.9f almost certain that it has loaded. It takes a few frames for isDone to become true.
                if (levelAsync.progress >= 0.9f || transitionTime > 20f || levelAsync.isDone) {
                    // Offline, the load must be at 0.9 progress or done, or 20 s must have passed
                    // regardless of progress, and even then the screen never leaves before
                    // minTransitionTime.
                    if (transitionTime >= targetTime) {
                        loaded = true;
                    }
                }

                if (!loaded) {
                    prevAsyncProgress = levelAsync.progress;
                }
            }
            else {
                // Clearing syncTime sends later frames down the offline path.
                if (NetworkManager.instance == null) {
                    syncTime = 0f;
                }
                // Online, load progress and minTransitionTime are ignored; only the shared sync
                // time ends the wait.
                if (PhotonNetwork.time >= syncTime) {
                    // Wait for network to end if online
                    loaded = true;
                    Debug.Log("We synced at " + PhotonNetwork.time);
                }
            }

            // Do transition into new state
            if (loaded) {
                // Stop loading the level
				if (!Application.HasProLicense()) {
					if (forceLevel == string.Empty) {
						Application.LoadLevel(nextLevel);
					}
					else {
						Application.LoadLevel(forceLevel);
					}
				}
				else if (levelAsync != null) {
					// Lets the held async scene activate now.
					levelAsync.allowSceneActivation = true;
				}

                state++;
                // Save data
                StatTracker.SaveStats(false);
                if (ChallengeManager.instance == null) {
                    // Do not save record data in Challenge mode, because it'll overwrite the bestSurvival variable
                    SaveManager.SaveData(false);
                }

                if (NetworkManager.instance == null) {
                    transitionTime = 0f;
                }
                else {
                    // Online the slide-out timer starts at -0.5, so the overlay holds half a
                    // second longer: with targetTime 0.25 it needs 0.75 s to reach x = 64.
                    transitionTime = -0.5f;
                }
                targetTime = 0.25f;
            }
        } else if (state == 2 /* transition end */) {
            if (NetworkManager.instance == null) {
                syncTime = 0f;
            }
            // Offline the slide-out starts at once; online it waits until 2 s past syncTime.
            if (syncTime == 0 || PhotonNetwork.time >= syncTime + 2f) {
                transitionTime += Time.deltaTime;
                // Moves from x = 0 to 64; for example, transitionTime 0.125 of 0.25 gives x = 32.
                transform.localPosition = new Vector3(Mathf.Lerp(0f, 64f, Mathf.Clamp01(transitionTime / targetTime)), 0f, 5f);
                // Wait until transition is complete to remove this screen
                if (transitionTime >= targetTime) {
                    state++;
                }
            }
        } else if (state == 3 /* destroy */) {
            // Input, paused since Awake, is released just before the overlay's root is destroyed.
            InputParser.pause = false;
            Destroy(transform.root.gameObject);
        }
    }

    private void CheckResets() {
        GravityOverride gravityOverride = FindObjectOfType<GravityOverride>();
        if (gravityOverride != null) {
            Physics.gravity = gravityOverride.baseGravity;
        }
    }
    private bool spriteInitialized = false;
    private float loadTime = 0f;
    /// <summary>
    /// 0 slide-in, 1 loading, 2 slide-out, 3 destroy; only Animate advances it.
    /// </summary>
    private int state = 0;
    private float transitionTime = 0f;
    /// <summary>
    /// Null until state 1 starts the async load, and it stays null without a Pro license.
    /// </summary>
    private AsyncOperation levelAsync;
    /// <summary>
    /// Steps within state 0: 0 starts TimeSlow, 1 waits, 2 slides in, 3 collects garbage, 4 loads
    /// the Loading scene, 5 hands over to state 1.
    /// </summary>
    private int substate = 0;
    private int garbageCollectorCounter = 0;
    private GameManager gameManager = null;
    private float prevAsyncProgress = 0;

    private Renderer myRenderer;
}
