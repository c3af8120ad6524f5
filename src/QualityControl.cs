/*
 * Holds the video settings being edited (quality level, resolution index, full screen and vSync)
 * in static fields that menu code changes through the toggle and Mod methods. ApplySettings pushes
 * them to Unity, records them as the last applied values and writes them into SaveManager.saveFile
 * before saving the file. RestoreSettings puts back the last applied values, throwing away edits
 * that were never applied. Init loads the starting values from the save file, or uses defaults,
 * and ApplySettings and GetResolution call it first if it has not run.
 */
using UnityEngine;

public static class QualityControl
{
    /// <summary>
    /// Index into Screen.resolutions; it stays -1 until Init runs, so it must not be used as an
    /// index before then.
    /// </summary>
    static int currRes = -1;
    static int currQuality = 1;
    static bool isFullScreen = false;
    static bool prevFullScreen = false;
    static bool vSync = true;
    static bool prevVSync = true;
    /// <summary>
    /// The prev fields hold the values from the last ApplySettings and are the target of
    /// RestoreSettings.
    /// </summary>
    static int prevRes = -1;
    static int prevQuality = 1;
    static bool init = false;

    public static void Init()
    {
        if (SaveManager.saveFile.qualityOptionsSaved)
        {
            vSync = SaveManager.saveFile.vSync;
            isFullScreen = SaveManager.saveFile.fullScreen;
            // The saved index is clamped to the current resolution list, so a stale index still
            // lands in range: a saved 12 with 8 listed resolutions becomes 7.
            currRes = Mathf.FloorToInt(Mathf.Clamp(SaveManager.saveFile.resolution, 0, Screen.resolutions.Length - 1));
            currQuality = Mathf.FloorToInt(Mathf.Clamp(SaveManager.saveFile.quality, 0, 2));
        }
        else
        {
            // With no saved options the last entry of Screen.resolutions is chosen.
            currRes = Screen.resolutions.Length - 1;
            vSync = true;
            isFullScreen = false;
            currQuality = 1;
        }

        // The flag is set before ApplySettings because ApplySettings calls Init while the flag is
        // false, which would otherwise recurse without end.
        init = true;
        ApplySettings();
    }

    public static void ApplySettings()
    {
        if (!init)
        {
            Init();
        }

        QualitySettings.SetQualityLevel(currQuality);

        var resolution = Screen.resolutions[currRes];
        Screen.SetResolution(resolution.width, resolution.height, isFullScreen);

        // A vSyncCount of 1 waits for one vertical blank per frame, and 0 turns vSync off.
        QualitySettings.vSyncCount = vSync ? 1 : 0;

        prevVSync = vSync;
        prevFullScreen = isFullScreen;
        prevRes = currRes;
        prevQuality = currQuality;

        // Setting this flag makes the next Init read these values back instead of the defaults.
        SaveManager.saveFile.qualityOptionsSaved = true;
        SaveManager.saveFile.vSync = vSync;
        SaveManager.saveFile.fullScreen = isFullScreen;
        SaveManager.saveFile.resolution = currRes;
        SaveManager.saveFile.quality = currQuality;

        SaveManager.FileSave();
    }

    public static void RestoreSettings()
    {
        // Nothing is copied or logged unless at least one setting differs from the applied one.
        if (vSync != prevVSync || isFullScreen != prevFullScreen || currRes != prevRes || currQuality != prevQuality)
        {
            Debug.Log("Restoring settings");
            vSync = prevVSync;
            isFullScreen = prevFullScreen;
            currRes = prevRes;
            currQuality = prevQuality;
        }
    }

    public static bool GetVSync()
    {
        return vSync;
    }

    public static string GetVSyncString()
    {
        return vSync ? "enabled" : "disabled";
    }

    public static void ToggleVSync()
    {
        vSync = !vSync;
    }

    public static bool GetFullscreen()
    {
        return isFullScreen;
    }

    public static string GetFullscreenString()
    {
        return isFullScreen ? "enabled" : "disabled";
    }

    public static void ToggleFullScreen()
    {
        isFullScreen = !isFullScreen;
    }

    public static string GetResolution()
    {
        if (!init)
        {
            Init();
        }

        // Init runs first because currRes is still -1 before it.
        return Screen.resolutions[currRes].width + "x" + Screen.resolutions[currRes].height;
    }

    public static void ModResolution(int mod)
    {
        // The sum is clamped so stepping past either end stays there: index 0 with mod -1 stays 0.
        currRes = Mathf.FloorToInt(Mathf.Clamp(currRes + mod, 0, Screen.resolutions.Length - 1));
    }

    public static string GetQuality()
    {
        return QualitySettings.names[currQuality];
    }

    public static void ModQuality(int mod)
    {
        // Only quality levels 0 to 2 can be chosen.
        currQuality = Mathf.FloorToInt(Mathf.Clamp(currQuality + mod, 0, 2));
    }
}
