/*
 * Drives menu screens with key taps. Each test builds menu objects inside EngineHost.Build and
 * links them through their down, right and next fields. It lets the menu Settle, then taps
 * directions, Next and Back and checks the static settings, the game manager, the save file and
 * what is shown. Column and Gallery build the two layouts used more than once: a linked column of
 * setting rows, and a gallery viewer with a thumbnail per item. Two tests restart the engine, set
 * statics back by hand and rebuild the manager from a new SaveFile, so values that return come
 * from saved data.
 */
using System.Linq;
using Steamworks;
using UnityEngine;
using Xunit;

public class MenuScreensTests : MenuWorld {
	// A settings screen: one row per setting, linked downwards, the first selected.
	static MenuObjectSettings[] Column(params Settings[] settings) {
		// Each row goes on a new object with a PhotonView, named after its setting.
		MenuObjectSettings[] rows = settings.Select(s => Make<PhotonView>(s.ToString()).gameObject.AddComponent<MenuObjectSettings>()).ToArray();
		for (int i = 0; i < rows.Length; i++) {
			rows[i].setThis = settings[i];
			// Only down links are set; each row points to the next, and the last points nowhere.
			if (i > 0) rows[i - 1].down = rows[i].gameObject;
		}
		// At least one setting is needed, as rows[0] is indexed.
		rows[0].selected = true;
		return rows;
	}

	[Fact]
	public void MatchSettingsStepWithinTheirRangesAndThePlayListItemStartsTheGame() {
		Scenes.Register();
		GameManager manager = Manager();
		manager.gameMode = 1;
		EngineHost.Build(() => {
			MenuObjectSettings[] rows = Column(Settings.rounds, Settings.difficulty, Settings.palette, Settings.music, Settings.powerups, Settings.playList);
			MenuObjectRunbow start = Make<MenuObjectRunbow>("Start");
			// The one-entry playList is repeated per round: with 5 rounds the game gets five -1
			// entries.
			start.createPlayList = start.useGameSettings = true; start.playList = new[] { -1 };
			// Next on the play list row hands over to the start item.
			rows[5].activateWithMenuNext = true; rows[5].activateAfterMe = start;
		});
		Settle();
		Tap(Left, Left);
		Assert.Equal(100, MenuObjectSettings.rounds);
		Tap(Right);
		// Two Lefts land on 100 and one Right from there on 5, so the rounds range wraps at 100.
		Assert.Equal(5, MenuObjectSettings.rounds);
		Tap(Down, Right, Down, Left);
		Assert.Equal(LevelDifficulty.easy, MenuObjectSettings.difficulty);
		Assert.Equal(ColourPalette.nightmare, MenuObjectSettings.palette); // space is for its downloadable content
		Tap(Left, Down, Left, Down, Right);
		Assert.Equal(PowerupPackageTypes.allPowerups, MenuObjectSettings.powerups);
		// The static settings change as keys are pressed, but the manager keeps fullRandom until
		// the game is started.
		Assert.Equal(LevelDifficulty.fullRandom, manager.levelDifficulty);
		// Down to the play list row, then Next starts the game and copies the settings into the
		// manager.
		Tap(Down, Next);
		Assert.Equal(new[] { -1, -1, -1, -1, -1 }, MenuObjectSettings.playList);
		Assert.Equal(LevelDifficulty.easy, manager.levelDifficulty);
		Assert.Equal("MainMenuLoop", manager.currentMusic);
		Assert.False(manager.shufflePalettes);
		// The later Left on the palette row moved it from nightmare to waterfall, whose colours
		// the manager now uses.
		Assert.Same(manager.colourPalettes[(int)ColourPalette.waterfall].colours, manager.colorSet);
		Assert.True(manager.IsAGameRunning() && LevelTransition.instance);
	}

	[Fact]
	public void OptionsChangeWithTheKeysAndComeBackFromTheSaveFile() {
		EngineHost.Build(() => {
			Scenes.GameManagerObject();
			MenuObject apply = Make<MenuObject>("Apply");
			apply.activateWithMenuNext = apply.applyQualitySettings = true;
			// Rows in order: language, fun, music, sfx, voices, resolution, vsync, with Apply
			// below vsync.
			Column(Settings.language, Settings.fun, Settings.musicVol, Settings.sfxVol, Settings.voicesVol, Settings.resolution, Settings.vsync)[6].down = apply.gameObject;
		});
		QualityControl.Init(); // a new save: the largest resolution, vsync on
		Settle();
		Tap(Right);
		Assert.Equal(Language.Japanese, LocalizationDictionary.language);
		Tap(Down, Right, Down, Left);
		Assert.Equal(0.9f, MusicManager.GetVolume(), 3);
		Tap(Down, Left, Left, Down, Right);
		Assert.Equal(0.8f, SoundManager.sfxVol, 3);
		Assert.Equal(1f, SoundManager.playerVol, 3);
		Tap(Down, Left, Down, Right);
		// The resolution and vsync rows have moved, but the screen is unchanged until Apply.
		Assert.Equal(1920, Screen.width);
		Tap(Down, Next);
		// Apply sets the chosen 1600-wide resolution and turns vsync off.
		Assert.Equal(1600, Screen.width);
		Assert.Equal(0, QualitySettings.vSyncCount);

		// Start-up again: the save file brings the options back.
		EngineHost.Reset();
		SaveManager.saveFile = new SaveManager.SaveFile();
		// These statics are set to other values by hand, so the values below can only come back
		// from the save file.
		LocalizationDictionary.language = Language.English;
		MenuObjectSettings.fun = FunTypes.enabled;
		MusicManager.SetVolume(SoundManager.sfxVol = 1);
		ProjectAssets.Register();
		Manager();
		Assert.Equal(Language.Japanese, LocalizationDictionary.language);
		Assert.Equal(FunTypes.maximum, MenuObjectSettings.fun);
		Assert.Equal(0.9f, MusicManager.GetVolume(), 3);
		Assert.Equal(0.8f, SoundManager.sfxVol, 3);
		// The resolution is saved as an index, 1 here, and vsync as a flag.
		Assert.Equal(1, SaveManager.saveFile.resolution);
		Assert.False(SaveManager.saveFile.vSync);
	}

	[Fact]
	public void LeavingWithScreenSettingsUnappliedRestoresThem() {
		EngineHost.Build(() => {
			Scenes.GameManagerObject();
			MenuObject leave = Make<MenuObject>("Leave");
			leave.restoreQualitySettings = true; leave.next = Make<MenuObject>("Options").gameObject;
			Column(Settings.resolution)[0].down = leave.gameObject;
		});
		QualityControl.Init();
		Settle();
		Tap(Left);
		// Left chooses 1600x900 at once.
		Assert.Equal("1600x900", QualityControl.GetResolution());
		Tap(Down, Next);
		// Leaving through an item with restoreQualitySettings brings back the resolution Init set.
		Assert.Equal("1920x1080", QualityControl.GetResolution());
	}

	[Fact]
	public void AModeItemStartsTheModesPlayListThroughOneTransition() {
		Scenes.Register();
		GameManager manager = Manager();
		EngineHost.Build(() => {
			MenuObjectRunbow run = Make<MenuObjectRunbow>("Run");
			run.selected = run.activateWithMenuNext = run.createPlayList = true;
			run.gameMode = 1; run.playList = new[] { -1, -1, -1 };
		});
		Settle();
		// Read first, so the check is on a rise of exactly one.
		int transitions = StatTracker.GetStat("numCompleteAll");
		Tap(Next);
		Assert.Equal(1, manager.gameMode);
		Assert.True(manager.IsAGameRunning());
		Until(() => Application.loadedLevel == Scenes.RunLevelScene);
		// One Next leads to one transition, counted once.
		Assert.Equal(transitions + 1, StatTracker.GetStat("numCompleteAll"));
	}

	[Fact]
	public void AModeNeedingContentNotOwnedLeadsToTheStoreButtonWhichOnlyOpensTheStorePage() {
		// Cleared so a request left by another test doesn't count.
		SteamFriends.lastStoreRequest = null;
		MenuObjectEshop shop = null;
		EngineHost.Build(() => {
			MenuObjectRunbow space = Make<MenuObjectRunbow>("SpaceAdventure");
			space.selected = space.activateWithMenuNext = true;
			space.gameMode = -1; space.playList = new[] { -16 }; space.needDlc = DownloadableContent.spaceAdventure;
			space.eShopButton = shop = Make<MenuObjectEshop>("Shop");
			shop.activateWithMenuNext = true;
		});
		Settle();
		Tap(Next);
		// Without the content, Next moves the selection to the store button.
		Assert.True(shop.selected);
		// No transition is made and nothing is asked of the store yet.
		Assert.Empty(Object.FindObjectsOfType<LevelTransition>());
		Assert.Null(SteamFriends.lastStoreRequest);
		Tap(Next);
		Assert.Equal(0u, SteamFriends.lastStoreRequest.Value.m_AppId); // StoreAppId
		// Opening the store page unlocks no content.
		Assert.Empty(UnlockTracker.dlcs);
	}

	// The gallery's viewer with its parts, and a thumbnail leading to it for each item, the first selected.
	static MenuObjectGallery Gallery(out MenuObject[] thumbs, params string[] items) {
		MenuObjectGallery viewer = Make<MenuObjectGallery>("Viewer");
		viewer.mySprite = Make<SpriteRenderer>("Picture");
		viewer.zoomArrows = new[] { Make<SpriteRenderer>("Arrow") };
		// The spare renderer and the label fill several slots each; these tests check none of
		// those slots.
		SpriteRenderer spare = viewer.spriteBackground = Make<SpriteRenderer>("Spare");
		viewer.characterBackgrounds = new[] { spare, spare };
		viewer.characterStates = new[] { spare, spare, spare };
		viewer.myVideo = Make<AudioSource>("Video").gameObject.AddComponent<MeshRenderer>();
		viewer.myHue = Make<SkeletonAnimation>("Hue").gameObject;
		viewer.myVal = Make<SkeletonAnimation>("Val").gameObject;
		viewer.myHue.AddComponent<MeshRenderer>();
		viewer.myVal.AddComponent<MeshRenderer>();
		LocalizedText label = viewer.characterName = Text("Label");
		viewer.gameName = new[] { label, label, label };
		viewer.descriptionText = label.gameObject;
		thumbs = items.Select(item => {
			MenuObject thumb = Make<MenuObject>(item);
			// Each thumbnail names its item and leads to the viewer on Next.
			thumb.galleryItem = item; thumb.next = viewer.gameObject;
			return thumb;
		}).ToArray();
		// items must not be empty, as thumbs[0] is indexed.
		thumbs[0].selected = true;
		return viewer;
	}

	[Fact]
	public void TheGalleryShowsUnlockedPicturesBrowsesPastLockedOnesZoomsAndGoesBack() {
		Camera camera = null;
		MenuObjectGallery viewer = null;
		MenuObject[] thumbs = null;
		MenuObjectTouchscreen zoom = null;
		EngineHost.Build(() => {
			camera = MouseCamera();
			viewer = Gallery(out thumbs, "ART_One", "ART_Two", "ART_Three");
			thumbs[0].right = thumbs[1].gameObject; thumbs[1].right = thumbs[2].gameObject;
			thumbs[2].gallerySize = 2; thumbs[2].galleryZoom = 1.5f;
			zoom = Make<BoxCollider>("ZoomButton").gameObject.AddComponent<MenuObjectTouchscreen>();
			zoom.screen = MenuObjectTouchScenes.GalleryArt; zoom.menuObject = viewer;
		});
		UnlockTracker.SetUnlocked("ART_One");
		UnlockTracker.SetUnlocked("ART_Three");
		Settle();
		Tap(Next);
		Assert.True(viewer.selected && viewer.mySprite.enabled);
		// The sprite shown is named for the item without its ART_ prefix.
		Assert.Equal("One", viewer.mySprite.sprite.name);
		Tap(Right);
		// Right skips the locked second item.
		Assert.Equal("Three", viewer.mySprite.sprite.name);
		// The picture's scale is the thumbnail's gallerySize of 2.
		Assert.Equal(2f, viewer.mySprite.transform.localScale.x);
		Click(camera, zoom);
		Assert.Equal(6f, viewer.mySprite.transform.localScale.x, 3);
		Assert.True(viewer.zoomArrows[0].enabled);
		EngineHost.SetMouse(Vector3.zero); // off the zoom button, whose hover would take the selection back
		Tap(Next);
		// Next while zoomed returns to the size of 2.
		Assert.Equal(2f, viewer.mySprite.transform.localScale.x);
		Tap(Back);
		// Back returns to the thumbnail of the picture last shown, not the one first opened.
		Assert.True(thumbs[2].selected && !viewer.selected);
		Assert.False(viewer.mySprite.enabled);
	}

	[Fact]
	public void AfterBackFromAZoomedPictureAnAnimaticStillBrowsesToItsNeighbour() {
		MenuObjectGallery viewer = null;
		MenuObject[] thumbs = null;
		EngineHost.Build(() => {
			viewer = Gallery(out thumbs, "ART_One", "ANIM_BowhemothEnd", "ART_Two");
			thumbs[0].right = thumbs[1].gameObject; thumbs[1].right = thumbs[2].gameObject;
			thumbs[0].galleryZoom = 1.5f;
		});
		foreach (MenuObject thumb in thumbs) UnlockTracker.SetUnlocked(thumb.galleryItem);
		Settle();
		// Next opens One, Next zooms it, Back leaves to the thumbnails, Right goes to the
		// animatic, Next plays it, and Right browses on from it.
		Tap(Next, Next, Back, Right, Next, Right);
		Assert.True(viewer.mySprite.enabled);
		Assert.Equal("Two", viewer.mySprite.sprite.name);
	}

	[Fact]
	public void AnAnimaticPlaysForItsTimeWithTheMusicMutedThenCloses() {
		MenuObjectGallery viewer = null;
		MenuObject[] thumbs = null;
		EngineHost.Build(() => viewer = Gallery(out thumbs, "ANIM_BowhemothEnd"));
		UnlockTracker.SetUnlocked("ANIM_BowhemothEnd");
		Settle();
		Tap(Next);
		// Opening the animatic makes a clone of its object and mutes the music.
		Assert.True(viewer.selected && GameObject.Find("BowhemothEnd(Clone)"));
		Assert.Equal(0f, MusicManager.GetVolume());
		EngineHost.Run(3.5f);
		Assert.True(viewer.selected && GameObject.Find("BowhemothEnd(Clone)"));
		EngineHost.Run(0.5f);
		// It closes between 3.5 and 4 seconds in, handing the selection back to the thumbnail.
		Assert.True(thumbs[0].selected && !viewer.selected);
		Assert.Null(GameObject.Find("BowhemothEnd(Clone)"));
		Assert.Equal(1f, MusicManager.GetVolume());
	}

	[Fact]
	public void ARebindingRowTakesTheNextKeyAndItsLookFollowsItsState() {
		MenuObjectSettings.controlsPlayer = 0;
		// Player 0's bindings are the ones shown and changed here.
		MenuObjectSettings.controlsType = false;
		MenuObjectControls row = null;
		MenuObject below = null;
		SpriteRenderer look = null;
		EngineHost.Build(() => {
			Scenes.GameManagerObject();
			MouseCamera();
			// BoxEsc's renderer is what the assertion after Next checks.
			Make<SpriteRenderer>("BoxEsc");
			Make<SpriteRenderer>("IconEsc");
			row = Make<MenuObjectControls>("JumpRow");
			row.selected = row.activateWithMenuNext = true; row.setControl = ControlTypes.Jump;
			row.nameObject = Text("JumpKey");
			row.unbindText = Make<TextMesh>("Unbound");
			row.unbindSprite = Make<SpriteRenderer>("UnboundIcon");
			row.down = (below = Make<MenuObject>("Below")).gameObject;
			look = Make<SpriteRenderer>("RowLook");
			ControlsVisibility visibility = look.gameObject.AddComponent<ControlsVisibility>();
			visibility.menuObjectControls = row;
			// The row looks grey when unselected, white when selected and red while it waits for a
			// key.
			visibility.unselectedColour = Color.grey; visibility.selectedColour = Color.white; visibility.activeColour = Color.red;
		});
		TextMesh key = row.nameObject.GetComponent<TextMesh>();
		Settle();
		Assert.Equal(Color.white, look.color);
		Assert.Equal("z", key.text);
		// Next starts waiting for a key, blocking other input and showing the escape box.
		Tap(Next);
		Assert.Equal(Color.red, look.color);
		Assert.True(CustomInput.blockInputs && GameObject.Find("BoxEsc").GetComponent<Renderer>().enabled);
		Tap(KeyCode.X); // Back's key, taken from Attack
		Assert.Equal((int)KeyCode.X, CustomInput.GetKey(0, CustomInput.InputIndex.Jump));
		// Attack loses X and is left at 0, and the unbound text names it.
		Assert.Equal(0, CustomInput.GetKey(0, CustomInput.InputIndex.Attack));
		Assert.Equal("attack", row.unbindText.text);
		Assert.Equal("x", key.text);
		// Once bound, the selection moves to the row below and input is unblocked.
		Assert.True(below.selected);
		Assert.Equal(Color.grey, look.color);
		Assert.False(CustomInput.blockInputs || InputParser.pause);

		// Start-up again: the save file brings the binding back.
		EngineHost.Reset();
		SaveManager.saveFile = new SaveManager.SaveFile();
		CustomInput.ResetToDefault();
		ProjectAssets.Register();
		Manager();
		// The rebuilt manager reads the X binding back from the save file.
		Assert.Equal((int)KeyCode.X, CustomInput.GetKey(0, CustomInput.InputIndex.Jump));
	}

	[Fact]
	public void TheRemapScreenBindsEachKeyPressedInTurnAndSavesThem() {
		CustomInput.lastWasKeyboard = true;
		ControlsMenu menu = null;
		EngineHost.Build(() => {
			menu = Make<ControlsMenu>("Controls");
			TextMesh[] Labels(string kind) { return Enumerable.Range(0, 8).Select(i => Make<TextMesh>(kind + i)).ToArray(); }
			menu.inputNames = Labels("Name"); menu.keyboardInputs = Labels("Key"); menu.joystickInputs = Labels("Button");
			menu.activeColor = Color.red; menu.inactiveColor = Color.white;
		});
		EngineHost.Frame();
		// Before any remap the labels show the current bindings: uparrow for the first key, button
		// 0 for the fifth button.
		Assert.Equal("uparrow", menu.keyboardInputs[0].text);
		Assert.Equal("button 0", menu.joystickInputs[4].text);
		menu.SetControls();
		// After 0.3 seconds input is blocked and the first name is lit red, waiting for its key.
		EngineHost.Run(0.3f);
		Assert.True(CustomInput.blockInputs);
		Assert.Equal(Color.red, menu.inputNames[0].color);
		KeyCode[] keys = { KeyCode.W, KeyCode.S, KeyCode.A, KeyCode.D, KeyCode.J, KeyCode.K, KeyCode.I };
		// Each key pressed and released binds the next input in turn.
		foreach (KeyCode key in keys) PressAndRelease(key);
		EngineHost.Run(0.3f);
		Assert.Equal(keys.Select(k => (int)k), Enumerable.Range(0, 7).Select(i => CustomInput.GetKey(0, (CustomInput.InputIndex)i)));
		// Only seven keys are pressed, so the eighth input, Start, keeps Return.
		Assert.Equal((int)KeyCode.Return, CustomInput.GetKey(0, CustomInput.InputIndex.Start));
		Assert.Equal("w", menu.keyboardInputs[0].text);
		Assert.Equal(Color.white, menu.inputNames[0].color);
		// The saved codes for player 0 list all eight bindings: the seven keys, then Return.
		Assert.Equal(keys.Append(KeyCode.Return).Select(k => (int)k), SaveManager.saveFile.customInputCodes[0]);
		Assert.False(CustomInput.blockInputs);
	}
}
