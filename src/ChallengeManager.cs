using UnityEngine;

/// <summary>
/// Made by ChallengeMenu when a challenge is launched; it times the run through the loads and is
/// read by the map when it loads again.
/// </summary>
public class ChallengeManager : MonoBehaviour
{
    public static ChallengeManager instance = null;

    // LevelTransition sets 0 when a run is lost and 3 when it is won or quit.
    private const int Launching = 0;
    private const int Loaded = 1;
    private const int Running = 2;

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
    /// Fails if the cell has no level or another challenge is under way.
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
    /// LevelTransition calls this before each load while a challenge runs.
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
    /// The clock starts once the transition has gone.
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
