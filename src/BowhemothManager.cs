using UnityEngine;

/// <summary>
/// Runs a bowhemoth level: where a retry restarts, and whether loading must wait (holdLoading).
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
