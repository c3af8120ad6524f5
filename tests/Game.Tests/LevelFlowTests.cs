/*
 * Covers the game flow GameManager runs between levels. That flow includes building a play list
 * and drawing levels from it, scoring and tie-breaks, transitions through the loading scene, round
 * timers, and spawning and knocking out players. It also covers the level scripts that move the
 * camera, background panels and intro text. Touch and Countdown build the colliders and timers the
 * tests feed to triggers and rounds. Most tests set fields, advance the engine, then compare what
 * GameManager, the transition or the scene reports.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class LevelFlowTests : World {
	/// <summary>
	/// Builds a tagged object with a MovementController for playerNum and a BoxCollider, and
	/// returns the collider as a trigger would receive it. The tag "Untagged" gives a touch that is
	/// not a player's.
	/// </summary>
	static Collider Touch(string tag, int playerNum = 0) {
		return EngineHost.BuildAsset(() => {
			GameObject player = new GameObject(tag);
			player.tag = tag;
			player.AddComponent<MovementController>().playerNum = playerNum;
			player.AddComponent<BoxCollider>();
			return player;
		}).GetComponent<Collider>();
	}

	static Timer Countdown(float seconds) {
		Timer timer = Make<Timer>();
		timer.timeLeft = seconds;
		timer.timerRenderer = Make<SpriteRenderer>("Digits").gameObject.AddComponent<TimerRenderer>();
		// Text mode, the one the timer renderer test reads through GUI labels, so no digit sprites
		// are needed.
		timer.timerRenderer.usingSprites = false;
		return timer;
	}

	[Fact]
	public void APlaylistGivesItsLevelsInOrderThenTheVictoryScreen() {
		GameManager game = Manager();
		game.victoryScreenNumber = 9;
		game.kingLevels = new[] { 4, 5 };
		game.arenaLevels = new[] { 6, 7 };
		// Positive entries are levels as given, -2 draws from kingLevels and -3 from arenaLevels.
		// The order is 10, 2, a king level, an arena level, then victoryScreenNumber 9.
		game.GeneratePlayList(new[] { 10, 2, -2, -3 }, false, false);
		Assert.True(game.IsAGameRunning());
		Assert.Equal(10, game.GetNextLevel());
		Assert.Equal(2, game.GetNextLevel());
		Assert.Contains(game.GetNextLevel(), game.kingLevels);
		Assert.Contains(game.GetNextLevel(), game.arenaLevels);
		Assert.Equal(9, game.GetNextLevel());
	}

	[Fact]
	public void RandomSlotsWithoutRepeatsUseEveryLevelBeforeOneComesAgain() {
		GameManager game = Manager();
		game.runLevels = new[] { 3, 4 };
		game.allowRepeatedLevels = false;
		// -1 draws from runLevels. With repeats off and two run levels, the first two draws differ
		// and the third may be either.
		game.GeneratePlayList(new[] { -1, -1, -1 }, false, false);
		int first = game.GetNextLevel(), second = game.GetNextLevel();
		Assert.NotEqual(first, second);
		Assert.Contains(game.GetNextLevel(), game.runLevels);
	}

	[Fact]
	public void ScoresAddUpAndASharedLeadAfterTheLastRoundGivesATieBreakForTheLeaders() {
		GameManager game = Manager();
		game.GeneratePlayList(new[] { 2 }, false, false);
		game.GetNextLevel();
		// updateScore takes the player, then the points: player 1 gets 2 and player 4 gets 1
		// twice, so both end on 2.
		game.updateScore(1, 2, false);
		game.updateScore(4, 1, false);
		game.updateScore(4, 1, false);
		Assert.Equal(2, game.getScore(4));
		Assert.False(game.isItTie());
		Assert.Equal(Scenes.RunLevelScene, game.GetNextLevel()); //a tie-break round: the example's only run level
		Assert.True(game.isItTie());
		// Only the leaders, players 1 and 4, are in the tie-break. Scoring for player 4 in it ends
		// the tie, and the next level is the victory screen.
		Assert.True(game.getTiedPlayer(1) && game.getTiedPlayer(4));
		Assert.False(game.getTiedPlayer(2));
		game.updateScore(4, 3, true);
		Assert.Equal(game.victoryScreenNumber, game.GetNextLevel());
		Assert.False(game.isItTie());
	}

	[Fact]
	public void ATransitionShowsLoadingThenItsLevelAndHoldsInputUntilItIsGone() {
		Scenes.Register();
		Manager().CreateTransition(2, Scenes.RunLevelScene);
		bool sawLoading = false;
		// Up to 600 frames run while a transition exists. On every one, input must be paused and
		// only one transition may be present.
		for (int i = 0; i < 600 && LevelTransition.instance; i++) {
			Assert.True(InputParser.pause);
			Assert.Single(Object.FindObjectsOfType<LevelTransition>());
			sawLoading |= Application.loadedLevelName == "Loading";
			EngineHost.Frame();
		}
		Assert.True(sawLoading);
		Assert.Equal(Scenes.RunLevelScene, Application.loadedLevel);
		Assert.False(LevelTransition.instance);
		Assert.False(InputParser.pause);
	}

	[Fact]
	public void TheRoundTimerRunsOutThenStartsOneTransitionToTheNextLevel() {
		RunLevel();
		GameManager game = GameManager.instance;
		game.GeneratePlayList(new[] { Scenes.RunLevelScene, Scenes.CharacterSelectScene }, false, false);
		game.GetNextLevel();
		EngineHost.Build(() => Countdown(0.5f));
		// The 0.5 s countdown has not run out at 0.45 s. By 0.75 s it has started one transition
		// to CharacterSelectScene, because GetNextLevel already took RunLevelScene.
		EngineHost.Run(0.45f);
		Assert.False(LevelTransition.instance);
		EngineHost.Run(0.3f);
		Assert.Single(Object.FindObjectsOfType<LevelTransition>());
		Assert.Equal(Scenes.CharacterSelectScene, LevelTransition.instance.nextLevel);
	}

	[Fact]
	public void ATimerOnTheManagerStartsARoundFromItsInspectorTime() {
		Timer timer = null;
		EngineHost.RegisterScene("Menu", () => { timer = Countdown(30); timer.transform.parent = Scenes.GameManagerObject().transform; });
		EngineHost.RegisterScene("Level1", () => { });
		// On the menu, scene 0, the manager's timer reads 11 instead of its set 30. Loading level
		// 1 puts it back to 30.
		Application.LoadLevel(0);
		EngineHost.Frames(2);
		Assert.Equal(11f, timer.timeLeft);
		Application.LoadLevel(1);
		EngineHost.Frame();
		Assert.Equal(30f, timer.timeLeft);
	}

	[Fact]
	public void ReadyPlayersSpawnOnDifferentSpawnPoints() {
		MovementController[] players = RunLevel(0, 2, 3, 5);
		Assert.Equal(new[] { 0, 2, 3, 5 }, players.Select(p => p.playerNum));
		Vector3[] spawns = GameObject.FindGameObjectsWithTag("Spawnpoint").Select(s => s.transform.position).ToArray();
		// Sorting both by x pairs players with spawn points one to one. Equal sequences also need
		// as many spawn points as players, so no two players share a point.
		Assert.Equal(spawns.OrderBy(p => p.x), players.Select(p => p.transform.position).OrderBy(p => p.x));
		Assert.Equal(4, GameManager.instance.checkRemainingPlayers());
	}

	[Fact]
	public void APlayerFarOutsideTheCameraIsKilledAndTheLastOneStandingScores() {
		MovementController loser = RunLevel(0, 1)[1];
		// With the starting timer at -1, a player moved to x -40 is killed within two frames.
		// Player 0, the one left, scores 1 and is named in the transition.
		Object.FindObjectOfType<StartingGrid>().startingTimer = -1;
		loser.transform.position = new Vector3(-40, 1.5f, 0);
		EngineHost.Frames(2);
		Assert.False(loser);
		Assert.False(GameManager.instance.playersAlive[1]);
		Assert.Equal(1, GameManager.instance.getScore(0));
		Assert.Equal(0, LevelTransition.instance.playerNumber);
	}

	[Fact]
	public void BackgroundPanelsChangeColourEverySwitchRateNeverTwiceTheSame() {
		RunLevel();
		// With a switch rate of 0.1 s, 110 frames are watched, and each new panel clone is
		// recorded with the time it appeared.
		Object.FindObjectOfType<LevelManager>().switchRate = 0.1f;
		List<BackPlane> panels = new List<BackPlane>();
		List<float> times = new List<float>();
		for (int i = 0; i < 110; i++) {
			EngineHost.Frame();
			foreach (BackPlane panel in Object.FindObjectsOfType<BackPlane>())
				if (panel.name.EndsWith("(Clone)") && !panels.Contains(panel)) { panels.Add(panel); times.Add(Time.timeSinceLevelLoad); }
		}
		// At 1/60 s a frame, as the gap tolerance assumes, 110 frames span about 1.83 s. Gaps of
		// 0.1 s plus up to one frame then allow between 12 and 17 new panels.
		Assert.InRange(panels.Count, 12, 17);
		for (int i = 1; i < panels.Count; i++) {
			Assert.NotEqual(panels[i - 1].backNumber, panels[i].backNumber);
			// Each gap is at least the switch rate, less float slack, and at most one frame more.
			// Consecutive panels never share a backNumber, and each takes its colour from the
			// shuffle palette.
			Assert.InRange(times[i] - times[i - 1], 0.099f, 0.1f + 1.01f / 60);
			Assert.Equal(GameManager.instance.getColor(panels[i].backNumber, ColourPalette.shuffle), panels[i].GetComponent<SpriteRenderer>().color);
		}
	}

	[Fact]
	public void AReadyPlayerStartsThePartyCountdownThatStartsTheGame() {
		Scenes.Register();
		GameManager game = Manager();
		PartyMenu party = null;
		Timer timer = null;
		ReadyZone zone = null;
		EngineHost.Build(() => {
			party = new GameObject("_PartyMenu").AddComponent<PartyMenu>();
			party.playList = new[] { Scenes.RunLevelScene };
			timer = Countdown(0.5f);
			timer.paused = true;
			zone = Make<ReadyZone>();
		});
		EngineHost.Frame();
		// A touch without the Player tag must leave the countdown paused.
		zone.gameObject.SendMessage("OnTriggerEnter", Touch("Untagged"));
		Assert.True(timer.paused);
		zone.gameObject.SendMessage("OnTriggerEnter", Touch("Player", 3));
		Assert.False(timer.paused);
		// Once the 0.5 s countdown ends, the timer pauses again and the party's play list starts a
		// game. Its transition heads to RunLevelScene with player number -8.
		EngineHost.Run(0.6f);
		Assert.True(timer.paused);
		Assert.True(game.IsAGameRunning());
		Assert.Equal(-8, LevelTransition.instance.playerNumber);
		Assert.Equal(Scenes.RunLevelScene, LevelTransition.instance.nextLevel);
	}

	[Fact]
	public void PitchMenuRaisesTheIntroTextAfterItsDelayAndPansToThePlayers() {
		Manager();
		Camera camera = null;
		GameObject text = null;
		PitchMenu pitch = null;
		EngineHost.Build(() => {
			camera = MainCamera(new Vector3(0, 0, -10));
			text = new GameObject("IntroText");
			text.transform.position = new Vector3(0, 5, 0);
			new GameObject("WaitGates");
			pitch = Make<PitchMenu>();
			pitch.introText = text;
			pitch.startDelay = 0.5f;
		});
		// At 0.4 s, still within the 0.5 s delay, the intro text sits at -3, 8 below its placed 5.
		// By 0.8 s it has risen back to 5.
		EngineHost.Run(0.4f);
		Assert.Equal(-3f, text.transform.position.y, 3);
		EngineHost.Run(0.4f);
		Assert.Equal(5f, text.transform.position.y, 3);
		// Next pans the camera to (124,12,-10) and removes WaitGates, and a second Next leaves the
		// camera there.
		Tap(KeyCode.Z, 0.4f);
		Assert.Equal(new Vector3(124, 12, -10), camera.transform.position);
		Assert.Null(GameObject.Find("WaitGates"));
		Tap(KeyCode.Z, 0.4f);
		Assert.Equal(new Vector3(124, 12, -10), camera.transform.position);
	}

	[Fact]
	public void ParallaxFollowsAShareOfTheCameraOnceItsTriggerIsEntered() {
		Camera camera = null;
		Parallax layer = null;
		BowhemothTrigger trigger = null;
		EngineHost.Build(() => {
			camera = MainCamera(Vector3.zero);
			trigger = Make<BowhemothTrigger>();
			layer = Make<Parallax>();
			layer.bowhemothTrigger = trigger;
		});
		EngineHost.Frame();
		camera.transform.position = new Vector3(4, 0, 0);
		EngineHost.Frame();
		// Until the trigger is entered, the layer ignores camera movement.
		Assert.Equal(Vector3.zero, layer.transform.position);
		trigger.gameObject.SendMessage("OnTriggerEnter", Touch("Player"));
		camera.transform.position = new Vector3(8, 2, 0);
		EngineHost.Frame();
		Assert.Equal(new Vector3(2, 1, 0), layer.transform.position);
	}

	[Fact]
	public void ACameraTriggerSendsTheCameraItsWayOnce() {
		RunLevel(0);
		CameraTrigger trigger = null;
		EngineHost.Build(() => {
			trigger = Make<CameraTrigger>();
			trigger.scrollSpeedOverride = 6;
			trigger.scrollDirOverride = Vector3.up;
		});
		EngineHost.Frame();
		Transform camera = Camera.main.transform;
		Vector3 start = camera.position;
		trigger.gameObject.SendMessage("OnTriggerEnter", GameObject.FindWithTag("Player").GetComponent<Collider>());
		// At 6 units a second upward, 60 frames of 1/60 s move the camera about 6 up with x
		// unchanged. The trigger removes itself after firing once.
		EngineHost.Frames(60);
		Assert.Equal(start.x, camera.position.x, 3);
		Assert.Equal(start.y + 6, camera.position.y, 1);
		Assert.False(trigger);
	}

	[Fact]
	public void PlayerCameraCentresTheCameraOnItsObject() {
		Camera camera = null;
		EngineHost.Build(() => {
			camera = MainCamera(new Vector3(0, 0, -10));
			camera.gameObject.AddComponent<CameraScroll>();
			Make<PlayerCamera>().transform.position = new Vector3(5, 3, 0);
		});
		// One frame centres the camera on the PlayerCamera object at (5,3) while the camera keeps
		// its own z of -10.
		EngineHost.Frame();
		Assert.Equal(new Vector3(5, 3, -10), camera.transform.position);
	}
}
