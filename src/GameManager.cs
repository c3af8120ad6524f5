using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds a game together across scenes: mode, settings, playlist, scores, transitions and palette.
/// </summary>
public class GameManager : Photon.MonoBehaviour
{
    public static GameManager instance = null;

    /// <summary>
    /// One palette: colour numbers 0 to 3 of platforms, panels and lasers index it.
    /// </summary>
    [System.Serializable]
    public class Palette
    {
        public Color[] colours;

        public Palette(params Color[] colours)
        {
            this.colours = colours;
        }
    }

    /// <summary>
    /// One player's counters over a game, added to by MovementController.
    /// </summary>
    public class PlayerStats
    {
        public int runDist, numStunned, numStunnedTaunt, numPunch, numJump, numTaunt, numDeath, timeAlive;
    }

    /// <summary>
    /// The transition prefab: a root with the LevelTransition on a child.
    /// </summary>
    public GameObject transition;

    /// <summary>
    /// 0 adventure, 1 run, 2 king of the hill, 3 arena, 4 colourmaster, 5 bowhemoth.
    /// </summary>
    public int gameMode = 0;
    public bool spaceAdventure = false;

    #region Scene numbers
    /// <summary>
    /// Where BackToMenu goes, and where a finished playlist leads.
    /// </summary>
    public int menuNumber = 1;
    public int victoryScreenNumber;
    public int gameSettingsNumber;
    public int challengeMenuNumber;
    public int spaceChallengeMenuNumber;
    public int onlineMenuNumber;
    public int optionsNumber;
    public int galleryNumber;
    public int explainColourmasterNumber;
    public int bowhemothNumber;
    public int randomRunEasyLow;
    #endregion

    #region Playlist
    /// <summary>
    /// The levels a random slot of a playlist draws from: -1 run, -2 king of the hill, -3 arena.
    /// </summary>
    public int[] runLevels = new int[0];
    public int[] easyRunLevels = new int[0];
    public int[] kingLevels = new int[0];
    public int[] arenaLevels = new int[0];
    /// <summary>
    /// Unset, a random slot never picks a level already in the game until all have been used.
    /// </summary>
    public bool allowRepeatedLevels = true;
    /// <summary>
    /// Set, a random slot never picks the level just before it.
    /// </summary>
    public bool limitRepeatedLevels = false;
    /// <summary>
    /// Set, the victory screen follows the last round of a list that does not repeat.
    /// </summary>
    public bool autoAddEnd = true;
    public int maxPlayers = 9;
    public int minPlayers = 1;
    #endregion

    #region Settings and flags
    /// <summary>
    /// A clip name in Resources "Music/": it plays when a level loads.
    /// </summary>
    public string currentMusic = "MainLoop";
    public LevelDifficulty levelDifficulty = LevelDifficulty.fullRandom;
    public PowerupPackageTypes powerupPackage = PowerupPackageTypes.allPowerups;
    /// <summary>
    /// Set, each level gets a palette from standard to nightmare at random.
    /// </summary>
    public bool shufflePalettes = true;
    public Language forceStartLanguage = Language.none;
    public bool noJapanese = false;
    public bool abowminationCheat = false;
    public bool godCheat = false;
    public bool animationsCheat = false;
    #endregion

    public bool[] playersAlive = new bool[9];
    public PlayerStats[] playerStats = new PlayerStats[9];

    /// <summary>
    /// One row of colours per ColourPalette value, in its order.
    /// </summary>
    public Palette[] colourPalettes = {
        // shuffle: a colour of each shuffled palette, as the settings swatches mix them
        new Palette(new Color(0.94f, 0.27f, 0.29f), new Color(0.35f, 0.78f, 0.93f), new Color(0.99f, 0.55f, 0.24f), new Color(0.62f, 0.18f, 0.47f)),
        // standard
        new Palette(new Color(0.94f, 0.27f, 0.29f), new Color(0.99f, 0.82f, 0.22f), new Color(0.24f, 0.55f, 0.94f), new Color(0.36f, 0.80f, 0.36f)),
        // original
        new Palette(new Color(0.93f, 0.31f, 0.62f), new Color(0.99f, 0.60f, 0.16f), new Color(0.55f, 0.36f, 0.86f), new Color(0.47f, 0.87f, 0.71f)),
        // waterfall
        new Palette(new Color(0.20f, 0.42f, 0.71f), new Color(0.53f, 0.85f, 0.91f), new Color(0.99f, 0.55f, 0.24f), new Color(0.91f, 0.96f, 0.98f)),
        // nightmare
        new Palette(new Color(0.55f, 0.08f, 0.12f), new Color(0.29f, 0.45f, 0.20f), new Color(0.62f, 0.18f, 0.47f), new Color(0.16f, 0.18f, 0.36f)),
        // space
        new Palette(new Color(0.47f, 0.24f, 0.80f), new Color(0.95f, 0.45f, 0.78f), new Color(0.16f, 0.78f, 0.86f), new Color(0.98f, 0.93f, 0.55f))
    };
    /// <summary>
    /// The palette in play: getColor with ColourPalette.shuffle reads it.
    /// </summary>
    public Color[] colorSet;

    private int[] scores = new int[9];
    private bool tie = false;

    private int[] levels = new int[0];
    private bool repeatList = false;
    private List<int> playList = new List<int>();
    private int playIndex = 0;
    private int rounds = 0;
    private List<int> usedLevels = new List<int>();
    private int lastLevel = -1;
    private bool gameRunning = false;
    private bool gameOver = false;

    private bool goingBack = false;
    private bool cameBack = false;
    private bool nextLevelRequested = false;

    // Online both draw from the seed the master shares, so every player gets the same colours.
    private System.Random colourRandom = new System.Random(0);
    private System.Random backRandom = new System.Random(0);
    private int lastBackColor = -1;

    void Awake()
    {
        if (instance != null && instance != this)
        {
            Destroy(gameObject);
            return;
        }
        instance = this;
        DontDestroyOnLoad(gameObject);
        colorSet = colourPalettes[(int)ColourPalette.standard].colours;
        ResetStats();
        // Offline until NetworkManager connects; then the save, video settings, bindings and options.
        PhotonNetwork.offlineMode = true;
        SaveManager.FileLoad();
        QualityControl.Init();
        CustomInput.Init();
        if (SaveManager.saveFile.optionsSaved)
        {
            LocalizationDictionary.ChangeLanguage((Language)SaveManager.saveFile.language);
            MenuObjectSettings.fun = (FunTypes)SaveManager.saveFile.fun;
            MenuObjectSettings.musicVolume = SaveManager.saveFile.musicVolume;
            MenuObjectSettings.sfxVolume = SoundManager.sfxVol = SaveManager.saveFile.sfxVolume;
            MenuObjectSettings.voicesVolume = SoundManager.playerVol = SaveManager.saveFile.voicesVolume;
            MusicManager.SetVolume(MenuObjectSettings.musicVolume);
        }
    }

    void Start()
    {
        AchievementTracker.Init();
        if (forceStartLanguage != Language.none)
        {
            LocalizationDictionary.ChangeLanguage(forceStartLanguage);
        }
    }

    void OnLevelWasLoaded(int level)
    {
        nextLevelRequested = false;
        // The game ends with the first load after its last level was handed out.
        if (gameOver)
        {
            gameRunning = false;
        }
        if (Application.loadedLevelName == "Loading")
        {
            return;
        }
        // "Came back" holds for the whole scene reached by going back.
        cameBack = goingBack;
        goingBack = false;
        if (shufflePalettes && NetworkManager.instance == null)
        {
            colorSet = colourPalettes[Random.Range((int)ColourPalette.standard, (int)ColourPalette.nightmare + 1)].colours;
        }
        if (currentMusic != string.Empty && !Application.loadedLevelName.Contains("Menu") && FindObjectOfType<LevelManager>() && !MusicManager.GetIsPlaying(currentMusic))
        {
            MusicManager.Play(currentMusic);
        }
    }

    #region Level flow
    /// <summary>
    /// Starts a game: each entry is a scene number, or -1/-2/-3 for a random run/king/arena level.
    /// </summary>
    public void GeneratePlayList(int[] levels, bool repeatList, bool repeatCharacters)
    {
        this.levels = levels;
        this.repeatList = repeatList;
        scores = new int[9];
        tie = false;
        gameRunning = true;
        gameOver = false;
        usedLevels.Clear();
        lastLevel = -1;
        ResetStats();
        BuildPlayList();
    }

    private void BuildPlayList()
    {
        playList.Clear();
        playIndex = 0;
        rounds = levels.Length;
        foreach (int entry in levels)
        {
            playList.Add(entry >= 0 ? entry : RandomLevel(entry));
            usedLevels.Add(playList[playList.Count - 1]);
            lastLevel = playList[playList.Count - 1];
        }
        if (autoAddEnd && !repeatList)
        {
            playList.Add(victoryScreenNumber);
        }
    }

    private int RandomLevel(int slot)
    {
        int[] pool = slot == -2 ? kingLevels : slot == -3 ? arenaLevels : levelDifficulty == LevelDifficulty.easy ? easyRunLevels : runLevels;
        List<int> choices = new List<int>(pool);
        if (!allowRepeatedLevels)
        {
            choices.RemoveAll(usedLevels.Contains);
            if (choices.Count == 0)
            {
                // Every level has been used: they all come round again.
                usedLevels.Clear();
                choices.AddRange(pool);
            }
        }
        if (limitRepeatedLevels && choices.Count > 1)
        {
            choices.Remove(lastLevel);
        }
        return choices[Random.Range(0, choices.Count)];
    }

    /// <summary>
    /// The next level of the playlist: a tie-break round first if the lead is shared at the end.
    /// </summary>
    public int GetNextLevel()
    {
        if (gameRunning && !gameOver && !repeatList && playIndex >= rounds && TopScoreTied())
        {
            tie = true;
            lastLevel = RandomLevel(gameMode == 2 ? -2 : gameMode == 3 ? -3 : -1);
            return lastLevel;
        }
        tie = false;
        if (playIndex >= playList.Count && repeatList && levels.Length > 0)
        {
            BuildPlayList();
        }
        if (playIndex >= playList.Count)
        {
            gameOver = true;
            return menuNumber;
        }
        gameOver = playIndex >= rounds;
        return playList[playIndex++];
    }

    /// <summary>
    /// Timer calls this every frame once time is up: only the first call starts a transition.
    /// </summary>
    public void LoadNextLevel()
    {
        if (!nextLevelRequested && LevelTransition.instance == null)
        {
            nextLevelRequested = true;
            CreateTransition(-1);
        }
    }

    /// <summary>
    /// Puts up a transition screen; online, a client's own call also asks the master to run it.
    /// </summary>
    [RPC]
    public void CreateTransition(int playerNumber, int nextLevel = -1, string forceLevel = "", bool remoteCall = false, double syncTime = 0)
    {
        LevelTransition levelTransition = ((GameObject)Instantiate(transition)).GetComponentInChildren<LevelTransition>();
        levelTransition.playerNumber = playerNumber;
        levelTransition.nextLevel = nextLevel;
        levelTransition.forceLevel = forceLevel;
        levelTransition.remoteCall = remoteCall;
        levelTransition.syncTime = syncTime;
        if (!remoteCall && NetworkManager.instance != null && !PhotonNetwork.isMasterClient)
        {
            photonView.RPC("CreateTransition", PhotonTargets.MasterClient, playerNumber, nextLevel, forceLevel, true, syncTime);
        }
    }

    public void BackToLogo()
    {
        gameMode = 0;
        spaceAdventure = false;
        LeaveGame(0);
    }

    public void BackToMenu()
    {
        GoingBackInMenus();
        LeaveGame(menuNumber);
    }

    private void LeaveGame(int scene)
    {
        levels = new int[0];
        repeatList = false;
        playList.Clear();
        playIndex = 0;
        rounds = 0;
        gameRunning = false;
        gameOver = false;
        tie = false;
        CreateTransition(-7, scene, "", true);
    }

    public void GoingBackInMenus()
    {
        goingBack = true;
    }

    public bool DidWeComeBackInMenus()
    {
        return cameBack;
    }

    public bool IsAGameRunning()
    {
        return gameRunning;
    }
    #endregion

    #region Modes and players
    public bool IsItCMaster()
    {
        return gameMode == 4;
    }

    public bool IsItKoth()
    {
        return gameMode == 2;
    }

    public int getMaxPlayers()
    {
        return maxPlayers;
    }

    public void setMaxPlayers(int players)
    {
        maxPlayers = players;
    }

    public void setMinPlayers(int players)
    {
        minPlayers = players;
    }

    /// <summary>
    /// How many players are still alive in this level.
    /// </summary>
    public int checkRemainingPlayers()
    {
        int alive = 0;
        foreach (bool isAlive in playersAlive)
        {
            alive += isAlive ? 1 : 0;
        }
        return alive;
    }

    private void ResetStats()
    {
        for (int i = 0; i < playerStats.Length; i++)
        {
            playerStats[i] = new PlayerStats();
        }
    }

    public void PrintStats()
    {
        string text = "Game stats";
        for (int i = 0; i < playerStats.Length; i++)
        {
            PlayerStats stats = playerStats[i];
            text += "\nplayer " + (i + 1) + ": score " + scores[i] + ", runDist " + stats.runDist + ", numStunned " + stats.numStunned
                + ", numStunnedTaunt " + stats.numStunnedTaunt + ", numPunch " + stats.numPunch + ", numJump " + stats.numJump
                + ", numTaunt " + stats.numTaunt + ", numDeath " + stats.numDeath + ", timeAlive " + stats.timeAlive;
        }
        Debug.Log(text);
    }

    public void SetErrorMessage(string message)
    {
        Debug.LogWarning(message);
    }

    /// <summary>
    /// The colourmaster's view on the pad's own screen: nothing here draws one.
    /// </summary>
    public static void SetPadCam(bool on)
    {
    }
    #endregion

    #region Scores
    /// <summary>
    /// Adds points to a player's score, or with absolute sets it to them.
    /// </summary>
    public void updateScore(int player, int points, bool absolute)
    {
        scores[player] = absolute ? points : scores[player] + points;
    }

    public int getScore(int player)
    {
        return scores[player];
    }

    /// <summary>
    /// True while a tie-break round is played.
    /// </summary>
    public bool isItTie()
    {
        return tie;
    }

    /// <summary>
    /// Whether this player is one of those sharing the lead in a tie-break.
    /// </summary>
    public bool getTiedPlayer(int player)
    {
        return tie && scores[player] == TopScore();
    }

    private int TopScore()
    {
        return Mathf.Max(scores);
    }

    private bool TopScoreTied()
    {
        int top = TopScore();
        int leaders = 0;
        foreach (int score in scores)
        {
            leaders += score == top ? 1 : 0;
        }
        return top > 0 && leaders > 1;
    }
    #endregion

    #region Colours
    /// <summary>
    /// A fixed palette; shuffling stops unless it is shuffle itself.
    /// </summary>
    public void SetPalette(ColourPalette palette)
    {
        shufflePalettes = palette == ColourPalette.shuffle;
        colorSet = colourPalettes[(int)palette].colours;
    }

    public bool IsPaletteReady()
    {
        return colorSet != null;
    }

    /// <summary>
    /// Colour n of a palette; ColourPalette.shuffle stands for the palette in play.
    /// </summary>
    public Color getColor(int n, ColourPalette palette)
    {
        return palette == ColourPalette.shuffle ? colorSet[n] : colourPalettes[(int)palette].colours[n];
    }

    /// <summary>
    /// A colour number 0 to 3: online the next draw from the shared seed.
    /// </summary>
    public int getRandColor(int id)
    {
        return NetworkManager.instance == null ? Random.Range(0, 4) : colourRandom.Next(4);
    }

    /// <summary>
    /// A colour number 0 to 3 for a background panel, never the previous panel's.
    /// </summary>
    public int getRandBackColor()
    {
        int color = lastBackColor;
        while (color == lastBackColor)
        {
            color = NetworkManager.instance == null ? Random.Range(0, 4) : backRandom.Next(4);
        }
        lastBackColor = color;
        return color;
    }

    /// <summary>
    /// The master shares a seed at each transition, so every player gets the same colours.
    /// </summary>
    public void SetRandomSeed()
    {
        int seed = Random.Range(0, int.MaxValue);
        photonView.RPC("SyncRandomSeed", PhotonTargets.Others, seed);
        SyncRandomSeed(seed);
    }

    [RPC]
    public void SyncRandomSeed(int seed)
    {
        colourRandom = new System.Random(seed);
        backRandom = new System.Random(seed + 1);
        lastBackColor = -1;
        if (shufflePalettes)
        {
            colorSet = colourPalettes[colourRandom.Next((int)ColourPalette.standard, (int)ColourPalette.nightmare + 1)].colours;
        }
    }
    #endregion
}
