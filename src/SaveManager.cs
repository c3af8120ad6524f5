/*
 * Keeps game progress in two stores: a serializable SaveFile object written with BinaryFormatter
 * to a file in Application.persistentDataPath named after the Steam account ID, and PlayerPrefs
 * entries whose keys are prefixed with saveFile.PlayerID. SaveData throttles requested saves and
 * writes both stores together, also storing Steam stats when Steam is running. FileLoad picks the
 * file for the current Steam account, clears all data when the file belongs to another account,
 * and repairs null arrays; FileSave writes to the name FileLoad chose, or to the default name if
 * FileLoad has not run. Array helpers turn arrays into Base64 strings so PlayerPrefs can hold
 * them, and SaveFileBinder limits what the save file may deserialize to.
 */
using UnityEngine;
using System.Text;
using Steamworks;
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

// the manager for saving and loading all game related events
public static class SaveManager
{
    // a data structure representing the currently stored save file or a new save file
    public static SaveManager.SaveFile saveFile = new SaveManager.SaveFile();

    /// <summary>
    /// Other code sets saveWhenAble to request a save; prioritySave only skips the 60 second wait,
    /// it never triggers a save without saveWhenAble.
    /// </summary>
    public static bool saveWhenAble = false;
    public static bool prioritySave = false;
    /// <summary>
    /// Replaced by FileLoad with a per-account name, so saves before FileLoad go to this default
    /// file.
    /// </summary>
    static string saveName = "/defaultrun.bow";
    static bool savingEnabled = true;
    /// <summary>
    /// Starting at -60 lets the first requested save pass the timer at once: at 0.5 seconds after
    /// startup, 0.5 - (-60) = 60.5, which is over 60.
    /// </summary>
    static float lastSave = -60;
    static int saveCount = 0;

    // a save is executed once saveWhenAble is true and 60 seconds have passed since the last save.
    public static void SaveData(bool forceSave = false)
    {
        if (savingEnabled)
        {
            // forceSave skips both the request flag and the timer; otherwise, with lastSave at 100
            // and the clock at 150, only a priority request saves.
            if (forceSave || (saveWhenAble && (prioritySave || (Time.realtimeSinceStartup - lastSave) > 60)))
            {
                // The indicator is optional; if the prefab cannot be loaded the save still
                // happens.
                GameObject saveIndicator = (GameObject)Resources.Load("Prefabs/SaveIndicator");
                if (saveIndicator != null)
                {
                    GameObject.Instantiate(saveIndicator);
                }

                PlayerPrefs.Save();
                FileSave();

                if (SteamManager.Initialized)
                {
                    SteamUserStats.StoreStats();
                }

                saveCount++;
                // Both request flags are cleared and the timer restarts only after a save actually
                // ran.
                saveWhenAble = false;
                prioritySave = false;
                lastSave = Time.realtimeSinceStartup;
            }
        }
    }

    // clears all save information.
    public static void ClearData()
    {
        if (SteamManager.Initialized)
        {
            // Passing true to ResetAllStats also resets achievements.
            SteamUserStats.ResetAllStats(true);
        }

        // DeleteAll removes every PlayerPrefs key, not only those under the current PlayerID
        // prefix.
        PlayerPrefs.DeleteAll();
        saveFile.Clear();
        // The forced save writes the cleared state to disk and PlayerPrefs right away.
        SaveData(true);
    }

    /// <summary>
    /// Unlike ClearData, this also clears each tracked achievement key and does not save; FileLoad
    /// calls it when no save file exists.
    /// </summary>
    public static void ClearDataNewAccount()
    {
        if (SteamManager.Initialized)
        {
            SteamUserStats.ResetAllStats(true);
            foreach (AchievementTracker.AchievementData data in AchievementTracker.achievements)
            {
                SteamUserStats.ClearAchievement(data.key);
            }
        }

        PlayerPrefs.DeleteAll();
        saveFile.Clear();
    }

    // clears save information for a specific key.
    public static void ClearData(string key)
    {
        // The deletion is forced to disk at once through SaveData.
        PlayerPrefs.DeleteKey(saveFile.PlayerID + key);
        SaveData(true);
    }

    // returns true if a key based on the playerID is stored in the save data.
    public static bool CheckKey(string key)
    {
        // Every PlayerPrefs key is prefixed with the PlayerID, so several Steam accounts on one
        // machine keep separate values; the prefix is "DefaultPlayer" until FileLoad or FileSave
        // set the ID.
        return PlayerPrefs.HasKey(saveFile.PlayerID + key);
    }

    // saves an int
    public static void SaveInt(string key, int tempInt)
    {
        PlayerPrefs.SetInt(saveFile.PlayerID + key, tempInt);
    }

    // loads an int
    public static int LoadInt(string key)
    {
        // A missing key reads as 0.
        return PlayerPrefs.GetInt(saveFile.PlayerID + key);
    }

    // saves an float
    public static void SaveFloat(string key, float tempFloat)
    {
        PlayerPrefs.SetFloat(saveFile.PlayerID + key, tempFloat);
    }

    // loads an float
    public static float LoadFloat(string key)
    {
        // A missing key reads as 0.
        return PlayerPrefs.GetFloat(saveFile.PlayerID + key);
    }

    // saves a string
    public static void SaveString(string key, string tempString)
    {
        PlayerPrefs.SetString(saveFile.PlayerID + key, tempString);
    }

    // loads a string
    public static string LoadString(string key)
    {
        // A missing key reads as an empty string.
        return PlayerPrefs.GetString(saveFile.PlayerID + key);
    }

    // saves a bool
    public static void SaveBool(string key, bool tempBool)
    {
        PlayerPrefs.SetInt(saveFile.PlayerID + key, tempBool ? 1 : 0);
    }

    public static bool LoadBool(string key)
    {
        // Only a stored 1 reads as true, so a missing key gives false.
        return PlayerPrefs.GetInt(saveFile.PlayerID + key) == 1;
    }

    // saves an array of ints
    public static void SaveIntArray(string key, int[] tempArray)
    {
        BinaryFormatter formatter = new BinaryFormatter();
        MemoryStream stream = new MemoryStream();
        formatter.Serialize(stream, tempArray);
        // The serialized bytes are Base64 encoded because PlayerPrefs can only hold text.
        PlayerPrefs.SetString(saveFile.PlayerID + key, Convert.ToBase64String(stream.GetBuffer()));
    }

    // loads an array of ints
    public static int[] LoadIntArray(string key)
    {
        string tempString = PlayerPrefs.GetString(saveFile.PlayerID + key);
        // A missing or empty entry gives an empty array, never null, so callers can read Length
        // directly.
        if(!string.IsNullOrEmpty(tempString))
        {
            BinaryFormatter formatter = new BinaryFormatter();
            formatter.Binder = new SaveFileBinder();
            MemoryStream stream = new MemoryStream(Convert.FromBase64String(tempString));
            // The cast throws if the entry holds a different array type, for example one written
            // by SaveFloatArray under the same key.
            return (int[])formatter.Deserialize(stream);
        }
        return new int[0];
    }

    /// <summary>
    /// Same Base64 scheme as SaveIntArray, and LoadFloatArray gives an empty array for a missing
    /// key.
    /// </summary>
    public static void SaveFloatArray(string key, float[] tempArray)
    {
        BinaryFormatter formatter = new BinaryFormatter();
        MemoryStream stream = new MemoryStream();
        formatter.Serialize(stream, tempArray);
        PlayerPrefs.SetString(saveFile.PlayerID + key, Convert.ToBase64String(stream.GetBuffer()));
    }

    public static float[] LoadFloatArray(string key)
    {
        string tempString = PlayerPrefs.GetString(saveFile.PlayerID + key);
        if (!string.IsNullOrEmpty(tempString))
        {
            BinaryFormatter formatter = new BinaryFormatter();
            formatter.Binder = new SaveFileBinder();
            MemoryStream stream = new MemoryStream(Convert.FromBase64String(tempString));
            return (float[])formatter.Deserialize(stream);
        }
        return new float[0];
    }

    /// <summary>
    /// Same scheme as SaveIntArray; LoadStringArray gives an empty array for a missing key.
    /// </summary>
    public static void SaveStringArray(string key, string[] tempArray)
    {
        BinaryFormatter formatter = new BinaryFormatter();
        MemoryStream stream = new MemoryStream();
        formatter.Serialize(stream, tempArray);
        PlayerPrefs.SetString(saveFile.PlayerID + key, Convert.ToBase64String(stream.GetBuffer()));
    }

    public static string[] LoadStringArray(string key)
    {
        string tempString = PlayerPrefs.GetString(saveFile.PlayerID + key);
        if (!string.IsNullOrEmpty(tempString))
        {
            BinaryFormatter formatter = new BinaryFormatter();
            formatter.Binder = new SaveFileBinder();
            MemoryStream stream = new MemoryStream(Convert.FromBase64String(tempString));
            return (string[])formatter.Deserialize(stream);
        }
        return new string[0];
    }

    /// <summary>
    /// Same scheme as SaveIntArray; LoadBoolArray gives an empty array for a missing key.
    /// </summary>
    public static void SaveBoolArray(string key, bool[] tempArray)
    {
        BinaryFormatter formatter = new BinaryFormatter();
        MemoryStream stream = new MemoryStream();
        formatter.Serialize(stream, tempArray);
        PlayerPrefs.SetString(saveFile.PlayerID + key, Convert.ToBase64String(stream.GetBuffer()));
    }

    public static bool[] LoadBoolArray(string key)
    {
        string tempString = PlayerPrefs.GetString(saveFile.PlayerID + key);
        if (!string.IsNullOrEmpty(tempString))
        {
            BinaryFormatter formatter = new BinaryFormatter();
            formatter.Binder = new SaveFileBinder();
            MemoryStream stream = new MemoryStream(Convert.FromBase64String(tempString));
            return (bool[])formatter.Deserialize(stream);
        }
        return new bool[0];
    }

    /// <summary>
    /// Each Stat is split across three parallel arrays under fixed keys, so index i in all three
    /// forms one Stat.
    /// </summary>
    public static void SaveStatArray(StatTracker.Stat[] tempArray)
    {
        string[] keyArray = new string[tempArray.Length];
        int[] valueArray = new int[tempArray.Length];
        string[] toStringArray = new string[tempArray.Length];
        for(int i = 0; i < tempArray.Length; i++)
        {
            keyArray[i] = tempArray[i].key;
            valueArray[i] = tempArray[i].value;
            toStringArray[i] = tempArray[i].toString;
        }
        SaveStringArray("StatKey", keyArray);
        SaveIntArray("StatValue", valueArray);
        SaveStringArray("StatToString", toStringArray);
    }

    public static StatTracker.Stat[] LoadStatArray()
    {
        string[] keyArray = LoadStringArray("StatKey");

        if (keyArray.Length == 0)
        {
            return new StatTracker.Stat[0];
        }

        int[] valueArray = LoadIntArray("StatValue");
        // If the arrays disagree in length, for example 5 keys and 4 values, no Stats are returned
        // rather than pairing entries that may not belong together.
        if (valueArray.Length != keyArray.Length)
        {
            return new StatTracker.Stat[0];
        }
        
        string[] toStringArray = LoadStringArray("StatToString");
        if (toStringArray.Length != keyArray.Length)
        {
            return new StatTracker.Stat[0];
        }

        StatTracker.Stat[] tempArray = new StatTracker.Stat[keyArray.Length];
        for (int i = 0; i < keyArray.Length; i++)
        {
            tempArray[i] = new StatTracker.Stat(keyArray[i], valueArray[i], toStringArray[i]);
        }

        return tempArray;
    }

    public static bool FileLoad()
    {
        // The file name comes from the Steam account ID, so Steam must be usable before this runs:
        // account 1234 gives "/1234runb.bow".
        saveName = "/" + SteamUser.GetSteamID().GetAccountID().ToString() + "runb.bow";

        if (File.Exists(Application.persistentDataPath + saveName))
        {
            BinaryFormatter bf = new BinaryFormatter();
            bf.Binder = new SaveFileBinder();
            // The using block closes the file even when deserializing throws, for example on an
            // unexpected type from SaveFileBinder.
            using (FileStream file = File.Open(Application.persistentDataPath + saveName, FileMode.Open))
            {
                saveFile = (SaveManager.SaveFile)bf.Deserialize(file);
            }

            // A file holding another account's ID triggers ClearData, which wipes PlayerPrefs and
            // Steam stats and force-saves, and then the current ID is set.
            if (saveFile.PlayerID != SteamUser.GetSteamID().GetAccountID().ToString())
            {
                Debug.Log("Incorrect PlayerID for save. Generating new save!");
                ClearData();
                saveFile.PlayerID = SteamUser.GetSteamID().GetAccountID().ToString();
            }

            // Check turns any null array field into an empty one so later code can read lengths
            // without null checks.
            saveFile.Check();
            return true;
        }
        else
        {
            Debug.Log("Save not found");
            // With no file, data is cleared but not written; false tells the caller this is a
            // fresh save.
            ClearDataNewAccount();
            saveFile.PlayerID = SteamUser.GetSteamID().GetAccountID().ToString();
            return false;
        }
    }

    public static bool FileSave()
    {
        // The ID is taken from Steam on every save, so a file always carries the account it was
        // written for.
        saveFile.PlayerID = SteamUser.GetSteamID().GetAccountID().ToString();

        BinaryFormatter bf = new BinaryFormatter();
        // FileMode.Create replaces any existing file with the same name.
        FileStream file = File.Open(Application.persistentDataPath + saveName, FileMode.Create);
        bf.Serialize(file, saveFile);
        file.Close();
        return true;
    }

    // saved data may only hold a SaveFile, matched by type name so saves from other builds still load, or plain arrays,
    // which never reach the binder
    class SaveFileBinder : SerializationBinder
    {
        /// <summary>
        /// Only the type name is compared, and the assembly name is ignored.
        /// </summary>
        public override Type BindToType(string assemblyName, string typeName)
        {
            if (typeName == typeof(SaveManager.SaveFile).FullName)
            {
                return typeof(SaveManager.SaveFile);
            }
            // Any other type makes deserialization fail with this exception instead of building
            // that object.
            throw new SerializationException("Unexpected type in the save file: " + typeName);
        }
    }

    // data structure for which information should be saved;
    [System.Serializable]
    public class SaveFile
    {
        public string PlayerID = "DefaultPlayer";

        public bool adventureFirstTime = true;

        //the challenges that are unlocked
        public bool[] challengeUnlocked = new bool[0];

        //the challenges that are complete
        public bool[] challengeComplete = new bool[0];

        //the times of the challenges
        public float[] challengeRecord = new float[0];

        //if Satura is unlocked
        public bool saturaUnlocked = false;

        //if the lobby posters are unlocked
        public bool posterUnlocked0 = false;
        public bool posterUnlocked1 = false;
        public bool posterUnlocked2 = false;
        public bool posterUnlocked3 = false;

        public int challengeMedals = 0;
        public bool spaceFirstTime = false;

        //the challenges that are unlocked
        public bool[] challengeSpaceUnlocked = new bool[0];

        //the challenges that are complete
        public bool[] challengeSpaceComplete = new bool[0];

        //the times of the challenges
        public float[] challengeSpaceRecord = new float[0];

        //if Plunto is unlocked
        public bool pluntoUnlocked = false;

        //if the lobby posters are unlocked
        public bool spacePosterUnlocked = false;

        public int challengeSpaceMedals = 0;

        //if the options have been saved
        public bool optionsSaved = false;

        //if the quality options have been saved
        public bool qualityOptionsSaved = false;

        //if the controls have been saved
        public bool controlsOptionsSaved = false;

        //if stats have been saved
        public bool statsSaved = false;

        //the language
        public int language = 0;

        public int fun = 0;

        //the sound levels
        public float musicVolume = 1.0f;
        public float sfxVolume = 1.0f;
        public float voicesVolume = 1.0f;

        //custom input
        public int[][] customInputCodes = new int[9][];

        //custom joystick input
        public int[][] customInputJoyCodes = new int[9][];

        //video settings
        public bool vSync = true;
        public bool fullScreen = false;
        /// <summary>
        /// Index into Screen.resolutions, read back and clamped by QualityControl.Init.
        /// </summary>
        public int resolution = 0;
        /// <summary>
        /// Quality level index, clamped to 0 to 2 by QualityControl.
        /// </summary>
        public int quality = 1;

        public string[] unlocks = new string[0];

        /// <summary>
        /// PlayerID is not reset, so cleared data stays tied to the same account.
        /// </summary>
        public void Clear()
        {
            adventureFirstTime = true;

            challengeUnlocked = new bool[0];
            challengeComplete = new bool[0];
            challengeRecord = new float[0];

            saturaUnlocked = false;

            posterUnlocked0 = false;
            posterUnlocked1 = false;
            posterUnlocked2 = false;
            posterUnlocked3 = false;

            challengeMedals = 0;
            spaceFirstTime = false;

            challengeSpaceUnlocked = new bool[0];
            challengeSpaceComplete = new bool[0];
            challengeSpaceRecord = new float[0];

            pluntoUnlocked = false;

            spacePosterUnlocked = false;

            challengeSpaceMedals = 0;

            optionsSaved = false;
            qualityOptionsSaved = false;
            controlsOptionsSaved = false;
            statsSaved = false;

            language = 0;
            fun = 0;


            musicVolume = 1.0f;
            sfxVolume = 1.0f;
            voicesVolume = 1.0f;
            vSync = true;
            fullScreen = false;
            resolution = 0;
            // These video defaults matter only after qualityOptionsSaved is set again, since
            // QualityControl.Init uses its own defaults while the flag is false.
            quality = 1;

            // Each array has 9 slots that stay null until filled; Check rebuilds the same shape
            // when the field is null.
            customInputCodes = new int[9][];
            customInputJoyCodes = new int[9][];

            unlocks = new string[0];
        }

        public void Check()
        {
            if(challengeUnlocked == null)
            {
                challengeUnlocked = new bool[0];
            }

            if(challengeComplete == null)
            {
                challengeComplete = new bool[0];
            }

            if(challengeRecord == null)
            {
                challengeRecord = new float[0];
            }

            if(challengeSpaceUnlocked == null)
            {
                challengeSpaceUnlocked = new bool[0];
            }

            if(challengeSpaceComplete == null)
            {
                challengeSpaceComplete = new bool[0];
            }

            if(challengeSpaceRecord == null)
            {
                challengeSpaceRecord = new float[0];
            }

            if(customInputCodes == null)
            {
                customInputCodes = new int[9][];
            }

            if(customInputJoyCodes == null)
            {
                customInputJoyCodes = new int[9][];
            }

            if(unlocks == null)
            {
                unlocks = new string[0];
            }
        }
    }
}
