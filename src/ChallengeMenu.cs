/*
 * Drives a grid-based challenge select screen in two modes: a 12 by 12 adventure grid split into
 * four 6 by 6 quadrants plus one extra cell at coordinate (-1,-1), or a 6 by 6 space grid. Start
 * builds the grid from the scene's Challenge objects, loads progress from SaveManager.saveFile and
 * places the cursor. On its first frame Update looks for an object named _ChallengeManager(Clone)
 * and, if found, scores that run through CheckManager and CompleteChallenge; only once managerDone
 * is set does it accept cursor, select and back input. Medal gains unlock neighbouring cells and
 * can start poster, Satura or Plunto unlock coroutines, each of which clears managerDone while it
 * plays and sets it again at the end. Static unlock flags persist across scene loads until
 * ClearStatics resets them, and progress is saved in the index order i = x + y * gridSize.
 */
using UnityEngine;
using Spine;
using System.Collections;

/// <summary>
/// The cursor is taken from a child Animator (see InitCursor), and isSpace switches every method
/// between the adventure and space layouts.
/// </summary>
public class ChallengeMenu : MonoBehaviour
{
    /// <summary>
    /// Static, so it outlives the scene; VerifyStats recounts medal stats only while it is true.
    /// Only the adventure branch of VerifyStats sets it false, and ClearStatics sets it back to
    /// true.
    /// </summary>
    private static bool firstVisit = true;
    /// <summary>
    /// Poster flags per adventure quadrant, indexed like the world number: 0 for x&lt;6 and y&lt;6,
    /// 1 for x≥6 and y&lt;6, 2 for x&lt;6 and y≥6, 3 for both ≥6. LoadProgress refills them from
    /// the save file.
    /// </summary>
    private static bool[] posterUnlocked = new bool[4];
    private static bool spacePosterUnlocked = false;
    /// <summary>
    /// saturaUnlocked lets the adventure cursor step into the (-1,-1) cell and is saved in that
    /// cell's unlocked slot; pluntoUnlocked lets the space cursor onto (5,5).
    /// </summary>
    private static bool saturaUnlocked;
    private static bool pluntoUnlocked;

    /// <summary>
    /// Index of the player whose input drives the menu; Start moves it to the first ready player,
    /// and leaving for character select resets it to 0.
    /// </summary>
    public static int mainPlayer = 0;

    /// <summary>
    /// Rate multiplier for the cursor lerp: moveTimer grows by deltaTime times this value until it
    /// reaches 1.
    /// </summary>
    public float cursorSpeed = 8.0f;
    /// <summary>
    /// Units per second for Vector3.MoveTowards when the grid camera follows the cursor between
    /// halves.
    /// </summary>
    public float cameraSpeed = 16.0f;
    /// <summary>
    /// Seconds the cursor jitters after a refused move; this and moveCooldown must both run out
    /// before Update reads direction input again.
    /// </summary>
    public float shudderTime = 0.2f;
    public float moveCooldown = 0.2f;
    /// <summary>
    /// Pause in seconds before the first medal, after each medal and before the fragment flight in
    /// CompleteChallenge.
    /// </summary>
    public float newMedalDelay = 1.0f;

    /// <summary>
    /// Side length of the square grid; Start sets it to 6 in space before InitGrid sizes
    /// challengeGrid from it, so it must not change after that.
    /// </summary>
    private int gridSize = 12;
    public bool isSpace;

    public GameObject forest;
    public GameObject tropical;
    public GameObject prison;
    public GameObject spooky;
    public GameObject satura;
    /// <summary>
    /// Poster sprites; the adventure uses indices 0 to 3 for the quadrants and space uses only
    /// index 0.
    /// </summary>
    public SpriteRenderer[] poster;
    /// <summary>
    /// Running medal total shown by the display; loaded from and saved to challengeMedals or
    /// challengeSpaceMedals depending on isSpace.
    /// </summary>
    public int medals;

    /// <summary>
    /// Receives all text and medal updates, and holds the space fragments and the grid transform
    /// used to place them.
    /// </summary>
    public ChallengeDisplay display;
    public GameObject challengeManager;
    public GameObject transition;
    public GameObject pauseBack;

    public GameObject pluntoPortal;
    public GameObject pluntoAnimation;
    public GameObject tinyPlunto;

    public bool clearSave;

    /// <summary>
    /// Current cell; (-1,-1) stands for the Satura cell, which GetChallenge resolves through the
    /// satura object instead of challengeGrid.
    /// </summary>
    private Vector2 cursorCoord = Vector2.zero;
    /// <summary>
    /// Indexed [x, y]; filled by InitGrid, which succeeds only when every coordinate from 0 to
    /// gridSize-1 holds exactly one Challenge.
    /// </summary>
    private Challenge[,] challengeGrid;

    private Camera gridCamera;
    private Transform cursor;
    private Animator cursorAnimator;
    /// <summary>
    /// Vertical offset subtracted from a cell's position so the cursor sits below the cell; every
    /// cursor placement also subtracts Vector3.forward, putting it one unit further along -z.
    /// </summary>
    private Vector2 cursorOffset;
    private bool cursorMoving;
    private bool cameraMoving;
    /// <summary>
    /// Lerp parameter for the current cursor move, 0 to 1; reset to 0 when a move starts and when
    /// it ends.
    /// </summary>
    private float moveTimer;
    private float shudderTimer;
    private float cooldownTimer;
    /// <summary>
    /// Cell the cursor is leaving; UpdateCursor lerps from it to cursorCoord.
    /// </summary>
    private Vector2 lastCoord = Vector2.zero;
    /// <summary>
    /// Local position the grid camera moves toward while cameraMoving is set; the halves use y of 3
    /// or -3 and the Satura cell uses y 0, all at z -10.
    /// </summary>
    private Vector3 cameraTarget = Vector3.zero;

    /// <summary>
    /// Set once a challenge has been chosen and initialised; after that Update does nothing, so the
    /// menu takes no further input.
    /// </summary>
    private bool goingToChallenge;
    /// <summary>
    /// True after the first Update frame's check for a returning manager, whether or not one was
    /// found.
    /// </summary>
    private bool managerFound;
    /// <summary>
    /// Gates all menu input; the manager check, the intro and the unlock coroutines each set it
    /// when they finish, and a coroutine that starts another sequence clears it first.
    /// </summary>
    private bool managerDone;
    /// <summary>
    /// Set by CheckManager when a run sets a record; Update saves on the first idle frame after
    /// managerDone and holds back showing the cursor until then.
    /// </summary>
    private bool saveWhenReady;
    /// <summary>
    /// Instance of the back-confirmation prefab while it is open; non-null means input goes to that
    /// dialog instead of the grid.
    /// </summary>
    private GameObject goBack;
    private Vector2 shudderDir = Vector2.zero;
    /// <summary>
    /// Row the cursor left when entering the Satura cell; leaving it returns to this row in column
    /// gridSize/2 or gridSize/2-1.
    /// </summary>
    private int lastY;
    /// <summary>
    /// Resting world positions of the six space fragments, captured in LoadProgress or InitGrid
    /// before fragments over unfinished cells are moved; it stays null in the adventure.
    /// </summary>
    private Vector3[] fragmentStart;

    /// <summary>
    /// Order matters: gridSize before InitGrid, which sizes the array from it; InitGrid before
    /// InitCursor, SetMusic and UpdateDisplays, which all read cells through GetChallenge;
    /// VerifyStats last, so it counts the loaded ratings.
    /// </summary>
    private void Start()
    {
        if (this.isSpace)
        {
            this.gridSize = 6;
        }

        // Keeps the index in 0 to 8 before the readiness scan below.
        ChallengeMenu.mainPlayer = Mathf.Clamp(ChallengeMenu.mainPlayer, 0, 8);

        CostumesManager costumesManager = GameManager.instance.GetComponent<CostumesManager>();

        // Advances to the first player index that reports ready, falling back to 0 once it reaches
        // 8 without one; for example mainPlayer 2 with player 3 as the first ready one ends at 3.
        while (!costumesManager.GetReadyPlayers(ChallengeMenu.mainPlayer))
        {
            ChallengeMenu.mainPlayer++;
            if (ChallengeMenu.mainPlayer >= 8)
            {
                ChallengeMenu.mainPlayer = 0;
                break;
            }
        }

        // Inspector switch that wipes save data before LoadProgress reads it, so anything loaded
        // afterwards comes from the cleared data.
        if (this.clearSave)
        {
            SaveManager.ClearData();
        }

        this.gridCamera = GameObject.Find("_GridCamera").GetComponent<Camera>();
        // Taken as the first camera target, so UpdateCursor has no camera move to make until a
        // half change sets a new one.
        this.cameraTarget = this.gridCamera.transform.localPosition;

        this.InitGrid();
        this.InitCursor();

        this.SetMusic(this.cursorCoord);

        this.UpdateDisplays();

        if (ChallengeMenu.firstVisit)
        {
            this.VerifyStats();
        }
    }

    private void Update()
    {
        if (!this.goingToChallenge)
        {
            if (!this.managerFound)
            {
                // An object with this instance name means a run has ended; CheckManager scores it
                // and then destroys it, so it is handled once.
                GameObject tempManager = GameObject.Find("_ChallengeManager(Clone)");

                if (tempManager != null)
                {
                    ChallengeManager manager = tempManager.GetComponent<ChallengeManager>();

                    if (manager != null)
                    {
                        // The cursor stays hidden while the result is scored; the idle branch
                        // below shows it again once managerDone is set.
                        this.cursorAnimator.SetBool("show", false);

                        this.CheckManager(manager);
                    }
                }
                else
                {
                    // Without a manager, the adventure plays the intro while the save file still
                    // marks its first time; FirstVisit sets managerDone when it ends, while every
                    // other case allows input at once.
                    if (!this.isSpace && SaveManager.saveFile.adventureFirstTime)
                    {

                        this.StartCoroutine(this.FirstVisit());
                    }
                    else
                    {
                        if (this.isSpace && !SaveManager.saveFile.spaceFirstTime)
                        {
                            SaveManager.saveFile.spaceFirstTime = true;
                        }
                        this.managerDone = true;
                    }
                }
                // Set whatever the outcome, so this whole check runs on the first frame only.
                this.managerFound = true;
            }
            else if (this.managerDone && LevelTransition.instance == null)
            {
                if (this.goBack == null)
                {
                    // Shows the cursor once, with a sound; it waits while a save is pending, so on
                    // the frame the save runs the cursor appears one frame later.
                    if (!this.cursorAnimator.GetBool("show") && !this.saveWhenReady)
                    {
                        this.cursorAnimator.SetBool("show", true);
                        SoundManager.Play("GUI/Wobble", false, 1f, false);
                    }

                    if (this.saveWhenReady)
                    {
                        this.SaveProgress();
                        this.saveWhenReady = false;
                    }

                    // Direction and select input are read only when cursor, camera, shudder and
                    // cooldown are all idle, so a move must finish fully before the next move or a
                    // selection.
                    if (!this.cursorMoving && !this.cameraMoving && this.shudderTimer <= 0 && this.cooldownTimer <= 0)
                    {
                        // The else-if chain reads at most one direction per frame, with up first,
                        // then down, right and left; a stick past 0.5 on both axes moves
                        // vertically. Each direction passes its own index to PlayMenuScroll.
                        if (InputParser.GetVertical(ChallengeMenu.mainPlayer, false, false) > 0.5f)
                        {
                            if (this.MoveCursor(Vector2.up))
                            {
                                SoundManager.PlayMenuScroll(3);
                            }
                        }
                        else if (InputParser.GetVertical(ChallengeMenu.mainPlayer, false, false) < -0.5f)
                        {
                            if (this.MoveCursor(-Vector2.up))
                            {
                                SoundManager.PlayMenuScroll(0);
                            }
                        }
                        else if (InputParser.GetHorizontal(ChallengeMenu.mainPlayer, false, false) > 0.5f)
                        {
                            if (this.MoveCursor(Vector2.right))
                            {
                                SoundManager.PlayMenuScroll(1);
                            }
                        }
                        else if (InputParser.GetHorizontal(ChallengeMenu.mainPlayer, false, false) < -0.5f)
                        {
                            if (this.MoveCursor(-Vector2.right))
                            {
                                SoundManager.PlayMenuScroll(2);
                            }
                        }

                        if (InputParser.GetMenuNextDown(ChallengeMenu.mainPlayer, false) || Input.GetKeyDown(KeyCode.Return))
                        {
                            this.GoToChallenge(this.cursorCoord);
                            SoundManager.Play("GUI/Hah", false, 1f, false);
                        }
                    }

                    // Back is read outside the idle check, so it opens the dialog even mid-move;
                    // the dialog is placed at the main camera's position plus 10 on world z.
                    if (InputParser.GetMenuBackDown(ChallengeMenu.mainPlayer, false) || Input.GetKeyDown(KeyCode.Escape))
                    {
                        this.goBack = Instantiate(this.pauseBack, Camera.main.transform.position + Vector3.forward * 10, Quaternion.identity) as GameObject;
                    }

                    // Runs every frame on the grid branch, so moves, shudder, camera follow and
                    // cooldown keep advancing; the input checks above see the state it left on the
                    // previous frame.
                    this.UpdateCursor();
                }
                else
                {
                    if (LevelTransition.instance == null)
                    {
                        if (InputParser.GetMenuBackDown(ChallengeMenu.mainPlayer, false) || Input.GetKeyDown(KeyCode.Escape))
                        {
                            // Once destroyed, goBack compares equal to null under Unity's
                            // destroyed-object check, so control returns to the grid on the next
                            // frame.
                            GameObject.Destroy(this.goBack);
                        }

                        // Confirming in the dialog leaves for character select, asking for a
                        // priority save and resetting the menu player to 0 first.
                        if (InputParser.GetMenuNextDown(ChallengeMenu.mainPlayer, false) || Input.GetKeyDown(KeyCode.Return))
                        {
                            SaveManager.prioritySave = true;
                            GameManager.instance.GoingBackInMenus();
                            ChallengeMenu.mainPlayer = 0;
                            GameManager.instance.CreateTransition((int)PlayerData.NO, -1, "MenuCharacterSelect", false, 0.0);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Creates the challenge manager and asks it to initialise for the chosen cell; if that fails
    /// the menu stays usable. On success it locks the menu, picks the challenge music from the
    /// quadrant and difficulty, and starts a transition with an empty scene name.
    /// </summary>
    public void GoToChallenge(Vector2 tarCoord)
    {
        if (!this.goingToChallenge)
        {
            ChallengeManager tempManager = (Instantiate(this.challengeManager) as GameObject).GetComponent<ChallengeManager>();

            Challenge tempChallenge = this.GetChallenge(tarCoord);

            if (!tempManager.Initialize(tarCoord, tempChallenge.targetScene, tempChallenge.targetChallenge, this.isSpace))
            {
                return;
            }

            this.goingToChallenge = true;

            // Same quadrant numbering as UpdateDisplays and the poster index: x above 5 adds 1, y
            // above 5 adds 2. For example (7, 2) gives 1, (3, 9) gives 2, and the Satura cell
            // (-1,-1) gives 0.
            int world = 0;

            if (tarCoord.x > 5.0f)
            {
                world++;
            }

            if (tarCoord.y > 5.0f)
            {
                world += 2;
            }

            // In space the grid is 6 by 6, so world is always 0; the first branch is skipped for
            // space, and space always reaches the last branch.
            if (!this.isSpace && world == 0)
            {
                // Difficulty 3 picks the same track in every adventure quadrant; difficulty 2
                // picks the quadrant's Party track and any other value its Groove track.
                if (tempChallenge.difficulty == 3)
                {
                    GameManager.instance.currentMusic = "SaturaTheme";
                }
                else if (tempChallenge.difficulty == 2)
                {
                    GameManager.instance.currentMusic = "ForestParty";
                }
                else
                {
                    GameManager.instance.currentMusic = "ForestGroove";
                }
            }
            else if (world == 1)
            {
                if (tempChallenge.difficulty == 3)
                {
                    GameManager.instance.currentMusic = "SaturaTheme";
                }
                else if (tempChallenge.difficulty == 2)
                {
                    GameManager.instance.currentMusic = "IslandParty";
                }
                else
                {
                    GameManager.instance.currentMusic = "IslandGroove";
                }
            }
            else if (world == 2)
            {
                if (tempChallenge.difficulty == 3)
                {
                    GameManager.instance.currentMusic = "SaturaTheme";
                }
                else if (tempChallenge.difficulty == 2)
                {
                    GameManager.instance.currentMusic = "PrisonParty";
                }
                else
                {
                    GameManager.instance.currentMusic = "PrisonGroove";
                }
            }
            else if (world == 3)
            {
                if (tempChallenge.difficulty == 3)
                {
                    GameManager.instance.currentMusic = "SaturaTheme";
                }
                else if (tempChallenge.difficulty == 2)
                {
                    GameManager.instance.currentMusic = "NightmareParty";
                }
                else
                {
                    GameManager.instance.currentMusic = "NightmareGroove";
                }
            }
            else
            {
                // These six space cells take the boss track whatever their difficulty; they are
                // the same cells CompleteChallenge requires complete before the Plunto sequence.
                if (tempChallenge.difficulty == 3 || tarCoord == new Vector2(0, 0) || tarCoord == new Vector2(2, 2) || tarCoord == new Vector2(2, 4) || tarCoord == new Vector2(4, 2) || tarCoord == new Vector2(5, 0) || tarCoord == new Vector2(0, 5))
                {
                    Debug.Log("Gosh!");
                    GameManager.instance.currentMusic = "SpaceBoss";
                }
                else if (tempChallenge.difficulty == 2)
                {
                    GameManager.instance.currentMusic = "SpacePartyIntro";
                }
                else
                {
                    GameManager.instance.currentMusic = "SpaceGrooveIntro";
                }
            }

            GameManager.instance.CreateTransition((int)PlayerData.NO, -1, string.Empty, false, 0.0);
        }
    }

    /// <summary>
    /// Coroutine that awards medals after a run: it raises the cell's completeRating one step per
    /// pass until it reaches setValue, updating stats, neighbours and displays each step, then runs
    /// the space fragment flight and any unlock sequence before setting managerDone. A rating of -1
    /// means no medal yet, and 0 to 2 mean one to three medals.
    /// </summary>
    public IEnumerator CompleteChallenge(Vector2 tarCoord, int setValue = 0)
    {
        yield return new WaitForSeconds(0f);

        int startRating = this.GetChallenge(tarCoord).completeRating;

        // The opening delay is used only when at least one medal will be awarded.
        if (setValue > startRating)
        {
            yield return new WaitForSeconds(this.newMedalDelay);
        }

        // Each pass gives one medal; for example startRating -1 with setValue 2 runs three passes,
        // reaching ratings 0, 1 and 2, adding three to medals and waiting newMedalDelay after
        // each. The loop ends once SetComplete has brought completeRating up to setValue.
        while (setValue > this.GetChallenge(tarCoord).completeRating)
        {
            this.medals++;
            this.GetChallenge(tarCoord).NewMedal();
            this.GetChallenge(tarCoord).SetComplete(this.GetChallenge(tarCoord).completeRating + 1);

            if (!this.isSpace)
            {
                StatTracker.ModStat("numMedals", 1);
            }
            else
            {
                StatTracker.ModStat("numSpaceMedals", 1);
            }

            // Reaching rating 0 is the cell's first medal: it counts toward the area's first-medal
            // stat and unlocks up to four orthogonal neighbours. The x ≥ 0 test keeps the Satura
            // cell out of both.
            if (this.GetChallenge(tarCoord).completeRating == 0 && tarCoord.x >= 0)
            {
                if (!this.isSpace)
                {
                    // Quadrants split at gridSize/2, so with 12 the cells with x 0 to 5 and y 0 to
                    // 5 count as the first area; space has no quadrants and uses single stats.
                    if (tarCoord.x < this.gridSize / 2 && tarCoord.y < this.gridSize / 2)
                    {
                        StatTracker.ModStat("numForest1Medal", 1);
                    }

                    if (tarCoord.x >= this.gridSize / 2 && tarCoord.y < this.gridSize / 2)
                    {
                        StatTracker.ModStat("numIsland1Medal", 1);
                    }

                    if (tarCoord.x < this.gridSize / 2 && tarCoord.y >= this.gridSize / 2)
                    {
                        StatTracker.ModStat("numPrison1Medal", 1);
                    }

                    if (tarCoord.x >= this.gridSize / 2 && tarCoord.y >= this.gridSize / 2)
                    {
                        StatTracker.ModStat("numNightmare1Medal", 1);
                    }
                }
                else
                {
                    StatTracker.ModStat("numSpace1Medal", 1);
                    Debug.Log(StatTracker.GetStat("numSpace1Medal"));
                }

                // Each bound check keeps the neighbour inside 0 to gridSize-1 before GetChallenge
                // indexes the array; neighbours already unlocked are left alone.
                if (tarCoord.x < this.gridSize - 1 && !this.GetChallenge(tarCoord + Vector2.right).unlocked)
                {
                    this.UnlockChallenge(tarCoord + Vector2.right);
                }

                if (tarCoord.x > 0 && !this.GetChallenge(tarCoord - Vector2.right).unlocked)
                {
                    this.UnlockChallenge(tarCoord - Vector2.right);
                }

                if (tarCoord.y < this.gridSize - 1 && !this.GetChallenge(tarCoord + Vector2.up).unlocked)
                {
                    this.UnlockChallenge(tarCoord + Vector2.up);
                }

                if (tarCoord.y > 0 && !this.GetChallenge(tarCoord - Vector2.up).unlocked)
                {
                    this.UnlockChallenge(tarCoord - Vector2.up);
                }
            }
            else if (this.GetChallenge(tarCoord).completeRating == 2 && tarCoord.x >= 0)
            {
                // Rating 2 is the third medal, counted per quadrant the same way as the
                // first-medal stats above.
                if (!this.isSpace)
                {
                    if (tarCoord.x < this.gridSize / 2 && tarCoord.y < this.gridSize / 2)
                    {
                        StatTracker.ModStat("numForest3Medals", 1);
                    }

                    if (tarCoord.x >= this.gridSize / 2 && tarCoord.y < this.gridSize / 2)
                    {
                        StatTracker.ModStat("numIsland3Medals", 1);
                    }

                    if (tarCoord.x < this.gridSize / 2 && tarCoord.y >= this.gridSize / 2)
                    {
                        StatTracker.ModStat("numPrison3Medals", 1);
                    }

                    if (tarCoord.x >= this.gridSize / 2 && tarCoord.y >= this.gridSize / 2)
                    {
                        StatTracker.ModStat("numNightmare3Medals", 1);
                    }
                }
                else
                {
                    StatTracker.ModStat("numSpace3Medals", 1);
                    Debug.Log(StatTracker.GetStat("numSpace3Medals"));
                }
            }

            // The Satura cell sets a flag stat rather than any quadrant counter.
            if (tarCoord.x < 0)
            {
                StatTracker.SetStat("saturaBeaten", 1);
            }

            // Passing true tells the display the rating and total include freshly earned medals.
            this.UpdateDisplays(true);

            yield return new WaitForSeconds(this.newMedalDelay);
        }

        // In space, a cell's first clear flies its fragment from the cell to its resting slot; the
        // test uses startRating, so only a run that took the cell from no medals starts it.
        if (this.isSpace && startRating == -1 && this.GetChallenge(tarCoord).fragmentNum != -1)
        {
            SoundManager.Play("GUI/PosterGet", false, 1f, false);
            yield return new WaitForSeconds(this.newMedalDelay);
		
		    int fragmentNum = this.GetChallenge(tarCoord).fragmentNum;

            GameObject tempFragment = this.display.fragments[fragmentNum];

            // Maps the cell onto the display grid: x*2-5 turns columns 0 to 5 into -5, -3, -1, 1,
            // 3, 5, then scales by the grid's scale times 10/12; for example column 4 gives 3
            // times localScale.x times 10/12. The y offset uses the grid's z scale, and z is -1.
            Vector3 gridPos = this.display.grid.position + new Vector3(this.display.grid.localScale.x * 10.0f / 12.0f * (tarCoord.x * 2.0f - 5.0f), this.display.grid.localScale.z * 10.0f / 12.0f * (tarCoord.y * 2.0f - 5.0f), -1.0f);

            float lerpCount = 0;

            tempFragment.transform.localScale = Vector3.one;
            tempFragment.transform.position = gridPos;

            // Smoothstep easing t*t*(3-2t) over about half a second, since lerpCount rises by
            // twice deltaTime per frame; the assignments after the loop snap to the exact end
            // values because the last frame stops short of 1.
            while (lerpCount <= 1.0f)
            {
                tempFragment.transform.localScale = Vector3.Lerp(Vector3.one, Vector3.one * 0.75f, lerpCount * lerpCount * (3 - 2 * lerpCount));
                tempFragment.transform.position = Vector3.Lerp(gridPos, this.fragmentStart[fragmentNum], lerpCount * lerpCount * (3 - 2 * lerpCount));
                lerpCount += Time.deltaTime * 2;
                yield return new WaitForEndOfFrame();
            }

            tempFragment.transform.localScale = Vector3.one * 0.75f;
            tempFragment.transform.position = this.fragmentStart[fragmentNum];
        }

        // Set before the unlock checks, so input resumes unless one of them clears it again and
        // starts its own sequence.
        this.managerDone = true;

        this.UpdateDisplays();

        if (!this.isSpace)
        {
            if (tarCoord.x >= 0)
            {
                // Quadrant of the cleared cell, numbered like the poster array.
                int posterOffset = 0;

                if (tarCoord.x > 5.0f)
                {
                    posterOffset++;
                }

                if (tarCoord.y > 5.0f)
                {
                    posterOffset += 2;
                }

                // The poster comes first; if it plays, UnlockPoster repeats the Satura check when
                // done, so both can follow from one run. Satura needs (5,5), (11,0), (0,11) and
                // (11,11) complete, one cell in each quadrant.
                if (!ChallengeMenu.posterUnlocked[posterOffset] && this.CheckComplete(posterOffset))
                {
                    this.managerDone = false;

                    this.StartCoroutine(this.UnlockPoster(posterOffset));
                }
                else if (!ChallengeMenu.saturaUnlocked && this.GetChallenge(new Vector2(5, 5)).complete && this.GetChallenge(new Vector2(11, 0)).complete && this.GetChallenge(new Vector2(0, 11)).complete && this.GetChallenge(new Vector2(11, 11)).complete)
                {
                    this.managerDone = false;

                    this.StartCoroutine(this.UnlockSatura());
                }
            }
        }
        else
        {
            // In space, the poster needs only (5,5) complete (see CheckComplete), and the Plunto
            // sequence needs the six boss-music cells complete.
            if (!ChallengeMenu.spacePosterUnlocked && this.CheckComplete(0))
            {
                this.managerDone = false;

                this.StartCoroutine(this.UnlockPoster(0));
            }
            else if (!ChallengeMenu.pluntoUnlocked && this.GetChallenge(new Vector2(0, 0)).complete && this.GetChallenge(new Vector2(2, 2)).complete && this.GetChallenge(new Vector2(2, 4)).complete && this.GetChallenge(new Vector2(4, 2)).complete && this.GetChallenge(new Vector2(5, 0)).complete && this.GetChallenge(new Vector2(0, 5)).complete)
            {
                this.managerDone = false;

                this.StartCoroutine(this.UnlockPlunto());
            }
        }
    }

    /// <summary>
    /// Used for neighbour unlocks; passing false locks the cell instead, and the display is
    /// refreshed either way.
    /// </summary>
    public void UnlockChallenge(Vector2 tarCoord, bool setValue = true)
    {
        this.GetChallenge(tarCoord).SetUnlocked(setValue);
        this.UpdateDisplays();
    }

    /// <summary>
    /// Resets every static unlock flag and firstVisit; without it the values LoadProgress set stay
    /// in place for later scenes.
    /// </summary>
    public static void ClearStatics()
    {
        ChallengeMenu.saturaUnlocked = false;
        ChallengeMenu.pluntoUnlocked = false;
        ChallengeMenu.firstVisit = true;
        ChallengeMenu.posterUnlocked = new bool[4];
        ChallengeMenu.spacePosterUnlocked = false;
    }

    /// <summary>
    /// Intro: the posters are moved 10 along -z and faded out over about a second, then the camera
    /// eases from (0,0,-10) at size 12 to (0,-3,-10) at size 6.5 over about a second, after which
    /// input unlocks.
    /// </summary>
    private IEnumerator FirstVisit()
    {
        this.poster[0].transform.position -= Vector3.forward * 10;
        this.poster[1].transform.position -= Vector3.forward * 10;
        this.poster[2].transform.position -= Vector3.forward * 10;
        this.poster[3].transform.position -= Vector3.forward * 10;
        this.gridCamera.transform.localPosition = -Vector3.forward * 10;
        this.gridCamera.orthographicSize = 12;

        // The flag is cleared and queued for saving at the start, so the intro plays only once even if
        // it is cut short.
        SaveManager.saveFile.adventureFirstTime = false;
        SaveManager.saveWhenAble = true;

        yield return new WaitForSeconds(2);

        float i = 1;

        while (i > 0)
        {
            this.poster[0].color = new Color(1, 1, 1, i);
            this.poster[1].color = new Color(1, 1, 1, i);
            this.poster[2].color = new Color(1, 1, 1, i);
            this.poster[3].color = new Color(1, 1, 1, i);
            i -= Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }

        yield return new WaitForSeconds(0.5f);

        i = 0;

        // i runs from 0 to 1 by deltaTime, so the last frame can end just short of the target
        // position and size.
        while (i <= 1)
        {
            this.gridCamera.transform.localPosition = Vector3.Lerp(-Vector3.forward * 10, -Vector3.forward * 10 - Vector3.up * 3, i);
            this.gridCamera.orthographicSize = Mathf.Lerp(12, 6.5f, i);
            i += Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }

        this.managerDone = true;
    }

    /// <summary>
    /// Fades a copy of the poster, placed 10 further along -z, in and out while the real poster is
    /// moved 2 along -z, the same shift InitGrid applies to unlocked posters on load. It then
    /// records the unlock in the static flags and save file and requests a priority save.
    /// </summary>
    private IEnumerator UnlockPoster(int tarPost)
    {
        float i = 0;

        GameObject tempPosterObject = Instantiate(this.poster[tarPost].gameObject, this.poster[tarPost].transform.position - Vector3.forward * 10, Quaternion.identity) as GameObject;
        tempPosterObject.transform.localScale = Vector3.one;
        SpriteRenderer tempPoster = tempPosterObject.GetComponent<SpriteRenderer>();
        tempPoster.color = new Color(1, 1, 1, 0);

        // After this loop i is at or a little above 1, so the fade-out below starts from full
        // opacity.
        while (i < 1)
        {
            tempPoster.color = new Color(1, 1, 1, i);
            i += Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }

        this.poster[tarPost].transform.position -= Vector3.forward * 2;

        yield return new WaitForSeconds(2);

        while (i > 0)
        {
            tempPoster.color = new Color(1, 1, 1, i);
            i -= Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }

        GameObject.Destroy(tempPosterObject);

        // tarPost picks which of the four save fields is set; in space only the single space flag
        // is used, whatever tarPost is.
        if (!this.isSpace)
        {
            ChallengeMenu.posterUnlocked[tarPost] = true;

            if (tarPost == 0)
            {
                SaveManager.saveFile.posterUnlocked0 = true;
            }
            else if (tarPost == 1)
            {
                SaveManager.saveFile.posterUnlocked1 = true;
            }
            else if (tarPost == 2)
            {
                SaveManager.saveFile.posterUnlocked2 = true;
            }
            else if (tarPost == 3)
            {
                SaveManager.saveFile.posterUnlocked3 = true;
            }
        }
        else
        {
            ChallengeMenu.spacePosterUnlocked = true;
            SaveManager.saveFile.spacePosterUnlocked = true;
        }

        SaveManager.saveWhenAble = true;
        SaveManager.prioritySave = true;

        this.managerDone = true;

        // This check after a poster unlock uses the same coordinate set as the one in
        // CompleteChallenge.
        if (!this.isSpace && !ChallengeMenu.saturaUnlocked && this.GetChallenge(new Vector2(5, 5)).complete && this.GetChallenge(new Vector2(11, 0)).complete && this.GetChallenge(new Vector2(0, 11)).complete && this.GetChallenge(new Vector2(11, 11)).complete)
        {
            this.managerDone = false;

            this.StartCoroutine(this.UnlockSatura());
        }
    }

    /// <summary>
    /// Satura unlock: the camera moves to the centre for a second, shakes with growing amplitude,
    /// keeps shaking while the four quadrant objects slide apart and the satura object widens, then
    /// settles and returns to the half holding the cursor.
    /// </summary>
    private IEnumerator UnlockSatura()
    {
        yield return new WaitForSeconds(1);

        this.cameraTarget = Vector3.zero - Vector3.forward * 10;
        this.cameraMoving = true;
        float i = 1;
        while (i > 0)
        {
            // MoveTowards at cameraSpeed for a fixed second; at 16 units per second the 3-unit
            // move to the centre ends well inside it.
            this.gridCamera.transform.localPosition = Vector3.MoveTowards(this.gridCamera.transform.localPosition, this.cameraTarget, this.cameraSpeed * Time.deltaTime);
            this.cameraMoving = !(this.gridCamera.transform.localPosition == this.cameraTarget);
            i -= Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }

        i = 2;
        while (i > 0)
        {
            // Shake amplitude (2-i)/20 grows from 0 to 0.1 as i falls from 2 to 0.
            this.gridCamera.transform.localPosition = Vector3.zero - Vector3.forward * 10 + Vector3.up * UnityEngine.Random.Range(-(2 - i) / 20, (2 - i) / 20) + Vector3.right * UnityEngine.Random.Range(-(2 - i) / 20, (2 - i) / 20);
            i -= Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }

        i = 2;
        while (i > 0)
        {
            this.gridCamera.transform.localPosition = Vector3.zero - Vector3.forward * 10 + Vector3.up * Random.Range(-0.1f, 0.1f) + Vector3.right * Random.Range(-0.1f, 0.1f);

            // The slide (2-i)/4 grows to 0.5, the same shift InitGrid gives each quadrant when the
            // save says Satura is unlocked, while the satura object's x scale grows from 0 to 1.
            this.forest.transform.localPosition = new Vector3(-3, -3) - Vector3.right * (2 - i) / 4;
            this.tropical.transform.localPosition = new Vector3(3, -3) + Vector3.right * (2 - i) / 4;
            this.prison.transform.localPosition = new Vector3(-3, 3) - Vector3.right * (2 - i) / 4;
            this.spooky.transform.localPosition = new Vector3(3, 3) + Vector3.right * (2 - i) / 4;
            this.satura.transform.localScale = new Vector3((2 - i) / 2, 1, 1);

            // Keeps the cursor pinned to its cell's current position during the slide.
            this.cursor.position = this.GetChallenge(this.cursorCoord).transform.position - (Vector3)this.cursorOffset - Vector3.forward;

            i -= Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }

        i = 2;
        while (i > 0)
        {
            // Amplitude i/20 now falls from 0.1 back to 0.
            this.gridCamera.transform.localPosition = Vector3.zero - Vector3.forward * 10 + Vector3.up * UnityEngine.Random.Range(-(i) / 20, (i) / 20) + Vector3.right * Random.Range(-(i) / 20, (i) / 20);
            i -= Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }

        yield return new WaitForSeconds(1);

        // Aims the camera at the half above or below centre by the sign of the cursor's local y,
        // with Mathf.Sign giving 1 for 0; UpdateCursor finishes the move because cameraMoving is
        // set.
        this.cameraTarget = Vector3.up * Mathf.Sign(this.cursor.localPosition.y) * 3 - Vector3.forward * 10;
        this.cameraMoving = true;
        ChallengeMenu.saturaUnlocked = true;
        SaveManager.saveFile.saturaUnlocked = true;
        SaveManager.saveWhenAble = true;
        SaveManager.prioritySave = true;
        this.managerDone = true;
    }

    /// <summary>
    /// Plunto unlock in space: the animation fades in while all six fragments ease toward one
    /// point, shrink and spin; then the fragments are put back in their slots, the portal object is
    /// destroyed and the animation fades out before the flag is saved.
    /// </summary>
    private IEnumerator UnlockPlunto()
    {
        // Meeting point of the fragment flight, in world space.
        Vector3 fragTar = new Vector3(18.9f, 9.1f, -0.1f);
        
        this.pluntoAnimation.GetComponent<Renderer>().material.color = new Color(1, 1, 1, 0);
        this.pluntoAnimation.SetActive(true);
        SoundManager.Play("GUI/PosterFinal", false, 1f, false);

        yield return new WaitForSeconds(4);

        float t = 4;

        while (t > 0)
        {
            t -= Time.deltaTime;

            for (int i = 0; i < 6; i++)
            {
                // The shared factor is smoothstep of (4-t)/4, so the flight eases over 4 seconds;
                // scale goes from 0.75 to 0.25 and rotation runs at 20 degrees per second.
                this.display.fragments[i].transform.position = Vector3.Lerp(this.fragmentStart[i], fragTar, ((4.0f - t) / 4.0f) * ((4.0f - t) / 4.0f) * (3 - 2 * ((4.0f - t) / 4.0f)));
                this.display.fragments[i].transform.localScale = Vector3.Lerp(Vector3.one * 0.75f, Vector3.one * 0.25f, ((4.0f - t) / 4.0f) * ((4.0f - t) / 4.0f) * (3 - 2 * ((4.0f - t) / 4.0f)));
                this.display.fragments[i].transform.Rotate(Vector3.forward, 20 * Time.deltaTime);
            }

            // Alpha is 1-min(1, t/2): 0 while t is 2 or more, then rising to 1 over the last 2
            // seconds; at t=1 it is 0.5.
            this.pluntoAnimation.GetComponent<Renderer>().material.color = new Color(1, 1, 1, 1 - Mathf.Min(1, t / 2.0f));
            yield return new WaitForEndOfFrame();
        }

        this.pluntoAnimation.GetComponent<Renderer>().material.color = new Color(1, 1, 1, 1);

        for (int i = 0; i < 6; i++)
        {
            this.display.fragments[i].transform.localScale = Vector3.one * 0.75f;
            this.display.fragments[i].transform.position = this.fragmentStart[i];
            this.display.fragments[i].transform.rotation = Quaternion.identity;
        }

        // Removes the animation's child objects while keeping the object itself for the fade-out
        // below.
        foreach(Transform child in this.pluntoAnimation.transform)
        {
            GameObject.Destroy(child.gameObject);
        }

        this.satura.transform.localScale = Vector3.one;
        this.satura.transform.rotation = Quaternion.identity;

        GameObject.Destroy(this.pluntoPortal);

        yield return new WaitForSeconds(0.25f);

        t = 1;

        while (t > 0)
        {
            t -= Time.deltaTime;
            this.pluntoAnimation.GetComponent<Renderer>().material.color = new Color(1, 1, 1, t);
            yield return new WaitForEndOfFrame();
        }

        yield return new WaitForSeconds(1);

        ChallengeMenu.pluntoUnlocked = true;
        SaveManager.saveFile.pluntoUnlocked = true;
        SaveManager.saveWhenAble = true;
        SaveManager.prioritySave = true;
        this.managerDone = true;
    }

    /// <summary>
    /// Advances at most one of three animations per frame, in the order cursor move, shudder,
    /// camera follow; the move cooldown counts down only when none of them runs, so the camera must
    /// settle before input resumes.
    /// </summary>
    private void UpdateCursor()
    {
        if (this.cursorMoving)
        {
            // Larger cursorSpeed makes the move faster; e.g. 8 takes about 1/8 second of deltaTime
            // to reach moveTimer 1.
            this.moveTimer += Time.deltaTime * this.cursorSpeed;
            // Lerps between the two cells' current positions, each shifted by cursorOffset and one
            // unit along -z.
            this.cursor.position = Vector3.Lerp(this.GetChallenge(this.lastCoord).transform.position - (Vector3)this.cursorOffset - Vector3.forward, this.GetChallenge(this.cursorCoord).transform.position - (Vector3)this.cursorOffset - Vector3.forward, this.moveTimer);
            // On reaching 1 the cooldown starts and moveTimer resets; moveTimer can pass 1 on the
            // last frame, which Vector3.Lerp clamps.
            this.cursorMoving = this.moveTimer < 1;
            if (!this.cursorMoving)
            {
                this.cooldownTimer = this.moveCooldown;
                this.moveTimer = 0;
            }
            return;
        }

        if (this.shudderTimer > 0)
        {
            // Jitters only along the refused direction by up to 0.05 either way, then snaps back
            // and starts the cooldown when the timer runs out.
            this.cursor.position = (Vector3)shudderDir * Random.Range(-0.05f, 0.05f) + this.GetChallenge(this.cursorCoord).transform.position - (Vector3)this.cursorOffset - Vector3.forward;
            this.shudderTimer -= Time.deltaTime;
            if (this.shudderTimer <= 0)
            {
                this.cursor.position = this.GetChallenge(this.cursorCoord).transform.position - (Vector3)this.cursorOffset - Vector3.forward;
                this.cooldownTimer = this.moveCooldown;
            }
            return;
        }

        if (this.cameraMoving)
        {
            this.gridCamera.transform.localPosition = Vector3.MoveTowards(this.gridCamera.transform.localPosition, this.cameraTarget, this.cameraSpeed * Time.deltaTime);
            // Exact equality is reached because MoveTowards returns the target once it is within
            // one step.
            this.cameraMoving = !(this.gridCamera.transform.localPosition == this.cameraTarget);
        }
        else if (this.cooldownTimer > 0)
        {
            this.cooldownTimer -= Time.deltaTime;
        }
    }

    /// <summary>
    /// Tries one step and returns true only if the cursor moved; a refused move starts a shudder
    /// along dir and plays the denied sound. Cases: leaving the Satura cell, entering it, or an
    /// ordinary step inside the grid, each followed by display and music updates.
    /// </summary>
    private bool MoveCursor(Vector2 dir)
    {
        this.lastCoord = this.cursorCoord;

        // From the Satura cell, vertical moves are refused; a horizontal move lands in column
        // gridSize/2 going right or gridSize/2-1 going left, at the row it was entered from, and
        // only if that cell is unlocked.
        if (this.cursorCoord.x < 0)
        {
            if (Mathf.FloorToInt(dir.y) != 0)
            {
                this.shudderTimer = this.shudderTime;
                this.shudderDir = dir;
                SoundManager.Play("GUI/MenuDenied", false, 1f, false);
                return false;
            }

            if (Mathf.FloorToInt(dir.x) == 0)
            {
                return false;
            }
            
            if (!this.GetChallenge(new Vector2(dir.x > 0 ? Mathf.FloorToInt(this.gridSize / 2) : Mathf.FloorToInt(this.gridSize / 2) - 1, this.lastY)).unlocked)
            {
                this.shudderTimer = this.shudderTime;
                this.shudderDir = dir;
                SoundManager.Play("GUI/MenuDenied", false, 1f, false);
                return false;
            }

            this.cursorCoord = new Vector2(dir.x > 0 ? Mathf.FloorToInt(this.gridSize / 2) : Mathf.FloorToInt(this.gridSize / 2) - 1, this.lastY);
            this.cameraMoving = true;
            // With gridSize 12, lastY 5 gives Sign(-0.9) and a camera y of -3, and lastY 6 gives
            // Sign(0.1) and a y of 3.
            this.cameraTarget = Vector3.up * Mathf.Sign(this.lastY - Mathf.FloorToInt(this.gridSize / 2) + 0.1f) * 3 - Vector3.forward * 10;
        }
        else
        {
            bool enteredSatura = false;

            // Entering the Satura cell works only in the adventure once it is unlocked: a right
            // move from column 5 or a left move from column 6 in row 5 or 6. The row goes to lastY
            // and the camera centres.
            if (ChallengeMenu.saturaUnlocked && !this.isSpace)
            {
                if ((dir.x > 0.0f && Mathf.FloorToInt(this.cursorCoord.x) == Mathf.FloorToInt(this.gridSize / 2) - 1) || (dir.x < 0.0f && Mathf.FloorToInt(this.cursorCoord.x) == Mathf.FloorToInt(this.gridSize / 2)))
                {
                    if (Mathf.FloorToInt(this.cursorCoord.y) == Mathf.FloorToInt(this.gridSize / 2) - 1 || Mathf.FloorToInt(this.cursorCoord.y) == Mathf.FloorToInt(this.gridSize / 2))
                    {
                        this.lastY = Mathf.FloorToInt(this.cursorCoord.y);
                        this.cursorCoord = new Vector2(-1, -1);
                        this.cameraMoving = true;
                        this.cameraTarget = Vector3.zero - Vector3.forward * 10;

                        enteredSatura = true;
                    }
                }
            }

            if (!enteredSatura)
            {
                Vector2 tempCoord = this.cursorCoord + dir;

                // An ordinary step is refused when it leaves the grid or the target cell is
                // locked; the bounds test runs first, so GetChallenge never indexes outside the
                // array.
                if (!(tempCoord.x >= 0 && tempCoord.x < this.gridSize && tempCoord.y >= 0 && tempCoord.y < this.gridSize) || !this.GetChallenge(tempCoord).unlocked)
                {
                    this.shudderTimer = this.shudderTime;
                    this.shudderDir = dir;
                    SoundManager.Play("GUI/MenuDenied", false, 1f, false);
                    return false;
                }

                // In space the centre cell (5,5) stays closed until the Plunto sequence has run,
                // even when unlocked.
                if (this.isSpace && this.cursorCoord + dir == Vector2.one * 5 && pluntoUnlocked == false)
                {
                    this.shudderTimer = this.shudderTime;
                    this.shudderDir = dir;
                    SoundManager.Play("GUI/MenuDenied", false, 1f, false);
                    return false;
                }

                this.cursorCoord = tempCoord;

                // The camera flips halves when the cursor crosses row gridSize/2: negating the
                // target's y turns (0,-3,-10) into (0,3,-10). The test reads the camera's world y
                // while the target is a local position.
                if ((this.gridCamera.transform.position.y < 0 && this.cursorCoord.y >= this.gridSize / 2) || (this.gridCamera.transform.position.y > 0 && this.cursorCoord.y < this.gridSize / 2))
                {
                    this.cameraMoving = true;
                    this.cameraTarget = Vector3.Scale(this.cameraTarget, new Vector3(1, -1, 1));
                }
            }
        }

        this.cursorMoving = true;
        this.moveTimer = 0;

        this.UpdateDisplays();

        this.SetMusic(this.cursorCoord);

        return true;
    }

    /// <summary>
    /// Pushes the current cell's data to the display; world is -1 for the Satura cell and otherwise
    /// the quadrant number 0 to 3 from the same x&gt;5, y&gt;5 test used elsewhere. newMedals marks
    /// the rating and total as freshly earned.
    /// </summary>
    private void UpdateDisplays(bool newMedals = false)
    {
        Challenge tempChallenge = this.GetChallenge(this.cursorCoord);

        int world = 0;

        if (this.cursorCoord.x < 0)
        {
            world = -1;
        }
        else
        {
            if (this.cursorCoord.x > 5.0f)
            {
                world++;
            }

            if (this.cursorCoord.y > 5.0f)
            {
                world += 2;
            }
        }

        this.display.SetName(tempChallenge.name);
        this.display.SetWorld(world);
        this.display.SetDescription(tempChallenge.description);
        this.display.SetClearTimes(tempChallenge.clearTimes);
        this.display.SetRecord(tempChallenge.recordTime);
        this.display.SetRecordMedals(tempChallenge.completeRating, newMedals);
        this.display.SetDifficultyColor(tempChallenge.difficulty);
        this.display.SetMedals(this.medals, newMedals);
    }

    /// <summary>
    /// Builds challengeGrid from every active Challenge with x ≥ 0, returning false with nothing
    /// loaded on a duplicate coordinate or a count other than gridSize squared (144 or 36). Cells
    /// with negative x are left out and reached through the satura field. It then loads progress
    /// and lays out the visuals that depend on it.
    /// </summary>
    private bool InitGrid()
    {
        int foundChallenges = 0;

        this.challengeGrid = new Challenge[this.gridSize, this.gridSize];

        Challenge[] challenges = FindObjectsOfType<Challenge>();

        foreach (Challenge foundChallenge in challenges)
        {
            // Coordinates are floored and must lie in 0 to gridSize-1 to fit the array.
            if (foundChallenge.coord.x >= 0)
            {
                if (this.challengeGrid[Mathf.FloorToInt(foundChallenge.coord.x), Mathf.FloorToInt(foundChallenge.coord.y)] == null)
                {
                    this.challengeGrid[Mathf.FloorToInt(foundChallenge.coord.x), Mathf.FloorToInt(foundChallenge.coord.y)] = foundChallenge;
                }
                else
                {
                    return false;
                }
                foundChallenges++;
            }
        }

        if (foundChallenges != this.gridSize * this.gridSize)
        {
            return false;
        }

        //Load save file and setup based on completion
        bool loaded = this.LoadProgress();

        if (loaded)
        {
            // When loaded, the static flags restored by LoadProgress are applied at once:
            // quadrants shifted 0.5 apart and Satura at full scale, unlocked posters moved 2 along
            // -z.
            if (!this.isSpace)
            {
                if (saturaUnlocked)
                {
                    this.forest.transform.position -= Vector3.right * 0.5f;
                    this.tropical.transform.position += Vector3.right * 0.5f;
                    this.prison.transform.position -= Vector3.right * 0.5f;
                    this.spooky.transform.position += Vector3.right * 0.5f;
                    this.satura.transform.localScale = new Vector3(1, 1, 1);
                }

                for (int i = 0; i < 4; i++)
                {
                    if (ChallengeMenu.posterUnlocked[i])
                    {
                        this.poster[i].transform.position -= Vector3.forward * 2;
                    }
                }
            }
            else
            {
                if (pluntoUnlocked)
                {
                    GameObject.Destroy(this.pluntoPortal);
                    this.satura.transform.localScale = new Vector3(1, 1, 1);
                }

                // tinyPlunto is removed once (5,5) is complete, here and in the branch for no
                // saved data.
                if (this.GetChallenge(new Vector2(5, 5)).complete)
                {
                    GameObject.Destroy(this.tinyPlunto);
                }

                if (spacePosterUnlocked)
                {
                    this.poster[0].transform.position -= Vector3.forward * 2;
                }
            }
        }
        else
        {
            // With no saved space data, fragment slots are still recorded and fragments over
            // unfinished cells moved onto their cells, as LoadProgress does when data exists.
            if (this.isSpace)
            {
                this.fragmentStart = new Vector3[6];

                // i maps to (i % gridSize, i / gridSize), so with gridSize 6, i = 14 is (2, 2);
                // the save arrays use the same order.
                for (int i = 0; i < this.gridSize * this.gridSize; i++)
                {
                    Challenge tempChallenge = this.GetChallenge(new Vector2(i % this.gridSize, Mathf.FloorToInt(i / this.gridSize)));

                    if (tempChallenge.fragmentNum != -1)
                    {
                        this.fragmentStart[tempChallenge.fragmentNum] = this.display.fragments[tempChallenge.fragmentNum].transform.position;

                        if (!tempChallenge.complete)
                        {
                            this.display.fragments[tempChallenge.fragmentNum].transform.localScale = Vector3.one;
                            this.display.fragments[tempChallenge.fragmentNum].transform.position = tempChallenge.transform.position - Vector3.forward;
                        }
                    }
                }

                if (this.GetChallenge(new Vector2(5, 5)).complete)
                {
                    GameObject.Destroy(this.tinyPlunto);
                }
            }
        }

        return loaded;
    }

    /// <summary>
    /// In the adventure, checks that every cell in one quadrant is complete: even tarPost takes x
    /// from 0 to gridSize/2-1 and odd the other half, and tarPost below 2 takes the lower rows. For
    /// example tarPost 3 checks x and y from 6 to 11. In space only (5,5) counts.
    /// </summary>
    private bool CheckComplete(int tarPost)
    {
        if (!this.isSpace)
        {
            int completeEdge = Mathf.FloorToInt(this.gridSize / 2);

            for (int i = (tarPost % 2 == 0 ? 0 : completeEdge); i < (tarPost % 2 == 0 ? completeEdge : this.gridSize); i++)
            {
                for (int j = (tarPost < 2 ? 0 : completeEdge); j < (tarPost < 2 ? completeEdge : this.gridSize); j++)
                {
                    if (!this.GetChallenge(new Vector2(i, j)).complete)
                    {
                        return false;
                    }
                }
            }
        }
        else
        {
            return this.GetChallenge(new Vector2(5, 5)).complete;
        }

        return true;
    }

    /// <summary>
    /// Copies saved arrays onto the cells in i = x + y * gridSize order and restores the static
    /// flags and medal total; it returns false before changing anything if any array is empty. The
    /// adventure arrays carry one extra entry at index gridSize squared for the Satura cell.
    /// </summary>
    private bool LoadProgress()
    {
        if (!this.isSpace)
        {
            bool[] uVal = SaveManager.saveFile.challengeUnlocked;

            if (uVal.Length == 0)
            {
                return false;
            }

            bool[] cVal = SaveManager.saveFile.challengeComplete;

            if (cVal.Length == 0)
            {
                return false;
            }

            float[] rVal = SaveManager.saveFile.challengeRecord;

            if (rVal.Length == 0)
            {
                return false;
            }

            for (int i = 0; i < this.gridSize * this.gridSize; i++)
            {
                Challenge tempChallenge = this.GetChallenge(new Vector2(i % this.gridSize, Mathf.FloorToInt(i / this.gridSize)));

                tempChallenge.SetUnlocked(uVal[i]);
                tempChallenge.recordTime = rVal[i];
                tempChallenge.SetComplete(cVal[i]);
            }

            // Index 144 holds the Satura cell's unlocked, record and complete values, written
            // there by SaveProgress.
            Challenge satura = this.GetChallenge(new Vector2(-1, -1));

            satura.SetUnlocked(uVal[this.gridSize * this.gridSize]);
            satura.recordTime = rVal[this.gridSize * this.gridSize];
            satura.SetComplete(cVal[this.gridSize * this.gridSize]);

            ChallengeMenu.saturaUnlocked = SaveManager.saveFile.saturaUnlocked;

            ChallengeMenu.posterUnlocked[0] = SaveManager.saveFile.posterUnlocked0;
            ChallengeMenu.posterUnlocked[1] = SaveManager.saveFile.posterUnlocked1;
            ChallengeMenu.posterUnlocked[2] = SaveManager.saveFile.posterUnlocked2;
            ChallengeMenu.posterUnlocked[3] = SaveManager.saveFile.posterUnlocked3;

            this.medals = SaveManager.saveFile.challengeMedals;

            return true;
        }
        else
        {
            bool[] uVal = SaveManager.saveFile.challengeSpaceUnlocked;

            if (uVal.Length == 0)
            {
                return false;
            }

            bool[] cVal = SaveManager.saveFile.challengeSpaceComplete;

            if (cVal.Length == 0)
            {
                return false;
            }

            float[] rVal = SaveManager.saveFile.challengeSpaceRecord;

            if (rVal.Length == 0)
            {
                return false;
            }

            this.fragmentStart = new Vector3[6];

            for (int i = 0; i < this.gridSize * this.gridSize; i++)
            {
                Challenge tempChallenge = this.GetChallenge(new Vector2(i % this.gridSize, Mathf.FloorToInt(i / this.gridSize)));

                tempChallenge.SetUnlocked(uVal[i]);
                tempChallenge.recordTime = rVal[i];
                tempChallenge.SetComplete(cVal[i]);

                // Each slot is captured before its fragment moves, so fragmentStart keeps the
                // resting position; fragments of unfinished cells then sit on their cell, one unit
                // along -z.
                if (this.isSpace && tempChallenge.fragmentNum != -1)
                {
                    this.fragmentStart[tempChallenge.fragmentNum] = this.display.fragments[tempChallenge.fragmentNum].transform.position;

                    if (!tempChallenge.complete)
                    {
                        this.display.fragments[tempChallenge.fragmentNum].transform.localScale = Vector3.one;
                        this.display.fragments[tempChallenge.fragmentNum].transform.position = tempChallenge.transform.position - Vector3.forward;
                    }
                }
            }

            ChallengeMenu.pluntoUnlocked = SaveManager.saveFile.pluntoUnlocked;

            ChallengeMenu.spacePosterUnlocked = SaveManager.saveFile.spacePosterUnlocked;

            this.medals = SaveManager.saveFile.challengeSpaceMedals;

            return true;
        }
    }

    /// <summary>
    /// Writes every cell's unlocked, complete and record values into fresh arrays in i = x + y *
    /// gridSize order, 145 entries in the adventure with the Satura slot last and 36 in space,
    /// stores them with the medal total in the mode's fields, then saves.
    /// </summary>
    private void SaveProgress()
    {
        bool[] uVal = new bool[this.gridSize * this.gridSize + (this.isSpace == true ? 0 : 1)];
        bool[] cVal = new bool[this.gridSize * this.gridSize + (this.isSpace == true ? 0 : 1)];
        float[] rVal = new float[this.gridSize * this.gridSize + (this.isSpace == true ? 0 : 1)];

        for (int i = 0; i < this.gridSize * this.gridSize; i++)
        {
            Challenge tempChallenge = this.GetChallenge(new Vector2(i % this.gridSize, Mathf.FloorToInt(i / this.gridSize)));

            uVal[i] = tempChallenge.unlocked;
            cVal[i] = tempChallenge.complete;
            rVal[i] = tempChallenge.recordTime;
        }

        if (!this.isSpace)
        {
            Challenge satura = this.GetChallenge(new Vector2(-1, -1));

            // The Satura slot's unlocked value comes from the static saturaUnlocked rather than
            // the cell, and LoadProgress feeds it back through SetUnlocked.
            uVal[this.gridSize * this.gridSize] = ChallengeMenu.saturaUnlocked;
            cVal[this.gridSize * this.gridSize] = satura.complete;
            rVal[this.gridSize * this.gridSize] = satura.recordTime;
        }

        if (!this.isSpace)
        {
            SaveManager.saveFile.challengeUnlocked = uVal;
            SaveManager.saveFile.challengeComplete = cVal;
            SaveManager.saveFile.challengeRecord = rVal;
            SaveManager.saveFile.challengeMedals = this.medals;
        }
        else
        {
            SaveManager.saveFile.challengeSpaceUnlocked = uVal;
            SaveManager.saveFile.challengeSpaceComplete = cVal;
            SaveManager.saveFile.challengeSpaceRecord = rVal;
            SaveManager.saveFile.challengeSpaceMedals = this.medals;
        }

        SaveManager.saveWhenAble = true;

        SaveManager.SaveData(false);
    }

    /// <summary>
    /// Finds the cursor animator among the children, places the cursor under cell (0,0), keeps the
    /// AnimationSetter whose female flag matches the main player's costume and deactivates the
    /// rest; if several match, the last one found is used.
    /// </summary>
    private void InitCursor()
    {
        this.cursorAnimator = this.gameObject.GetComponentInChildren<Animator>();
        this.cursorAnimator.SetBool("isSpace", this.isSpace);
        this.cursor = this.cursorAnimator.transform;
        
        // 1.5 in space and 0.5 otherwise; subtracted from a cell's position so the cursor sits
        // below it.
        this.cursorOffset = Vector2.up * (this.isSpace ? 1.5f : 0.5f);
        this.cursor.position = this.GetChallenge(Vector2.zero).transform.position - (Vector3)this.cursorOffset - Vector3.forward;

        bool isFemale = GameManager.instance.GetComponent<CostumesManager>().GetCostume(ChallengeMenu.mainPlayer).femaleSkeleton;

        AnimationSetter cursorAnimationSetter = null;

        foreach (AnimationSetter cursorProspect in this.gameObject.GetComponentsInChildren<AnimationSetter>())
        {
            if (cursorProspect.female == isFemale)
            {
                cursorAnimationSetter = cursorProspect;
            }
            else
            {
                cursorProspect.gameObject.SetActive(false);
            }
        }

        if (cursorAnimationSetter != null)
        {
            cursorAnimationSetter.InitializeFromOutside(ChallengeMenu.mainPlayer, cursorAnimationSetter.gameObject.GetComponent<SkeletonAnimation>());
            cursorAnimationSetter.ChangeCurrentAnimation(1);
        }
    }

    /// <summary>
    /// Scores a returning run: moves cursor and camera straight to the played cell, floors the time
    /// to whole seconds, updates the record, picks the medal tier from clearTimes and hands it to
    /// CompleteChallenge, then destroys the manager object.
    /// </summary>
    private void CheckManager(ChallengeManager tempManager)
    {
        Challenge tempChallenge = this.GetChallenge(tempManager.challengeCoord);

        this.cursor.position = tempChallenge.transform.position - (Vector3)this.cursorOffset - Vector3.forward;
        this.cursorCoord = tempManager.challengeCoord;

        if (this.cursorCoord.x < 0)
        {
            // Row 5 is remembered, so leaving the Satura cell goes to row 5.
            this.lastY = 5;
        }

        this.SetMusic(this.cursorCoord);

        if (!this.isSpace)
        {
            if (this.cursorCoord.x < 0)
            {
                this.gridCamera.transform.localPosition = -Vector3.forward * 10;
            }
            else
            {
                // The camera snaps to the half holding the cursor instead of moving, and the
                // target is copied so UpdateCursor has nothing to do; in space the camera position
                // is left alone.
                this.gridCamera.transform.localPosition = Vector3.up * Mathf.Sign(this.cursor.localPosition.y) * 3 - Vector3.forward * 10;
            }

            this.cameraTarget = this.gridCamera.transform.localPosition;
        }

        // A floored time of 0 or less counts as no result and only unlocks the menu.
        tempManager.timer = Mathf.Floor(tempManager.timer);

        if (tempManager.timer > 0)
        {
            if (FindObjectOfType<PlayerSpawner>().PlayersNum() > 1)
            {
                StatTracker.ModStat("numCoopAdventure", 1);
            }

            // A negative record means none yet. For example a time of 47.8 floors to 47; against a
            // record of 50 it becomes the new record and a save is queued.
            if (tempChallenge.recordTime < 0)
            {
                tempChallenge.recordTime = tempManager.timer;
                this.saveWhenReady = true;
            }
            else
            {
                if (tempManager.timer < tempChallenge.recordTime)
                {
                    this.saveWhenReady = true;
                }
                tempChallenge.recordTime = Mathf.Min(tempManager.timer, tempChallenge.recordTime);
            }

            // Tiers are tested from clearTimes[2] down; with limits 90, 60 and 45 at indices 0, 1
            // and 2, a time of 47 passes 60 and gives setValue 1, two medals. A time over
            // clearTimes[0] awards nothing.
            if (tempManager.timer <= tempChallenge.clearTimes[2])
            {
                this.StartCoroutine(this.CompleteChallenge(tempManager.challengeCoord, 2));
            }
            else if (tempManager.timer <= tempChallenge.clearTimes[1])
            {
                this.StartCoroutine(this.CompleteChallenge(tempManager.challengeCoord, 1));
            }
            else if (tempManager.timer <= tempChallenge.clearTimes[0])
            {
                this.StartCoroutine(this.CompleteChallenge(tempManager.challengeCoord, 0));
            }
            else
            {
                this.managerDone = true;
            }
        }
        else
        {
            this.managerDone = true;
        }

        // Refreshes the display at once with the record; CompleteChallenge refreshes again for
        // each medal.
        this.UpdateDisplays(true);

        GameObject.Destroy(tempManager.gameObject);
    }

    /// <summary>
    /// Any negative x returns the satura object's Challenge; otherwise the coordinate is truncated
    /// to ints and used directly, so callers test bounds first.
    /// </summary>
    private Challenge GetChallenge(Vector2 tarCoord)
    {
        if (tarCoord.x < 0)
        {
            return this.satura.GetComponent<Challenge>();
        }
        return this.challengeGrid[(int)tarCoord.x, (int)tarCoord.y];
    }

    /// <summary>
    /// Rebuilds the medal stats from the loaded grid and overwrites the stored values with SetStat,
    /// using counts taken from completeRating; each cell with rating r ≥ 0 adds r+1 medals.
    /// </summary>
    private void VerifyStats()
    {
        int newMedalCount = 0;

        int f1 = 0;
        int i1 = 0;
        int p1 = 0;
        int n1 = 0;

        int f3 = 0;
        int i3 = 0;
        int p3 = 0;
        int n3 = 0;

        int s1 = 0;
        int s3 = 0;

        for (int i = 0; i < this.gridSize * this.gridSize; i++)
        {
            Challenge tempChallenge = this.GetChallenge(new Vector2(i % this.gridSize, Mathf.FloorToInt(i / this.gridSize)));
            Vector2 coord = tempChallenge.coord;

            if (coord.x >= 0 && tempChallenge.completeRating >= 0)
            {
                newMedalCount += tempChallenge.completeRating + 1;

                if (!this.isSpace)
                {
                    // A cell counts toward its quadrant's one-medal stat when it has any medal and
                    // toward the three-medal stat when its rating is 2.
                    if (coord.x < this.gridSize / 2 && coord.y < this.gridSize / 2)
                    {
                        f1++;
                    }
                    else if (coord.x >= this.gridSize / 2 && coord.y < this.gridSize / 2)
                    {
                        i1++;
                    }
                    else if (coord.x < this.gridSize / 2 && coord.y >= this.gridSize / 2)
                    {
                        p1++;
                    }
                    else if (coord.x >= this.gridSize / 2 && coord.y >= this.gridSize / 2)
                    {
                        n1++;
                    }

                    if (tempChallenge.completeRating == 2)
                    {
                        if (coord.x < this.gridSize / 2 && coord.y < this.gridSize / 2)
                        {
                            f3++;
                        }
                        else if (coord.x >= this.gridSize / 2 && coord.y < this.gridSize / 2)
                        {
                            i3++;
                        }
                        else if (coord.x < this.gridSize / 2 && coord.y >= this.gridSize / 2)
                        {
                            p3++;
                        }
                        else if (coord.x >= this.gridSize / 2 && coord.y >= this.gridSize / 2)
                        {
                            n3++;
                        }
                    }
                }
                else
                {
                    s1++;

                    if (tempChallenge.completeRating == 2)
                    {
                        s3++;
                    }
                }
            }
        }

        if (!this.isSpace)
        {
            Challenge tempChallenge = this.GetChallenge(new Vector2(-1, -1));

            // The Satura cell adds its medals to the total and sets saturaBeaten, but has no
            // quadrant stats.
            if (tempChallenge.completeRating >= 0)
            {
                StatTracker.SetStat("saturaBeaten", 1);
                newMedalCount += tempChallenge.completeRating + 1;
            }
        }

        if (!this.isSpace)
        {
            StatTracker.SetStat("numMedals", newMedalCount);

            StatTracker.SetStat("numForest1Medal", f1);
            StatTracker.SetStat("numIsland1Medal", i1);
            StatTracker.SetStat("numPrison1Medal", p1);
            StatTracker.SetStat("numNightmare1Medal", n1);

            StatTracker.SetStat("numForest3Medals", f3);
            StatTracker.SetStat("numIsland3Medals", i3);
            StatTracker.SetStat("numPrison3Medals", p3);
            StatTracker.SetStat("numNightmare3Medals", n3);

            // Only this branch clears firstVisit, so in space the recount repeats on each Start
            // while the flag stays true.
            firstVisit = false;
        }
        else
        {
            StatTracker.SetStat("numSpaceMedals", newMedalCount);

            StatTracker.SetStat("numSpace1Medal", s1);
            StatTracker.SetStat("numSpace3Medals", s3);
        }
    }

    /// <summary>
    /// Picks the calm track for the cursor's area: the Satura cell, one of four quadrants split at
    /// gridSize/2, or a single space track. Music restarts only when the track differs, passing
    /// moveCooldown as the third argument when the current track's name contains Chill and 0
    /// otherwise.
    /// </summary>
    private void SetMusic(Vector2 coord)
    {
        string tempMusic;

        if (!this.isSpace)
        {
            if (coord.x < 0)
            {
                tempMusic = "SaturaChill";
            }
            else if (coord.x < this.gridSize / 2)
            {
                if (coord.y < this.gridSize / 2)
                {
                    tempMusic = "ForestChill";
                }
                else
                {
                    tempMusic = "PrisonChill";
                }
            }
            else
            {
                if (coord.y < this.gridSize / 2)
                {
                    tempMusic = "IslandChill";
                }
                else
                {
                    tempMusic = "NightmareChill";
                }
            }
        }
        else
        {
            tempMusic = "SpaceChill";
        }

        if (MusicManager.GetWhatIsPlaying() != tempMusic)
        {
            if (MusicManager.GetWhatIsPlaying().Contains("Chill"))
            {
                MusicManager.Play(tempMusic, true, this.moveCooldown, true);
            }
            else
            {
                MusicManager.Play(tempMusic, true, 0, true);
            }
        }
    }
}
