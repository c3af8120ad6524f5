/*
 * Drives one settings row of the menus: Left and Right step the selected setting through its
 * values with wrap-around, Up and Down step the music for the second music row, and Activate
 * applies, resets or previews the values. Match settings (difficulty, rounds, music, powerups,
 * palette) live in static fields shared by every instance and read by MenuObjectRunbow. Each
 * change to them is sent to the other clients through the UpdateSettings RPC, which checks and
 * stores them. Language, fun and volume are written to the save file by SaveSettings as they
 * change, and display options are handed to QualityControl.
 */
using UnityEngine;
using System;

public class MenuObjectSettings : MenuObject
{
	public static LevelDifficulty difficulty;
	/// <summary>
	/// Used in place of defaultDifficulty when the game mode is 4.
	/// </summary>
	private LevelDifficulty defaultDifficultyCM = LevelDifficulty.easy;
	/// <summary>
	/// Filled by Activate with rounds entries and read by MenuObjectRunbow when useGameSettings is
	/// set.
	/// </summary>
	public static int[] playList;
	/// <summary>
	/// Kept to steps of 5 between 5 and 100 by Left, Right and UpdateSettings.
	/// </summary>
	public static int rounds = 10;
	public static LevelSongs music = LevelSongs.MainLoop;
	public static PowerupPackageTypes powerups;
	public static ColourPalette palette;
	public static float musicVolume = 1.0f;
	public static float sfxVolume = 1.0f;
	public static float voicesVolume = 1.0f;
	public static FunTypes fun;
	/// <summary>
	/// Player slot 0 to 8, wrapping at both ends.
	/// </summary>
	public static int controlsPlayer;
	public static bool controlsType;	//False is jump/attack, true is move/attack
	public bool backToDefault;
	/// <summary>
	/// Turns Activate into a play/stop toggle for the selected song instead of applying settings.
	/// </summary>
	public bool justPlaySomeMusic;
	public Settings setThis;
	private LevelDifficulty defaultDifficulty;
	private int defaultRounds = 10;
	private LevelSongs defaultMusic = LevelSongs.MainLoop;
	private PowerupPackageTypes defaultPowerups;
	private ColourPalette defaultPalette;
	/// <summary>
	/// Indexed by the current game mode, so it covers modes 0 to 4: modes 2 and 3 get their own
	/// codes and the others share -1.
	/// </summary>
	int[] randomLevelByMode = new int[] {
		-1,
		-1,
		-2,
		-3,
		-1
	};
	private bool alreadyPlayingTheSong;

	/// <summary>
	/// Every settings object resets the shared statics when it starts, so the defaults hold again
	/// each time a settings screen loads.
	/// </summary>
	protected override void AtStart ()
	{
		difficulty = GameManager.instance.gameMode == 4 ? defaultDifficultyCM:defaultDifficulty;
		rounds = GameManager.instance.gameMode == 2 ? 5:defaultRounds;
		music = defaultMusic;
		powerups = defaultPowerups;
		palette = defaultPalette;
	}

	protected override void Activate ()
	{
		if(justPlaySomeMusic)
		{
			activated = false;
			if(alreadyPlayingTheSong)
				MusicManager.Stop();
			else
				MusicManager.Play(music.ToString(), true, 0f, false);
			alreadyPlayingTheSong = !alreadyPlayingTheSong;
		}
		else
		{
			// Resets to the same defaults as AtStart and shares them, but does not push them to
			// the GameManager.
			if(backToDefault)
			{
				difficulty = GameManager.instance.gameMode == 4 ? defaultDifficultyCM:defaultDifficulty;
				rounds = GameManager.instance.gameMode == 2 ? 5:defaultRounds;
				music = defaultMusic;
				powerups = defaultPowerups;
				palette = defaultPalette;
				PhotonView.Get(this).RPC("UpdateSettings", PhotonTargets.Others, (int)difficulty, rounds, (int)music, (int)powerups, (int)palette);
			}
			else
			{
				PhotonView.Get(this).RPC("UpdateSettings", PhotonTargets.Others, (int)difficulty, rounds, (int)music, (int)powerups, (int)palette);

				gameManager.currentMusic = music.ToString();
				gameManager.levelDifficulty = difficulty;
				gameManager.powerupPackage = powerups;
				// Shuffle is applied as a flag rather than as a palette.
				if(palette == ColourPalette.shuffle)
					gameManager.shufflePalettes = true;
				else
				{
					gameManager.shufflePalettes = false;
					gameManager.SetPalette(palette);
				}

				if(setThis == Settings.playList)
				{
					// For example, 10 rounds in mode 3 gives ten entries of -3.
					playList = new int[rounds];
					for(int p = 0; p < rounds; p++)
					{
						playList[p] = randomLevelByMode[gameManager.gameMode];
					}
					
					// The next object is chained only after a playlist is built.
					if(activateAfterMe != null)
						activateAfterMe.ActivateByForce();
				}
			}
		}
	}

	protected override void Left ()
	{
		bool needsToUpdate = false;
		switch(setThis)
		{
		case Settings.difficulty:
			// fullRandom is treated as the first value, and wrapping relies on the enum running 0
			// to Length - 1.
			if(difficulty != LevelDifficulty.fullRandom)
			{
				difficulty = (LevelDifficulty)(difficulty - 1);
			}
			else
			{
				difficulty = (LevelDifficulty)Enum.GetValues(typeof(LevelDifficulty)).Length - 1;
			}
			needsToUpdate = true;
			break;
		case Settings.rounds:
			// For example 10 becomes 5, 5 wraps to 100, and an off-step value such as 7 becomes 2
			// and then 100.
			if(rounds > 5)
			{
				rounds -= 5;
			}
			else
			{
				rounds = 100;
			}
			needsToUpdate = true;
			break;
		case Settings.music:
			// Locked songs are skipped, with MainMenuLoop treated as the first song; at least one
			// song must be unlocked for the loop to end.
			do
			{
				if(music != LevelSongs.MainMenuLoop)
				{
					music = (LevelSongs)(music - 1);
				}
				else
				{
					music = ((LevelSongs)Enum.GetValues(typeof(LevelSongs)).Length) - 1;
				}
			}
			while(!UnlockTracker.GetUnlocked("MUS_" + music.ToString()));
			// Preview changes are not shared, and clearing alreadyPlayingTheSong makes the next
			// Activate play the new song instead of stopping.
			if(justPlaySomeMusic == false)
				needsToUpdate = true;
			else
				alreadyPlayingTheSong = false;
			break;
		case Settings.powerups:
			if(powerups != PowerupPackageTypes.allPowerups)
			{
				powerups = (PowerupPackageTypes)(powerups - 1);
			}
			else
			{
				powerups = (PowerupPackageTypes)Enum.GetValues(typeof(PowerupPackageTypes)).Length - 1;
			}
			needsToUpdate = true;
			break;
		case Settings.palette:
			// Left runs standard, shuffle, space, nightmare, and then down by one; Right runs the
			// reverse.
			if(palette == ColourPalette.standard)
				palette = ColourPalette.shuffle;
			else if(palette == ColourPalette.shuffle)
				palette = ColourPalette.space;
			else if(palette == ColourPalette.space)
				palette = ColourPalette.nightmare;
			else
				palette = (ColourPalette)(palette - 1);
			// Offline without the space content, space is skipped in the direction of travel;
			// online it is always offered.
			if(palette == ColourPalette.space && NetworkManager.instance == null && !UnlockTracker.dlcs.Contains(DownloadableContent.spaceAdventure))
				palette = ColourPalette.nightmare;
			needsToUpdate = true;
			break;
		case Settings.language:
			if(LocalizationDictionary.language != Language.English)
				LocalizationDictionary.language = (Language)(LocalizationDictionary.language - 1);
			else
				LocalizationDictionary.language = (Language)(Enum.GetValues(typeof(Language)).Length - 1);
			// With noJapanese set, Japanese is replaced by the value at Length - 2.
			if(LocalizationDictionary.language == Language.Japanese && GameManager.instance.noJapanese)
				LocalizationDictionary.language = (Language)(Enum.GetValues(typeof(Language)).Length - 2);
			// Language and fun are local options: they are saved but never sent to other clients.
			LocalizationDictionary.ChangeLanguage(LocalizationDictionary.language);
			SaveSettings();
			break;
		case Settings.fun:
			if(fun != FunTypes.enabled)
			{
				fun = (FunTypes)(fun - 1);
			}
			else
			{
				fun = (FunTypes)Enum.GetValues(typeof(FunTypes)).Length - 1;
			}
			if(fun == FunTypes.maximum)
				AchievementTracker.CompleteAchievement("mtmd");
			if(fun == FunTypes.kawaii)
				AchievementTracker.CompleteAchievement("unty");
			SaveSettings();
			break;
		case Settings.musicVol:
			// The existing comment covers the lower clamp; Right only snaps to exactly 1 once the
			// value is already at or above 1.
			MenuObject.cooldownTimer = 0f;
			// Steps of 0.1 stop at 0, also from a value between two steps (a slider's or float drift).
			if(musicVolume > 0)
				musicVolume = Mathf.Max(musicVolume - 0.1f, 0);
			else
				musicVolume = 0;
			MusicManager.SetVolume(musicVolume);
			SaveSettings();
			break;
		case Settings.sfxVol:
			MenuObject.cooldownTimer = 0f;
			if(sfxVolume > 0)
				sfxVolume = Mathf.Max(sfxVolume - 0.1f, 0);
			else
				sfxVolume = 0;
			SoundManager.sfxVol = sfxVolume;
			SaveSettings();
			break;
		case Settings.voicesVol:
			MenuObject.cooldownTimer = 0f;
			if(voicesVolume > 0)
				voicesVolume = Mathf.Max(voicesVolume - 0.1f, 0);
			else
				voicesVolume = 0;
			SoundManager.playerVol = voicesVolume;
			SaveSettings();
			break;
		case Settings.resolution:
			// Display options go straight to QualityControl and are neither shared nor saved here.
			QualityControl.ModResolution(-1);
			break;
		case Settings.vsync:
			QualityControl.ToggleVSync();
			break;
		case Settings.fullscreen:
			QualityControl.ToggleFullScreen();
			break;
		case Settings.quality:
			QualityControl.ModQuality(-1);
			break;
		case Settings.controlsPlayer:
			controlsPlayer--;
			if(controlsPlayer == -1)
				controlsPlayer = 8;
			break;
		case Settings.controlsType:
			controlsType = !controlsType;
			break;
		case Settings.controls:
			// Left and Right walk through (player, type) pairs: from player 3 with true, Left
			// gives player 3 with false, then player 2 with true; Right from player 3 with false
			// gives player 3 with true, then player 4 with false.
			if(controlsType == false)
			{
				controlsPlayer--;
				if(controlsPlayer == -1)
					controlsPlayer = 8;
			}
			controlsType = !controlsType;
			break;
		}

		if(needsToUpdate)
			PhotonView.Get(this).RPC("UpdateSettings", PhotonTargets.Others, (int)difficulty, rounds, (int)music, (int)powerups, (int)palette);
	}

	protected override void Right ()
	{
		bool needsToUpdate = false;
		switch(setThis)
		{
		case Settings.difficulty:
			if(difficulty != ((LevelDifficulty)Enum.GetValues(typeof(LevelDifficulty)).Length - 1))
			{
				difficulty = (LevelDifficulty)(difficulty + 1);
			}
			else
			{
				difficulty = LevelDifficulty.fullRandom;
			}
			needsToUpdate = true;
			break;
		case Settings.rounds:
			if(rounds < 100)
			{
				rounds += 5;
			}
			else
			{
				rounds = 5;
			}
			needsToUpdate = true;
			break;
		case Settings.music:
			do
			{
				if(music != (LevelSongs)Enum.GetValues(typeof(LevelSongs)).Length - 1)
				{
					music = (LevelSongs)(music + 1);
				}
				else
				{
					music = LevelSongs.MainMenuLoop;
				}
			}
			while(!UnlockTracker.GetUnlocked("MUS_" + music.ToString()));
			if(justPlaySomeMusic == false)
				needsToUpdate = true;
			else
				alreadyPlayingTheSong = false;
			break;
		case Settings.powerups:
			if(powerups != (PowerupPackageTypes)Enum.GetValues(typeof(PowerupPackageTypes)).Length - 1)
			{
				powerups = (PowerupPackageTypes)(powerups + 1);
			}
			else
			{
				powerups = PowerupPackageTypes.allPowerups;
			}
			needsToUpdate = true;
			break;
		case Settings.palette:
			if(palette == ColourPalette.shuffle)
				palette = ColourPalette.standard;
			else if(palette == ColourPalette.space)
				palette = ColourPalette.shuffle;
			else if(palette == ColourPalette.nightmare)
				palette = ColourPalette.space;
			else
				palette = (ColourPalette)(palette + 1);
			if(palette == ColourPalette.space && NetworkManager.instance == null && !UnlockTracker.dlcs.Contains(DownloadableContent.spaceAdventure))
				palette = ColourPalette.shuffle;
			needsToUpdate = true;
			break;
		case Settings.language:
			if(LocalizationDictionary.language != (Language)Enum.GetValues(typeof(Language)).Length - 1)
				LocalizationDictionary.language = (Language)(LocalizationDictionary.language + 1);
			else
				LocalizationDictionary.language = Language.English;
			if(LocalizationDictionary.language == Language.Japanese && GameManager.instance.noJapanese)
				LocalizationDictionary.language = Language.English;
			LocalizationDictionary.ChangeLanguage(LocalizationDictionary.language);
			SaveSettings();
			break;
		case Settings.fun:
			if(fun != (FunTypes)Enum.GetValues(typeof(FunTypes)).Length - 1)
			{
				fun = (FunTypes)(fun + 1);
			}
			else
			{
				fun = FunTypes.enabled;
			}
			if(fun == FunTypes.maximum)
				AchievementTracker.CompleteAchievement("mtmd");
			if(fun == FunTypes.kawaii)
				AchievementTracker.CompleteAchievement("unty");
			SaveSettings();
			break;
		case Settings.musicVol:
			MenuObject.cooldownTimer = 0f;
			if(musicVolume < 1)
				musicVolume += 0.1f;
			else
				musicVolume = 1;
			MusicManager.SetVolume(musicVolume);
			SaveSettings();
			break;
		case Settings.sfxVol:
			MenuObject.cooldownTimer = 0f;
			if(sfxVolume < 1)
				sfxVolume += 0.1f;
			else
				sfxVolume = 1;
			SoundManager.sfxVol = sfxVolume;
			SaveSettings();
			break;
		case Settings.voicesVol:
			MenuObject.cooldownTimer = 0f;
			if(voicesVolume < 1)
				voicesVolume += 0.1f;
			else
				voicesVolume = 1;
			SoundManager.playerVol = voicesVolume;
			SaveSettings();
			break;
		case Settings.resolution:
			QualityControl.ModResolution(1);
			break;
		case Settings.vsync:
			QualityControl.ToggleVSync();
			break;
		case Settings.fullscreen:
			QualityControl.ToggleFullScreen();
			break;
		case Settings.quality:
			QualityControl.ModQuality(1);
			break;
		case Settings.controlsPlayer:
			controlsPlayer++;
			if(controlsPlayer == 9)
				controlsPlayer = 0;
			break;
		case Settings.controlsType:
			controlsType = !controlsType;
			break;
		case Settings.controls:
			if(controlsType == true)
			{
				controlsPlayer++;
				if(controlsPlayer == 9)
					controlsPlayer = 0;
			}
			controlsType = !controlsType;
			break;
		}

		if(needsToUpdate)
			PhotonView.Get(this).RPC("UpdateSettings", PhotonTargets.Others, (int)difficulty, rounds, (int)music, (int)powerups, (int)palette);
	}

	protected override void Up ()
	{
		// Only the second music row reacts, and its changes are never shared.
		if(setThis == Settings.music2)
		{
			do
			{
				if(music != LevelSongs.MainMenuLoop)
				{
					music = (LevelSongs)(music - 1);
				}
				else
				{
					music = ((LevelSongs)Enum.GetValues(typeof(LevelSongs)).Length) - 1;
				}
			}
			while(!UnlockTracker.GetUnlocked("MUS_" + music.ToString()));
			if(justPlaySomeMusic)
				alreadyPlayingTheSong = false;
		}
	}

	protected override void Down ()
	{
		if(setThis == Settings.music2)
		{
			do
			{
				if(music != (LevelSongs)Enum.GetValues(typeof(LevelSongs)).Length - 1)
				{
					music = (LevelSongs)(music + 1);
				}
				else
				{
					music = LevelSongs.MainMenuLoop;
				}
			}
			while(!UnlockTracker.GetUnlocked("MUS_" + music.ToString()));
			if(justPlaySomeMusic)
				alreadyPlayingTheSong = false;
		}
	}

	/// <summary>
	/// Used by touch sliders; the value is applied as given and is not saved here.
	/// </summary>
	public void ForceVolume(float newValue)
	{
		switch(setThis)
		{
		case Settings.musicVol:
			musicVolume = newValue;
			MusicManager.SetVolume(musicVolume);
			break;
		case Settings.sfxVol:
			sfxVolume = newValue;
			SoundManager.sfxVol = sfxVolume;
			break;
		case Settings.voicesVol:
			voicesVolume = newValue;
			SoundManager.playerVol = voicesVolume;
			break;
		}
	}

	public float GetVolume()
	{
		switch(setThis)
		{
		case Settings.musicVol:
			return(musicVolume);
		case Settings.sfxVol:
			return(sfxVolume);
		case Settings.voicesVol:
			return(voicesVolume);
		}
		// Rows that are not volume rows report full volume.
		return 1.0f;
	}

	/// <summary>
	/// Match settings are not part of the save.
	/// </summary>
	void SaveSettings()	//Only call when the setting is changed, not on menu startup
	{
		SaveManager.saveFile.optionsSaved = true;
		SaveManager.saveFile.language = (int)LocalizationDictionary.language;
		SaveManager.saveFile.fun = (int)fun;
		SaveManager.saveFile.musicVolume = musicVolume;
		SaveManager.saveFile.sfxVolume = sfxVolume;
		SaveManager.saveFile.voicesVolume = voicesVolume;
		SaveManager.saveWhenAble = true;
		SaveManager.prioritySave = true;
		SaveManager.FileSave();
	}

	[RPC]
	private void UpdateSettings(int newDifficulty, int newRounds, int newMusic, int newPowerups, int newPalette)
	{
		// Any round count outside 5 to 100, or any value missing from its enum, drops the whole
		// update.
		if(newRounds < 5 || newRounds > 100
		   || !Enum.IsDefined(typeof(LevelDifficulty), newDifficulty)
		   || !Enum.IsDefined(typeof(LevelSongs), newMusic)
		   || !Enum.IsDefined(typeof(PowerupPackageTypes), newPowerups)
		   || !Enum.IsDefined(typeof(ColourPalette), newPalette))
			return;

		difficulty = (LevelDifficulty)newDifficulty;
		rounds = newRounds;
		music = (LevelSongs)newMusic;
		powerups = (PowerupPackageTypes)newPowerups;
		palette = (ColourPalette)newPalette;

		// Only non-master clients apply the values to the GameManager here; the master only stores
		// them.
		if(NetworkManager.instance != null && !PhotonNetwork.isMasterClient)	//Otherwise the current music might be updated too soon
		{
			gameManager.currentMusic = music.ToString();
			gameManager.levelDifficulty = difficulty;
			gameManager.powerupPackage = powerups;
			if(palette == ColourPalette.shuffle)
				gameManager.shufflePalettes = true;
			else
			{
				gameManager.shufflePalettes = false;
				gameManager.SetPalette(palette);
			}
		}
	}

	/// <summary>
	/// Uses different values from AtStart (fullRandom, 5 rounds) and does not send them to other
	/// clients.
	/// </summary>
	public static void RestartSettings()
	{
		difficulty = LevelDifficulty.fullRandom;
		rounds = 5;
		music = LevelSongs.MainLoop;
		powerups = PowerupPackageTypes.allPowerups;
		palette = ColourPalette.standard;
	}
	
	private static void CreatePlayList()
	{

	}
}
