/*
 * Builds every scene of the example in code and registers them with EngineHost in build order, so
 * each index matches the constants below. The menu scene creates the game manager object, whose
 * summary says it is kept across loads, so later scenes can rely on GameManager.instance.
 * Transition and other prefab-like objects go through EngineHost.BuildAsset, while scene objects
 * are created directly. Small helpers (Child, Text, Skeleton, Item, Slot, Controller, PlatformAt,
 * Panel) build the recurring pieces and set the fields the game's components read.
 */
using UnityEngine;

/// <summary>The engine's part: the project's assets, the scene list, and each scene's objects built in code.</summary>
public static class Scenes {
	/// <summary>
	/// Register relies on these values: RunLevel is registered eleventh, so it gets index 10 only
	/// because seven placeholders fill indices 3 to 9.
	/// </summary>
	public const int MenuScene = 0, LoadingScene = 1, CharacterSelectScene = 2, RunLevelScene = 10;

	/// <summary>The transition screen that GameManager.transition and MenuObject.transition instantiate: a root
	/// (kept across loads) with the LevelTransition on a child.</summary>
	public static GameObject Transition() {
		return EngineHost.BuildAsset(() => {
			GameObject root = new GameObject("Transition");
			GameObject screen = Child("Screen", root);
			screen.AddComponent<MeshRenderer>();
			LevelTransition transition = screen.AddComponent<LevelTransition>();
			transition.transitionText = Text("Text", screen, "");
			transition.transitionLocalization = transition.transitionText.GetComponent<LocalizedText>();
			transition.colourmasterLocalization = Text("ColourmasterText", screen, "").GetComponent<LocalizedText>();
			transition.hueObject = Skeleton("HueSprite", screen, false);
			transition.valObject = Skeleton("ValSprite", screen, true);
			// The skull, colour master and run team pieces start hidden; only the screen's own
			// renderer is on at first.
			transition.skull = Child("Skull", screen);
			transition.skull.AddComponent<SpriteRenderer>().enabled = false;
			transition.skull.AddComponent<Animator>().enabled = false;
			transition.colourmaster = Child("Colourmaster", screen);
			transition.colourmaster.AddComponent<MeshRenderer>().enabled = false;
			transition.runteam = Child("RunTeam", screen);
			transition.runteam.AddComponent<MeshRenderer>().enabled = false;
			transition.GMP1 = Child("GMP1", screen).AddComponent<SpriteRenderer>();
			transition.GMP2 = Child("GMP2", screen).AddComponent<SpriteRenderer>();
			//one picture per game mode (0 adventure to 5 bowhemoth, 6 space adventure)
			string[] modes = { "Adventure", "Run", "King", "Arena", "Colourmaster", "Bowhemoth", "Space" };
			// The array index is the game mode number, so mode 1 (the start item's gameMode) maps
			// to "GameModes/RunTitle" and "GameModes/RunRules".
			transition.GMP1SpriteStrings = System.Array.ConvertAll(modes, m => "GameModes/" + m + "Title");
			transition.GMP2SpriteStrings = System.Array.ConvertAll(modes, m => "GameModes/" + m + "Rules");
			return root;
		});
	}

	/// <summary>"_GameManager", kept across loads, with the managers that callers fetch from it.</summary>
	public static GameObject GameManagerObject() {
		GameObject go = new GameObject("_GameManager");
		go.AddComponent<PhotonView>();
		go.AddComponent<GameSettings>();
		GameManager gameManager = go.AddComponent<GameManager>();
		gameManager.transition = Transition();
		// Both point back to scene 0, so finishing a run or its victory screen returns to the
		// menu.
		gameManager.menuNumber = MenuScene;
		gameManager.victoryScreenNumber = MenuScene;
		gameManager.randomRunEasyLow = RunLevelScene;
		// RunLevel is the only real level, so every run pick, easy or not, lands on scene 10.
		gameManager.runLevels = new int[] { RunLevelScene };
		gameManager.easyRunLevels = new int[] { RunLevelScene };
		CostumesManager costumes = go.AddComponent<CostumesManager>();
		//a dash trail per colour, the colour master's (9) included
		costumes.trails = new GameObject[10];
		for (int i = 0; i < costumes.trails.Length; i++) {
			// Each slot builds its own asset, so the ten trails are separate objects, not one
			// shared one.
			costumes.trails[i] = EngineHost.BuildAsset(() => {
				GameObject trail = new GameObject("Trail");
				trail.AddComponent<ParticleSystem>();
				trail.AddComponent<ParticleDeath>();
				return trail;
			});
		}
		go.AddComponent<PlayerSpawner>().playerObject = Resources.Load<GameObject>("Prefabs/Player");
		go.AddComponent<AchievementViewer>();
		go.AddComponent<AudioSource>();
		return go;
	}

	/// <summary>The project's assets and the scene list in build order. The game's menus fill scenes 0 to 9 and
	/// PlayerSpawner spawns only past 9, so the slots this example has no menu for stay empty.</summary>
	public static void Register() {
		ProjectAssets.Register();
		EngineHost.RegisterScene("Menu", Menu);
		EngineHost.RegisterScene("Loading", Loading);
		EngineHost.RegisterScene("MenuCharacterSelect", CharacterSelectScreen);
		// i runs from 3 to 9, so seven empty scenes keep RunLevel at index RunLevelScene.
		for (int i = 3; i < RunLevelScene; i++) {
			EngineHost.RegisterScene("Unused" + i, () => { });
		}
		EngineHost.RegisterScene("RunLevel", RunLevel);
	}

	public static void Menu() {
		// Runs every time scene 0 loads, including returns from a run.
		GameManagerObject();
		MainCamera(Vector3.zero);
		MenuObjectRunbow play = Item<MenuObjectRunbow>("play", 1);
		// The play item is the first selection; down and up link it to quit, so the arrow keys
		// move between the two.
		play.selected = true;
		play.playList = new int[] { CharacterSelectScene };
		MenuObjectExit quit = Item<MenuObjectExit>("quit", -1);
		play.down = quit.gameObject;
		quit.up = play.gameObject;
	}

	public static void Loading() {
		MainCamera(Vector3.zero);
		Text("LoadingText", null, "loading");
	}

	/// <summary>Four slots (the keyboard plays slot 1) and the start item, which asks CostumesManager to start a
	/// run of three random run levels once everyone who joined is ready.</summary>
	public static void CharacterSelectScreen() {
		MainCamera(Vector3.zero);
		// Slots land at x = -6, -2, 2 and 6, four units apart.
		for (int slot = 0; slot < 4; slot++) {
			Slot(slot);
		}
		MenuObjectRunbow start = Item<MenuObjectRunbow>("start", -4);
		// Start is the only menu item here, so it begins selected and the z key (menu next)
		// activates it.
		start.selected = true;
		start.request = true;
		start.createPlayList = true;
		start.gameMode = 1;
		// Three entries, one per level of the run; each -1 leaves that level to be picked when the
		// list is created.
		start.playList = new int[] { -1, -1, -1 };
	}

	public static void RunLevel() {
		MainCamera(new Vector3(0, 4, -20));
		GameObject levelObject = new GameObject("_LevelManager");
		LevelManager level = levelObject.AddComponent<LevelManager>();
		level.levelName = "run";
		level.lastStandingWins = true;
		level.transition = Transition();
		// The backplane asset has a 12 s lifetime, which BackPlane reads in Start, so copies
		// spawned from it disappear after 12 s.
		level.backplane = EngineHost.BuildAsset(() => Panel(0, 12f));
		levelObject.AddComponent<PowerupsController>();
		new GameObject("StartingGrid").AddComponent<StartingGrid>();
		for (int i = 0; i < 4; i++) {
			GameObject spawn = new GameObject("Spawnpoint");
			spawn.tag = "Spawnpoint";
			// The four spawn points sit at x = -6, -4, -2 and 0, just above the ground's top face
			// at y = 0.
			spawn.transform.position = new Vector3(-6 + i * 2, 1.5f, 0);
		}
		// Centred at x = 90 and 200 wide, the ground runs from -10 to 190, past the last panel's
		// end at 150.
		PlatformAt("Ground", new Vector3(90, -0.5f, 0), new Vector3(200, 1, 1), false);
		PlatformAt("Step1", new Vector3(10, 3, 0), new Vector3(6, 0.5f, 1), true);
		PlatformAt("Step2", new Vector3(20, 5, 0), new Vector3(6, 0.5f, 1), true);
		for (int i = 0; i < 3; i++) {
			// Panels of colour 0, 1 and 2 sit at x = 0, 60 and 120; with 60-wide colliders they
			// tile -30 to 150 with no gap. A lifetime of 0 keeps them for the whole level.
			Panel(i, 0).transform.position = new Vector3(i * 60, 4, 21);
		}
	}

	static GameObject Child(string name, GameObject parent) {
		GameObject child = new GameObject(name);
		// With a null parent the object stays at the scene root.
		if (parent != null) {
			child.transform.parent = parent.transform;
		}
		return child;
	}

	static TextMesh Text(string name, GameObject parent, string text) {
		TextMesh mesh = Child(name, parent).AddComponent<TextMesh>();
		mesh.text = text;
		// Every text gets a LocalizedText, which Transition then fetches with GetComponent.
		mesh.gameObject.AddComponent<LocalizedText>();
		return mesh;
	}

	//a character's skeleton with the animations AnimationSetter plays
	static GameObject Skeleton(string name, GameObject parent, bool female) {
		GameObject skeleton = Child(name, parent);
		skeleton.AddComponent<MeshRenderer>();
		SkeletonAnimation animation = skeleton.AddComponent<SkeletonAnimation>();
		// The first list is empty and the second holds every PlayerAnimations name, so each enum
		// value has an animation by that name.
		animation.skeletonData = new Spine.SkeletonData(new string[0], System.Enum.GetNames(typeof(PlayerAnimations)));
		animation.loop = true;
		skeleton.AddComponent<Animator>();
		skeleton.AddComponent<AnimationSetter>().female = female;
		return skeleton;
	}

	static void MainCamera(Vector3 position) {
		GameObject camera = new GameObject("Main Camera");
		// The tag is what lets Camera.main find it.
		camera.tag = "MainCamera";
		camera.transform.position = position;
		camera.AddComponent<Camera>();
		camera.AddComponent<ClickCheck>();
	}

	//a menu item with its label, activated by the menu's next button
	static T Item<T>(string label, float y) where T : MenuObject {
		// The label serves as both the object name and its displayed text.
		T item = Text(label, null, label).gameObject.AddComponent<T>();
		item.transform.position = new Vector3(0, y, 0);
		item.activateWithMenuNext = true;
		return item;
	}

	static void Slot(int playerNum) {
		GameObject slot = new GameObject("Slot" + (playerNum + 1));
		slot.transform.position = new Vector3(-6 + playerNum * 4, 0, 0);
		slot.AddComponent<PhotonView>();
		CharacterSelect select = slot.AddComponent<CharacterSelect>();
		select.playerNum = playerNum;
		select.countdownTime = 0.25f;
		select.controllerAnimationTime = 0.5f;
		Skeleton("SpriteHue", slot, false);
		Skeleton("SpriteVal", slot, true);
		select.nameText = Text("Name", slot, "");
		// Name sits under the slot, so ColoredObject.GoColor finds this CharacterSelect in its
		// parents and takes that slot's colour.
		select.nameText.gameObject.AddComponent<ColoredObject>();
		select.readySign = Text("ReadySign", slot, "").gameObject;
		select.controllerAppearance = new ControllerAppearance[] { Controller("Controller", slot) };
		select.animatedController = Controller("AnimatedController", slot).gameObject;
		GameObject hands = Child("Hands", select.animatedController);
		hands.AddComponent<SpriteRenderer>().enabled = false;
		hands.AddComponent<Animator>();
	}

	static ControllerAppearance Controller(string name, GameObject parent) {
		ControllerAppearance appearance = Child(name, parent).AddComponent<ControllerAppearance>();
		appearance.controller = Child("Icon", appearance.gameObject).AddComponent<SpriteRenderer>();
		appearance.channel = Child("Channel", appearance.gameObject).AddComponent<SpriteRenderer>();
		// Two controller icons, then eight channel sprites loaded as Channel1 to Channel8.
		appearance.controllerSprites = new Sprite[] { Resources.Load<Sprite>("Controllers/Keyboard"), Resources.Load<Sprite>("Controllers/Pad") };
		appearance.channelSprites = new Sprite[8];
		for (int i = 0; i < 8; i++) {
			appearance.channelSprites[i] = Resources.Load<Sprite>("Controllers/Channel" + (i + 1));
		}
		return appearance;
	}

	static void PlatformAt(string name, Vector3 position, Vector3 size, bool colored) {
		GameObject platform = new GameObject(name);
		platform.tag = "Platform";
		platform.layer = LayerMask.NameToLayer("Platform");
		platform.transform.position = position;
		platform.AddComponent<SpriteRenderer>();
		platform.AddComponent<BoxCollider>().size = size;
		// Coloured platforms here are the steps; the ground is never coloured.
		platform.AddComponent<Platform>().isColored = colored;
	}

	//a background panel: coloured platforms in front of a panel of their colour let players through
	static GameObject Panel(int colour, float lifetime) {
		GameObject panel = new GameObject("BackPlane");
		panel.tag = "Backplane";
		panel.layer = LayerMask.NameToLayer("BackPlane");
		panel.AddComponent<SpriteRenderer>();
		panel.AddComponent<BoxCollider>().size = new Vector3(60, 40, 40);
		panel.AddComponent<Animator>();
		// BackPlane.Start colours the panel through GameManager.instance, so a GameManager must
		// already exist when a panel starts.
		BackPlane backPlane = panel.AddComponent<BackPlane>();
		backPlane.backNumber = colour;
		backPlane.lifetime = lifetime;
		return panel;
	}
}
