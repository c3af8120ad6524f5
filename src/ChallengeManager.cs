using UnityEngine;

/// <summary>
/// Made from ChallengeMenu's challengeManager prefab (named "_ChallengeManager") when a challenge is
/// launched. It rides through the loads of the run, times it, and is read by ChallengeMenu when the
/// map loads again, which then destroys it. LevelTransition ends each run through GetState/SetState
/// and the timer: a win keeps the time, a loss sets 0 and retries the level, a quit sets -1.
/// </summary>
public class ChallengeManager : MonoBehaviour
{
    /// <summary>
    /// The manager of the challenge under way; null on the map and outside challenges.
    /// </summary>
    public static ChallengeManager instance = null;

    /// <summary>
    /// Heading into the level: set when launched, and by LevelTransition when a run is lost.
    /// </summary>
    private const int Launching = 0;
    /// <summary>
    /// The level is loaded but the transition still covers it.
    /// </summary>
    private const int Loaded = 1;
    /// <summary>
    /// The run is being timed.
    /// </summary>
    private const int Running = 2;
    /// <summary>
    /// Won or quit: set by LevelTransition, the timer stays as it is for the map.
    /// </summary>
    private const int Finished = 3;

    public Vector2 challengeCoord;
    public string targetScene = string.Empty;
    public int targetChallenge;
    public bool isSpace;

    /// <summary>
    /// Seconds the run took; 0 for a lost run and -1 for a quit one.
    /// </summary>
    public float timer;

    private int state = Launching;

    /// <summary>
    /// Takes the challenge to run. It can't start, and nothing is kept, if the cell has no level or
    /// another challenge is under way.
    /// </summary>
    public bool Initialize(Vector2 challengeCoord, string targetScene, int targetChallenge, bool isSpace)
    {
        if (string.IsNullOrEmpty(targetScene) || (ChallengeManager.instance != null && ChallengeManager.instance != this))
        {
            return false;
        }

        this.challengeCoord = challengeCoord;
        this.targetScene = targetScene;
        this.targetChallenge = targetChallenge;
        this.isSpace = isSpace;
        this.timer = 0;
        this.state = Launching;

        ChallengeManager.instance = this;

        return true;
    }

    public int GetState()
    {
        return this.state;
    }

    public void SetState(int newState)
    {
        this.state = newState;
    }

    /// <summary>
    /// LevelTransition calls this just before each load while a challenge runs: the manager is kept
    /// through the load, so the level and then the map still find it.
    /// </summary>
    public void SaveManager()
    {
        DontDestroyOnLoad(this.gameObject);
    }

    private void OnLevelWasLoaded(int level)
    {
        if (this.state == Launching && Application.loadedLevelName.ToLower() == this.targetScene.ToLower())
        {
            this.state = Loaded;
        }
    }

    /// <summary>
    /// The clock starts from 0 once the transition has gone and the players can move, and stops
    /// when LevelTransition ends the run.
    /// </summary>
    private void Update()
    {
        if (this.state == Loaded && LevelTransition.instance == null)
        {
            this.timer = 0;
            this.state = Running;
        }
        else if (this.state == Running)
        {
            this.timer += Time.deltaTime;
        }
    }

    private void OnDestroy()
    {
        if (ChallengeManager.instance == this)
        {
            ChallengeManager.instance = null;
        }
    }
}
