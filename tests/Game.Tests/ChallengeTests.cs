/*
 * Tests the challenge map menu by running it through the engine loop. The constructor resets
 * ChallengeMenu's statics and registers the map scene, built by Map, along with a loading scene
 * and two empty target scenes. Each test opens the map with Enter and drives it with key taps and
 * timed runs. It reads results back through Find, Menu and Shown, which look cells and the menu up
 * by name and by type. The save test clears the same statics again before reloading, so the values
 * it checks can only come from the file.
 */
using UnityEngine;
using Xunit;

public class ChallengeTests : World {
	/// <summary>
	/// Static fields outlive each test class instance, so the menu's statics are reset here before
	/// any scene is built.
	/// </summary>
	public ChallengeTests() {
		ChallengeMenu.ClearStatics();
		ChallengeMenu.mainPlayer = 0;
		// Map is registered as the builder of MenuChallenge, so each Enter and each return from
		// Level rebuilds all 144 cells with only (0,0) unlocked. Unlocks seen after a return must
		// therefore be applied by the menu on top of what Map builds.
		EngineHost.RegisterScene("MenuChallenge", Map);
		EngineHost.RegisterScene("Loading", Scenes.Loading);
		EngineHost.RegisterScene("Level", () => { });
		EngineHost.RegisterScene("MenuCharacterSelect", () => { });
		Manager();
	}

	// The map: 12x12 cells named by coord, all leading to "Level", only (0,0) open; the centre cell; the panel.
	static void Map() {
		// The orthographic size of 6.5 is the value the intro test expects once the intro has
		// ended.
		MainCamera(new Vector3(0, -3, -10), "_GridCamera").orthographicSize = 6.5f;
		ChallengeMenu menu = Make<ChallengeMenu>("ChallengeMenu");
		Make<Animator>("Cursor").transform.parent = menu.transform;
		menu.forest = new GameObject("Forest");
		menu.tropical = new GameObject("Tropical");
		menu.prison = new GameObject("Prison");
		menu.spooky = new GameObject("Spooky");
		// satura is one more Challenge, at coord (-1,-1). That is outside the 12x12 grid, so Cell
		// places it at (-6.5,-6.5).
		menu.satura = Cell(-1, -1).gameObject;
		menu.poster = new SpriteRenderer[4];
		for (int i = 0; i < 4; i++) menu.poster[i] = Make<SpriteRenderer>("Poster");
		ChallengeDisplay display = menu.display = Make<ChallengeDisplay>("Display");
		display.nameText = Make<TextMesh>(); display.worldText = Make<TextMesh>(); display.descriptionText = Make<TextMesh>();
		display.recordText = Make<TextMesh>(); display.medalsText = Make<TextMesh>();
		// Three clear-time texts and medal renderers, one for each of the three clear times every
		// cell gets.
		for (int i = 0; i < 3; i++) { display.clearTimeTexts[i] = Make<TextMesh>(); display.recordMedals[i] = Make<SpriteRenderer>(); }
		menu.pauseBack = EngineHost.BuildAsset(() => new GameObject("PauseBack"));
		menu.challengeManager = EngineHost.BuildAsset(() => Make<ChallengeManager>("_ChallengeManager").gameObject);
		// Index i maps to column i % 12 and row i / 12, so i = 13 gives cell (1,1). Only i = 0,
		// cell (0,0), starts unlocked.
		for (int i = 0; i < 144; i++) Cell(i % 12, i / 12).unlocked = i == 0;
	}

	static Challenge Cell(int x, int y) {
		Challenge cell = Make<Challenge>("Cell " + x + "," + y);
		// Cells are one unit apart and centred on the origin: (0,0) sits at (-5.5,-5.5) and
		// (11,11) at (5.5,5.5).
		cell.transform.position = new Vector3(x - 5.5f, y - 5.5f, 0);
		cell.coord = new Vector2(x, y);
		// The clear test finishes in 5, which is under 20 and 10 but not under 2, and it expects
		// two medals.
		cell.clearTimes = new float[] { 20, 10, 2 };
		cell.targetScene = "Level";
		return cell;
	}

	static Challenge Find(int x, int y) { return GameObject.Find("Cell " + x + "," + y).GetComponent<Challenge>(); }
	static ChallengeMenu Menu() { return Object.FindObjectOfType<ChallengeMenu>(); }
	/// <summary>
	/// The name text shows the selected cell's GameObject name, such as "Cell 0,0", and the tests
	/// read the cursor's place from it.
	/// </summary>
	static string Shown() { return Menu().display.nameText.text; }

	// Opens the map; the intro is skipped unless this is the first visit.
	static void Enter(bool firstVisit = false) {
		Application.LoadLevel("MenuChallenge");
		EngineHost.Frame();
		// The first-visit flag is cleared only after the map's first frame, and only for ordinary
		// visits. With firstVisit it is left as the save has it, and the intro test checks that
		// the menu clears it itself.
		if (!firstVisit) SaveManager.saveFile.adventureFirstTime = false;
		// Input stays paused while a transition exists, so no key is tapped until the opening
		// transition is gone and two more frames have run.
		Until(() => LevelTransition.instance == null);
		EngineHost.Frames(2);
	}

	[Fact]
	public void ADirectionMovesTheCursorOntoAnUnlockedNeighbourOnly() {
		Enter();
		// (1,0) is still locked, so the move is refused with the MenuDenied sound and the
		// selection stays on (0,0).
		EngineHost.Tap(KeyCode.RightArrow);
		Assert.True(Playing("MenuDenied"));
		Assert.Equal("Cell 0,0", Shown());
		Menu().UnlockChallenge(new Vector2(0, 1));
		EngineHost.Run(0.5f);
		EngineHost.Tap(KeyCode.UpArrow);
		Assert.True(Playing("MenuUp"));
		Assert.Equal("Cell 0,1", Shown());
		EngineHost.Run(0.5f);
		// The cursor rests 0.5 below its cell and 1 nearer the camera. For (0,1), at
		// (-5.5,-4.5,0), that is (-5.5,-5,-1).
		Assert.Equal(Find(0, 1).transform.position - new Vector3(0, 0.5f, 1), Menu().GetComponentInChildren<Animator>().transform.position);
	}

	[Fact]
	public void NextStartsTheChallengeThroughOneTransitionWithTheMusicOfItsWorld() {
		Enter();
		EngineHost.Tap(KeyCode.Z);
		// A second press right after the first must not start a second transition or a second
		// ChallengeManager.
		EngineHost.Tap(KeyCode.Return);
		Assert.Single(Object.FindObjectsOfType<LevelTransition>());
		Assert.Single(Object.FindObjectsOfType<ChallengeManager>());
		// The music is already set while the transition still runs, before Level has loaded.
		Assert.Equal("ForestGroove", GameManager.instance.currentMusic);
		Until(() => Application.loadedLevelName == "Level" && LevelTransition.instance == null);
		EngineHost.Run(1);
		Assert.Equal(new Vector2(0, 0), ChallengeManager.instance.challengeCoord);
		// The run starts only after the transition has gone, so a timer near 1 shows that it
		// counts time in Level alone.
		Assert.InRange(ChallengeManager.instance.timer, 0.9f, 1.1f);
	}

	[Fact]
	public void AClearUnderAClearTimeGivesItsMedalsOneByOneUnlocksTheNeighboursAndIsSaved() {
		Enter();
		EngineHost.Tap(KeyCode.Z);
		Until(() => Application.loadedLevelName == "Level" && LevelTransition.instance == null);
		EngineHost.Run(5.5f);
		GameManager.instance.CreateTransition(0);
		Until(() => Application.loadedLevelName == "MenuChallenge");
		EngineHost.Frames(2);
		Challenge cell = Find(0, 0);
		// The record is in place on return, but medals are handed out over time: none yet, one
		// after 1.2 s, two a second later.
		Assert.Equal(5f, cell.recordTime);
		Assert.Equal(0, Menu().medals);
		EngineHost.Run(1.2f);
		Assert.Equal(1, Menu().medals);
		// The two side neighbours of (0,0) unlock, but the diagonal (1,1) does not.
		Assert.True(Find(1, 0).unlocked && Find(0, 1).unlocked);
		Assert.False(Find(1, 1).unlocked);
		EngineHost.Run(1);
		Assert.Equal(2, Menu().medals);
		EngineHost.Run(2);
		Assert.Equal(1, cell.completeRating);
		Assert.Equal("2", Menu().display.medalsText.text);
		// Leaving saves; the next session reads it back.
		EngineHost.Tap(KeyCode.X);
		EngineHost.Tap(KeyCode.Z);
		Until(() => Application.loadedLevelName == "MenuCharacterSelect" && LevelTransition.instance == null);
		// The in-memory save and the menu statics are replaced before FileLoad, so whatever the
		// next Enter shows must have been written to the file on leaving.
		SaveManager.saveFile = new SaveManager.SaveFile();
		ChallengeMenu.ClearStatics();
		SaveManager.FileLoad();
		Enter();
		Assert.Equal(5f, Find(0, 0).recordTime);
		Assert.Equal(1, Find(0, 0).completeRating);
		Assert.True(Find(0, 1).unlocked);
		Assert.False(Find(1, 1).unlocked);
		Assert.Equal(2, Menu().medals);
	}

	[Fact]
	public void NothingIsWonWithoutAClear() {
		Enter();
		// With an empty targetScene, Next starts no transition. The scene is restored before the
		// real attempt.
		Find(0, 0).targetScene = "";
		EngineHost.Tap(KeyCode.Z);
		Assert.True(LevelTransition.instance == null);
		Find(0, 0).targetScene = "Level";
		EngineHost.Tap(KeyCode.Z);
		Until(() => Application.loadedLevelName == "Level" && LevelTransition.instance == null);
		EngineHost.Run(3);
		// Leaving through BackToMenu after 3 s is not a clear. The record and rating must stay -1,
		// the neighbour must stay locked and the ChallengeManager must be gone.
		GameManager.instance.BackToMenu();
		Until(() => Application.loadedLevelName == "MenuChallenge" && LevelTransition.instance == null);
		EngineHost.Run(1);
		Assert.Equal(-1f, Find(0, 0).recordTime);
		Assert.Equal(-1, Find(0, 0).completeRating);
		Assert.False(Find(1, 0).unlocked);
		Assert.True(ChallengeManager.instance == null);
		Assert.True(Menu().GetComponentInChildren<Animator>().GetBool("show"));
	}

	[Fact]
	public void BackThenNextGoesBackToCharacterSelect() {
		Enter();
		// The first Back opens the PauseBack clone and the second closes it. The extra frame lets
		// the destroyed clone vanish before the check.
		EngineHost.Tap(KeyCode.X);
		Assert.NotNull(GameObject.Find("PauseBack(Clone)"));
		EngineHost.Tap(KeyCode.X);
		EngineHost.Frame();
		Assert.Null(GameObject.Find("PauseBack(Clone)"));
		EngineHost.Tap(KeyCode.Escape);
		EngineHost.Tap(KeyCode.Z);
		Until(() => Application.loadedLevelName == "MenuCharacterSelect");
		Assert.True(ChallengeManager.instance == null);
	}

	[Fact]
	public void TheIntroPlaysOnTheFirstVisitOnly() {
		Enter(true);
		Camera camera = Camera.main;
		Animator cursor = Menu().GetComponentInChildren<Animator>();
		// On a first visit the camera starts zoomed out at 12 with the cursor hidden, and the menu
		// clears the flag. Within 5 s it zooms in to 6.5 and shows the cursor.
		Assert.Equal(12f, camera.orthographicSize);
		Assert.False(cursor.GetBool("show"));
		Assert.False(SaveManager.saveFile.adventureFirstTime);
		EngineHost.Run(5);
		Assert.Equal(6.5f, camera.orthographicSize, 2);
		Assert.True(cursor.GetBool("show"));
		// The flag is now clear, so a second Enter with firstVisit skips the intro: the size is
		// 6.5 at once and the cursor is already shown.
		Enter(true);
		Assert.Equal(6.5f, Camera.main.orthographicSize);
		Assert.True(Menu().GetComponentInChildren<Animator>().GetBool("show"));
	}
}
