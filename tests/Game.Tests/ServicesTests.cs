/*
 * Tests the save file, stats, achievements, key bindings, input reading, video and sound settings
 * and localised text, which keep their state in statics and on disk. Clean sets those statics back
 * before and after each test, and Dispose also clears Steam's stats and achievements. Restart
 * stands for a new launch: the host and assets are rebuilt and the statics reset, while the files
 * stay. StartGame builds the GameManager object with three achievements and a viewer, and runs a
 * frame so the save, bindings and achievements load. Save files end in ".bow" under
 * persistentDataPath.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using Steamworks;
using UnityEngine;
using Xunit;
using CheckStat = AchievementTracker.AchievementData.CheckStat;
using In = CustomInput.InputIndex;

public class ServicesTests : World, IDisposable {
	public ServicesTests() { Clean(); }
	/// <summary>
	/// The true argument to ResetAllStats clears Steam's achievements along with its stats.
	/// </summary>
	void IDisposable.Dispose() { Clean(); SteamUserStats.ResetAllStats(true); Dispose(); }

	// The services' statics outlive the world: back to a fresh program's values.
	static void Clean() {
		SaveManager.saveFile = new SaveManager.SaveFile();
		SaveManager.saveWhenAble = SaveManager.prioritySave = false;
		StatTracker.ResetStats();
		AchievementTracker.ResetAchievements();
		CustomInput.ResetToDefault();
		CustomInput.blockInputs = false;
		CustomInput.lastWasKeyboard = true;
		InputParser.pause = false;
		LocalizationDictionary.ChangeLanguage(Language.English);
		SoundManager.sfxVol = SoundManager.playerVol = 1f;
		MusicManager.SetPitch(1f);
		Screen.SetResolution(1280, 720, false);
		QualitySettings.SetQualityLevel(5);
		QualitySettings.vSyncCount = 1;
	}

	// A new session: the world and the services as at launch; only the files on disk stay.
	static void Restart() {
		EngineHost.Reset();
		ProjectAssets.Register();
		Clean();
		// Reflection sets StatTracker's private static stats field to null, the state it is in
		// before anything has loaded.
		typeof(StatTracker).GetField("stats", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
	}

	// The GameManager's object as a scene holds it: its Awake and Start load the save, the bindings and the achievements.
	static TextMesh StartGame(bool steam = false) {
		AchievementViewer viewer = null;
		EngineHost.Build(() => {
			if (steam) Make<SteamManager>();
			Make<GameSettings>().useSteam = steam;
			viewer = Make<GameManager>("_GameManager").gameObject.AddComponent<AchievementViewer>();
			viewer.display = Make<LocalizedText>("Notice");
			// "first" has no stats. "runner" needs runDist 10. "brawler" sums numJump and numPunch
			// in add mode against the last target, 5.
			viewer.achievements = new[] {
				new AchievementData { key = "first" },
				new AchievementData { key = "runner", checkStat = new[] { new CheckStat("runDist", 10) } },
				new AchievementData { key = "brawler", add = true, checkStat = new[] { new CheckStat("numJump", 1), new CheckStat("numPunch", 5) } }
			};
		});
		EngineHost.Frame();
		return viewer.display.GetComponent<TextMesh>();
	}

	static string[] SaveFiles() { return Directory.GetFiles(Application.persistentDataPath, "*.bow"); }

	[Fact]
	public void SavedValuesReadBackUntilTheirKeyIsCleared() {
		SaveManager.FileLoad();
		SaveManager.SaveInt("coins", 7);
		bool[] flags = { true, false, true };
		SaveManager.SaveBoolArray("flags", flags);
		Assert.Equal(7, SaveManager.LoadInt("coins"));
		Assert.Equal(flags, SaveManager.LoadBoolArray("flags"));
		SaveManager.ClearData("coins");
		Assert.False(SaveManager.CheckKey("coins"));
		Assert.Equal(flags, SaveManager.LoadBoolArray("flags"));
		// A missing key reads back as an empty array rather than null.
		Assert.Empty(SaveManager.LoadBoolArray("missing"));
	}

	[Fact]
	public void SaveDataWritesOnlyWhenASaveIsAskedForAndDue() {
		SaveManager.FileLoad();
		// A forced save is written, and then its file is deleted. No flags, or saveWhenAble on its
		// own, write nothing. prioritySave writes and clears both flags; after a 61 s frame,
		// saveWhenAble alone writes too.
		SaveManager.SaveData(true);
		File.Delete(SaveFiles()[0]);
		SaveManager.SaveData();
		SaveManager.saveWhenAble = true;
		SaveManager.SaveData();
		Assert.Empty(SaveFiles());
		SaveManager.prioritySave = true;
		SaveManager.SaveData();
		File.Delete(Assert.Single(SaveFiles()));
		Assert.False(SaveManager.saveWhenAble || SaveManager.prioritySave);
		SaveManager.saveWhenAble = true;
		EngineHost.Frame(61f);
		SaveManager.SaveData();
		Assert.Single(SaveFiles());
	}

	[Fact]
	public void AForcedSaveIsWrittenToDiskAndFileLoadReadsItBack() {
		Assert.False(SaveManager.FileLoad());
		SaveManager.saveFile.challengeMedals = 12;
		SaveManager.SaveData(true);
		// The file is named from the Steam account id followed by "runb.bow". FileLoad returns
		// false before any file exists.
		Assert.Equal(SteamUser.GetSteamID().GetAccountID() + "runb.bow", Path.GetFileName(Assert.Single(SaveFiles())));
		SaveManager.saveFile = new SaveManager.SaveFile();
		Assert.True(SaveManager.FileLoad());
		Assert.Equal(12, SaveManager.saveFile.challengeMedals);
		// ClearData with no key wipes the save, so medals read 0 after the next load.
		SaveManager.ClearData();
		SaveManager.FileLoad();
		Assert.Equal(0, SaveManager.saveFile.challengeMedals);
	}

	[Fact]
	public void SavedDataHoldingSomethingElseIsRefusedAndTheNextSaveReplacesIt() {
		SaveManager.FileLoad();
		// A file holding a serialised string list is refused with a SerializationException. A
		// Base64 string that doesn't decode to a bool array is refused in the same way. A forced
		// save afterwards replaces the file and loads back.
		using (FileStream file = File.Create(Application.persistentDataPath + "/" + SteamUser.GetSteamID().GetAccountID() + "runb.bow"))
			new BinaryFormatter().Serialize(file, new List<string> { "not a save" });
		Assert.Throws<SerializationException>(() => SaveManager.FileLoad());
		MemoryStream other = new MemoryStream();
		new BinaryFormatter().Serialize(other, new List<string> { "not an array of flags" });
		SaveManager.SaveString("flags", Convert.ToBase64String(other.ToArray()));
		Assert.Throws<SerializationException>(() => SaveManager.LoadBoolArray("flags"));
		SaveManager.saveFile.challengeMedals = 3;
		SaveManager.SaveData(true);
		Assert.True(SaveManager.FileLoad());
		Assert.Equal(3, SaveManager.saveFile.challengeMedals);
	}

	[Fact]
	public void AnAchievementCompletesOnceAndIsShownForAWhile() {
		TextMesh notice = StartGame();
		// CompleteAchievement returns true only the first time. The notice shows the key and is
		// empty again after 3.1 s.
		Assert.True(AchievementTracker.CompleteAchievement("first"));
		Assert.False(AchievementTracker.CompleteAchievement("first"));
		Assert.Equal("first", notice.text);
		EngineHost.Run(3.1f);
		Assert.Equal("", notice.text);
	}

	[Fact]
	public void AchievementsStatsAndBindingsComeBackInANewSession() {
		StartGame();
		AchievementTracker.CompleteAchievement("first");
		// Changes add up: 2 + 3 = 5.
		StatTracker.ModStat("falls", 2);
		StatTracker.ModStat("falls", 3);
		Assert.Equal(5, StatTracker.GetStat("falls"));
		StatTracker.SaveStats(false); // kept for the next save, not due yet
		CustomInput.Set(0, In.Jump, (int)KeyCode.Space);
		CustomInput.SetJoy(1, In.Jump, (int)KeyCode.Joystick1Button4);
		CustomInput.Save();
		EngineHost.Build(() => { MenuObjectExit exit = Make<MenuObjectExit>(); exit.selected = exit.activateWithMenuNext = true; });
		EngineHost.Run(0.4f);
		// Space is now player 0's jump key and works as menu next, so this tap activates the exit
		// item before the session restarts.
		Tap(KeyCode.Space); // the quit item, with the new jump key
		Restart();
		StartGame();
		Assert.True(AchievementTracker.GetAchievement("first"));
		Assert.False(AchievementTracker.GetAchievement("runner"));
		Assert.Equal(5, StatTracker.GetStat("falls"));
		// Bindings are named in lower case: "space" for the key and "button 4" for the pad.
		Assert.Equal("space", CustomInput.ToString(0, (int)In.Jump));
		Assert.Equal("button 4", CustomInput.JoyToString(1, (int)In.Jump));
	}

	[Fact]
	public void AStatReachingItsTargetCompletesTheAchievementsWatchingIt() {
		StartGame();
		StatTracker.ModStat("runDist", 9);
		Assert.False(AchievementTracker.GetAchievement("runner"));
		StatTracker.ModStat("runDist", 1);
		Assert.True(AchievementTracker.GetAchievement("runner"));
		// In add mode the stats' sum is held against the last target.
		StatTracker.ModStat("numJump", 3);
		Assert.False(AchievementTracker.GetAchievement("brawler"));
		StatTracker.ModStat("numPunch", 2);
		Assert.True(AchievementTracker.GetAchievement("brawler"));
	}

	[Fact]
	public void WithSteamACompletionReachesSteamAndSteamsFlagsWinAtStartUp() {
		StartGame(true);
		AchievementTracker.CompleteAchievement("first");
		bool unlocked;
		// The completion reaches Steam. It is then cleared on Steam only, and after the restart
		// Steam's flag wins.
		SteamUserStats.GetAchievement("first", out unlocked);
		Assert.True(unlocked);
		SteamUserStats.ClearAchievement("first");
		Restart();
		StartGame(true);
		Assert.False(AchievementTracker.GetAchievement("first"));
	}

	[Fact]
	public void WithSteamTheDistanceRunReachesSteamsStat() {
		RunLevel(0);
		EngineHost.Build(() => Make<SteamManager>());
		EngineHost.Press(KeyCode.RightArrow);
		// A second of running right has to give a positive runDist that matches Steam's copy of
		// the stat.
		EngineHost.Run(1f);
		int run;
		SteamUserStats.GetStat("runDist", out run);
		Assert.True(run > 0);
		Assert.Equal(StatTracker.GetStat("runDist"), run);
	}

	[Fact]
	public void VideoSettingsReachTheEngineAndTheSave() {
		SaveManager.FileLoad();
		QualityControl.Init();
		// The default read by Init is 1920x1080. One step down gives 1600x900, along with one
		// quality step up, VSync off and full screen.
		Assert.Equal("1920x1080", QualityControl.GetResolution());
		QualityControl.ModResolution(-1);
		QualityControl.ModQuality(1);
		QualityControl.ToggleVSync();
		QualityControl.ToggleFullScreen();
		// Session 0 applies the values directly. Session 1 restarts and must get the same values
		// back from the save.
		for (int session = 0; session < 2; session++) {
			if (session == 0) QualityControl.ApplySettings();
			else { Restart(); SaveManager.FileLoad(); QualityControl.Init(); }
			Assert.Equal(new[] { 1600, 900, 2, 0 }, new[] { Screen.width, Screen.height, QualitySettings.GetQualityLevel(), QualitySettings.vSyncCount });
			Assert.True(Screen.fullScreen);
		}
	}

	[Fact]
	public void SetSoundSettingsGivesASourceSoundManagersVolumeAndPitch() {
		// The effect source gets volume 1 × 0.5 and pitch 0.8. The voice gets 0.8 × 0.25 = 0.2 and
		// 1.5 × 0.8 = 1.2.
		SoundManager.sfxVol = 0.5f;
		SoundManager.playerVol = 0.25f;
		MusicManager.SetPitch(0.8f);
		SetSoundSettings effect = null, voice = null;
		EngineHost.Build(() => {
			effect = Make<SetSoundSettings>("Effect");
			voice = Make<SetSoundSettings>("Voice");
			voice.isPlayer = true;
			voice.pitch = 1.5f;
			voice.GetComponent<AudioSource>().volume = 0.8f;
		});
		EngineHost.Frame();
		Assert.Equal(0.5f, effect.GetComponent<AudioSource>().volume, 3);
		Assert.Equal(0.8f, effect.GetComponent<AudioSource>().pitch, 3);
		Assert.Equal(0.2f, voice.GetComponent<AudioSource>().volume, 3);
		Assert.Equal(1.2f, voice.GetComponent<AudioSource>().pitch, 3);
	}

	[Fact]
	public void LocalizedTextWritesTheTablesTextInTheCurrentLanguage() {
		LocalizedText text = Make<LocalizedText>();
		TextMesh mesh = text.GetComponent<TextMesh>();
		// Written text comes from the English table. After a language change and a frame, the
		// Japanese entry is shown. A key with no entry is written as it is.
		text.Write("oops!");
		Assert.Equal("oops!", mesh.text);
		LocalizationDictionary.ChangeLanguage(Language.Japanese);
		EngineHost.Frame();
		Assert.Equal("おっと！", mesh.text);
		text.Write("keyboard");
		Assert.Equal("キーボード", mesh.text);
		text.Write("no such key");
		Assert.Equal("no such key", mesh.text);
	}

	[Fact]
	public void ABindingIsNamedByToStringUntilResetToDefault() {
		// ResetToDefault(0) resets only player 0, so up arrow returns while player 1 keeps I. A
		// full reset leaves player 1's Up at "none" and player 2's pad attack at "button 1".
		CustomInput.Set(0, In.Up, (int)KeyCode.W);
		CustomInput.Set(1, In.Up, (int)KeyCode.I);
		CustomInput.SetJoy(2, In.Attack, (int)KeyCode.Joystick2Button5);
		Assert.Equal("w", CustomInput.ToString(0, (int)In.Up));
		Assert.Equal("button 5", CustomInput.JoyToString(2, (int)In.Attack));
		CustomInput.ResetToDefault(0);
		Assert.Equal("uparrow", CustomInput.ToString(0, (int)In.Up));
		Assert.Equal("i", CustomInput.ToString(1, (int)In.Up));
		CustomInput.ResetToDefault();
		Assert.Equal("none", CustomInput.ToString(1, (int)In.Up));
		Assert.Equal("button 1", CustomInput.JoyToString(2, (int)In.Attack));
	}

	[Fact]
	public void UnbindTakesACodeFromThePlayersOtherInputAndNamesIt() {
		// Unbind removes the code from another input of the same player and returns that input's
		// name, or "" when no other input had it.
		Assert.Equal("attack", CustomInput.Unbind((int)KeyCode.X, 0, (int)In.Jump));
		Assert.Equal("none", CustomInput.ToString(0, (int)In.Attack));
		Assert.Equal("", CustomInput.Unbind((int)KeyCode.Z, 0, (int)In.Jump));
		Assert.Equal("z", CustomInput.ToString(0, (int)In.Jump));
		Assert.Equal("jump", CustomInput.Unbind((int)KeyCode.Joystick3Button0, 3, (int)In.Taunt));
		Assert.Equal("none", CustomInput.JoyToString(3, (int)In.Jump));
	}

	[Fact]
	public void ABoundKeyMakesMenuNextTrueInTheFrameItIsPressedOnly() {
		// Once jump is on Space, Z no longer counts as menu next. Space counts only in the frame
		// it is pressed. A press on pad 2 counts for player 2 and clears lastWasKeyboard.
		CustomInput.Set(0, In.Jump, (int)KeyCode.Space);
		EngineHost.Press(KeyCode.Z);
		Assert.False(InputParser.GetMenuNextDown());
		EngineHost.Press(KeyCode.Space);
		Assert.True(InputParser.GetMenuNextDown());
		EngineHost.Frame();
		Assert.False(InputParser.GetMenuNextDown());
		EngineHost.Press(KeyCode.Joystick2Button0);
		Assert.True(InputParser.GetMenuNextDown(2, false));
		Assert.False(CustomInput.lastWasKeyboard);
	}

	[Fact]
	public void TheAxesFollowTheBoundDirectionKeys() {
		// With A bound to left, holding both directions cancels to 0, and releasing right leaves
		// -1.
		CustomInput.Set(0, In.Left, (int)KeyCode.A);
		EngineHost.Press(KeyCode.RightArrow);
		Assert.Equal(1f, InputParser.GetHorizontal(false));
		EngineHost.Press(KeyCode.A);
		Assert.Equal(0f, InputParser.GetHorizontal(false));
		EngineHost.Release(KeyCode.RightArrow);
		Assert.Equal(-1f, InputParser.GetHorizontal(false));
		EngineHost.Press(KeyCode.DownArrow);
		Assert.Equal(-1f, InputParser.GetVertical(false));
	}

	[Fact]
	public void PauseHoldsBackAllInputUnlessIgnored() {
		// While paused, every reading is held back unless its ignore-pause argument is true.
		foreach (KeyCode key in new[] { KeyCode.Z, KeyCode.X, KeyCode.UpArrow, KeyCode.Mouse0 }) EngineHost.Press(key);
		InputParser.pause = true;
		Assert.False(InputParser.GetMenuNextDown() || InputParser.GetMenuBackDown() || InputParser.GetTouching(false));
		Assert.Equal(0f, InputParser.GetVertical(false));
		Assert.True(InputParser.GetMenuNextDown(true) && InputParser.GetMenuBackDown(true) && InputParser.GetTouching(true));
		Assert.Equal(1f, InputParser.GetVertical(true));
	}

	[Fact]
	public void TestInputBindsPadButtonsForTwoPlayersThenSaves() {
		Make<TestInput>();
		// Sixteen taps cycle pad buttons 0 to 7 twice. The second round fills player 1's bindings
		// and saves them into the save file.
		for (int n = 0; n < 16; n++) PressAndRelease(KeyCode.Joystick1Button0 + n % 8);
		EngineHost.Frame();
		Assert.Equal("button 7", CustomInput.JoyToString(1, 7));
		Assert.Equal((int)KeyCode.JoystickButton6, SaveManager.saveFile.customInputJoyCodes[1][6]);
	}

	[Fact]
	public void TestTouchFollowsTheTouchInTheWorld() {
		MainCamera(new Vector3(0, 0, -10));
		TestTouch marker = Make<TestTouch>();
		// The mouse sits at the right edge, halfway up a 1280x720 screen. The marker lands at x =
		// 5 × 1280 / 720 ≈ 8.889, y = 0 and z = -5.
		EngineHost.SetMouse(new Vector3(1280, 360, 0));
		EngineHost.Frame();
		Assert.Equal(5f * 1280 / 720, marker.transform.position.x, 3);
		Assert.Equal(0f, marker.transform.position.y, 3);
		Assert.Equal(-5f, marker.transform.position.z, 3);
	}
}
