using UnityEngine;

/// <summary>
/// Runs a bowhemoth level. While it exists it is the static bowhemothManager; deaths counts the
/// players lost to it over all retries. When everyone is down the level restarts from Respawn():
/// this scene, or respawnLevel once the level's checkpoint has been reached. holdLoading keeps
/// scene loading back while it is set (a set piece of the fight that must not be cut); the level
/// transition waits for GetAsyncSafe and calls Abort meanwhile, which releases the hold.
/// </summary>
public class BowhemothManager : MonoBehaviour
{
    public static BowhemothManager bowhemothManager = null;
    public static int deaths = 0;

    public string respawnLevel = string.Empty;
    public bool holdLoading = false;

    void Awake()
    {
        bowhemothManager = this;
    }

    public string Respawn()
    {
        LevelManager levelManager = FindObjectOfType<LevelManager>();
        if (respawnLevel != string.Empty && levelManager && levelManager.checkpointReached)
        {
            return respawnLevel;
        }
        return Application.loadedLevelName;
    }

    public bool GetAsyncSafe()
    {
        return !holdLoading;
    }

    public void Abort()
    {
        holdLoading = false;
    }
}
