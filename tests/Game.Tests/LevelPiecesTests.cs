/*
 * Tests the level's pieces one at a time. Most tests start a running level with a player from
 * RunLevel, then add pieces through Piece with their fields set in the setUp callback. They
 * advance the engine with EngineHost's frame, run and input calls, and then check colliders,
 * positions, stats or player state. Panel and ColourPlatform build the two sides of the colour
 * rule that many tests turn on: a platform, laser or portal reacts to whether the background panel
 * behind it has its colour number. Static state such as stats is read before acting, so each check
 * is on a change.
 */
using UnityEngine;
using Xunit;

public class LevelPiecesTests : World {
	//an object with T (and what setUp adds), built as a scene's objects are
	static T Piece<T>(Vector3 position, System.Action<T> setUp = null) where T : Component {
		// Assigned inside the Build callback and read only after Build returns, so the local is
		// captured rather than returned from the lambda.
		T piece = null;
		EngineHost.Build(() => {
			GameObject go = new GameObject(typeof(T).Name);
			go.transform.position = position;
			// GetComponent comes first because every GameObject already has a Transform;
			// Piece<Transform>, used below for exits, targets and children, relies on this.
			piece = go.GetComponent<T>() ?? go.AddComponent<T>();
			// setUp runs after the position is set and inside the same Build, so the fields it
			// sets are in place as the piece is built.
			setUp?.Invoke(piece);
		});
		return piece;
	}

	//a background panel just behind the pieces (the run level's own panels start at z 1)
	static BackPlane Panel(int colour, float z = 0.75f) {
		return Piece<BackPlane>(new Vector3(0, 0, z), panel => {
			panel.backNumber = colour;
			panel.gameObject.layer = LayerMask.NameToLayer("BackPlane");
			panel.gameObject.AddComponent<SpriteRenderer>();
			// A 40 by 40 box centred on the origin puts the panel behind anything placed within 20
			// units of it in x and y.
			panel.gameObject.AddComponent<BoxCollider>().size = new Vector3(40, 40, 0.5f);
		});
	}

	static Platform ColourPlatform(Vector3 position, int colour, bool trigger = false) {
		return Piece<Platform>(position, platform => {
			platform.gameObject.AddComponent<SpriteRenderer>();
			BoxCollider box = platform.gameObject.AddComponent<BoxCollider>();
			// Six wide and half a unit thick, so a platform at y 3 has its top at 3.25, the height
			// the jump test lands on.
			box.size = new Vector3(6, 0.5f, 1);
			// The portal test passes true so its portal is built on a trigger box.
			box.isTrigger = trigger;
			platform.isColored = true;
			platform.specificColor = colour;
		});
	}

	[Fact]
	public void ABreakableBouncesALandingPlayerLosesHealthPerHitAndGoesAtZeroWithItsCounterAndStats() {
		MovementController player = RunLevel(0)[0];
		Counter counter = Piece<Counter>(Vector3.zero);
		Breakable crate = Piece<Breakable>(player.transform.position - new Vector3(0, 1.5f, 0), b => {
			b.gameObject.AddComponent<BoxCollider>();
			b.health = 2; b.isCounted = true; b.hitFromAbove = true; b.bounceForce = 12;
		});
		// One frame lets the new crate and counter start before the stat is read and the hit is
		// sent.
		EngineHost.Frame();
		// Read before the break, so the check is on a rise of one whatever earlier tests left in
		// it.
		int broken = StatTracker.GetStat("numBreakables");
		// SendMessage calls the crate's trigger handler directly, as if the player had landed on
		// it, without waiting for physics contact.
		crate.SendMessage("OnTriggerEnter", player.collider);
		Assert.Equal(12, player.GetRigidbody().velocity.y, 3);
		// Health 2 less the landing hit leaves 1, so landing from above counts as a hit.
		Assert.Equal(1, crate.health);
		Assert.False(crate.Hit(1, 0, 0)); //invulnerable for a moment
		EngineHost.Run(crate.invulnTime + 0.1f);
		// Past invulnTime the second hit is taken and brings health from 1 to 0.
		Assert.True(crate.Hit(1, 0, 0));
		EngineHost.Frame();
		// A destroyed object compares false, and the destruction is seen only after the frame
		// above.
		Assert.False(crate);
		// isCounted made the break add one to the counter.
		Assert.Equal(1, counter.count);
		Assert.Equal(broken + 1, StatTracker.GetStat("numBreakables"));
	}

	[Fact]
	public void AColourPlatformIsSolidUnlessThePanelBehindHasItsColour() {
		RunLevel();
		BackPlane panel = Panel(1);
		Collider platform = ColourPlatform(new Vector3(-3, 3, 0), 2).GetComponent<Collider>();
		EngineHost.Frames(3);
		Assert.True(platform.enabled);
		panel.SetColor(2);
		EngineHost.Frames(3);
		// With the panel at the platform's own colour, its collider is off and players pass
		// through.
		Assert.False(platform.enabled);
	}

	[Fact]
	public void ABlackPlatformColouredLaterIsSolidUnlessThePanelBehindHasItsColour() {
		RunLevel();
		BackPlane panel = Panel(1);
		Platform platform = ColourPlatform(new Vector3(-3, 3, 0), 2);
		// Unsetting isColored after building leaves it a platform with no colour of its own.
		platform.isColored = false;
		EngineHost.Frames(3);
		// The panel is set to whatever number ChangeColored gave the platform, so the check holds
		// for any colour chosen.
		platform.ChangeColored(false);
		panel.SetColor(platform.GetNumber());
		EngineHost.Frames(3);
		Assert.False(platform.GetComponent<Collider>().enabled);
	}

	[Fact]
	public void AMovingPlatformHalfOnItsColourTestsOnlyPlayersNearIt() {
		MovementController player = RunLevel(0)[0];
		Panel(1);
		// Nearer than panel 1 (z 0.6 against 0.75) and moved 20 left, its 40-wide box spans x -40
		// to 0.
		Panel(2, 0.6f).transform.position = new Vector3(-20, 0, 0.6f); //colour 2 left of x 0
		// Its first box spans x -6 to 0, wholly over colour 2.
		Platform platform = ColourPlatform(new Vector3(-3, 12, 0), 2); //its first box passable
		BoxCollider right = platform.gameObject.AddComponent<BoxCollider>();
		// The second box, centred 6 to the right, spans x 0 to 6 over colour 1, so it stays solid.
		right.center = new Vector3(6, 0, 0);
		// 60 steps of 0.01 raise the platform 0.6 with a frame after each, so it is moving while
		// the checks run.
		for (int i = 0; i < 60; i++) {
			platform.transform.position += new Vector3(0, 0.01f, 0);
			EngineHost.Frame();
		}
		Assert.True(right.enabled);
		Assert.False(Physics.GetIgnoreCollision(player.collider, right)); //the player far below is left alone
	}

	[Fact]
	public void APlayerWhoseUpIsRightStandsOnAPlatformAndPassesThroughFromBeneath() {
		Collider player = Make<BoxCollider>("Player");
		Platform platform = Piece<Platform>(Vector3.zero, p => p.gameObject.AddComponent<BoxCollider>().size = new Vector3(2, 2, 1));
		// With the player's up along +x, x 2 is above the platform's centre, where GetJumpable
		// gives false: it stands on it.
		Platform.SetPlayerData(0, new Vector3(2, 0, 0), 1, player, Vector3.right);
		Assert.False(platform.GetJumpable(0, platform.GetComponent<Collider>()));
		// At x -2 the player is beneath it along its up, where GetJumpable gives true: it passes
		// through.
		Platform.SetPlayerData(0, new Vector3(-2, 0, 0), 1, player, Vector3.right);
		Assert.True(platform.GetJumpable(0, platform.GetComponent<Collider>()));
	}

	[Fact]
	public void APlayerJumpsUpThroughAColourPlatformAndLandsOnIt() {
		MovementController player = RunLevel(0)[0];
		Panel(1);
		Collider platform = ColourPlatform(new Vector3(player.transform.position.x, 3, 0), 2).GetComponent<Collider>();
		EngineHost.Frames(20); //on the ground
		// Z is the default jump key, the binding the rebinding test reads as z.
		EngineHost.Press(KeyCode.Z);
		EngineHost.Frames(6);
		Assert.True(player.transform.position.y < 3);
		Assert.True(Physics.GetIgnoreCollision(player.collider, platform)); //below it: passes through
		EngineHost.Run(1.8f);
		Assert.True(player.GetGrounded());
		// The top is 3 plus half the 0.5 thickness; the 1 is the gap the assertion expects between
		// the player's position and what it stands on.
		Assert.Equal(3.25f + 1, player.transform.position.y, 1); //on its top
		Assert.False(Physics.GetIgnoreCollision(player.collider, platform));
	}

	[Fact]
	public void ALaserStunsAPlayerInItsBeamUnlessThePanelBehindHasItsColour() {
		MovementController player = RunLevel(0)[0];
		BackPlane panel = Panel(2, 6); //the laser looks for it from 4 in front of what it hits
		Piece<Laser>(player.transform.position - new Vector3(5, 0, 0), laser => {
			laser.transform.rotation = Quaternion.Euler(0, 0, -90); //the beam goes along its up, here to the right
			// The beam's colour 2 matches the panel, so at first it stuns nobody.
			laser.laserInt = 2;
			laser.sparks = EngineHost.BuildAsset(() => Make<ParticleSystem>("Sparks").gameObject);
		});
		EngineHost.Frames(5);
		Assert.False(player.getStunned());
		// Once the panel differs from the beam's colour, the player in the beam is stunned.
		panel.SetColor(1);
		EngineHost.Frames(3);
		Assert.True(player.getStunned());
	}

	[Fact]
	public void ALaserLineFollowsTheHitsAfterAMirrorUpToItsBounceLimit() {
		RunLevel();
		LineRenderer line = Piece<LineRenderer>(new Vector3(0, 8, 0), l => {
			l.transform.rotation = Quaternion.Euler(0, 0, -90); //to the right, onto a mirror, then back to the left onto the other
			Laser laser = l.gameObject.AddComponent<Laser>();
			laser.reflectEnabled = true;
			laser.bounceLimit = 2; //so it ends on the second mirror
			laser.sparks = EngineHost.BuildAsset(() => Make<ParticleSystem>("Sparks").gameObject);
		});
		// Each mirror is a unit box, so its near face is half a unit in from its centre: 4.5 on
		// the right, -4.5 on the left.
		Make<BoxCollider>("Mirror").transform.position = new Vector3(5, 8, 0);
		Transform back = Make<BoxCollider>("Mirror").transform;
		back.position = new Vector3(-5, 8, 0);
		EngineHost.Frames(3);
		// The line's last point is where the beam meets the left mirror's face, -5 plus 0.5.
		Assert.Equal(-4.5f, line.positions[^1].x, 3);
		back.position = new Vector3(-8, 8, 0);
		EngineHost.Frame();
		// Moving the left mirror to -8 moves the end to -7.5 after one frame, so the line is
		// traced again each frame.
		Assert.Equal(-7.5f, line.positions[^1].x, 3);
	}

	[Fact]
	public void APlayerWhoEntersAPortalComesOutAtTheExitWhenThePanelBehindDiffers() {
		MovementController player = RunLevel(0)[0];
		BackPlane panel = Panel(2);
		Transform exit = Piece<Transform>(new Vector3(5, 8, 0));
		// A trigger platform of colour 2, matching the panel, at the player's own position.
		Portal portal = ColourPlatform(player.transform.position, 2, true).gameObject.AddComponent<Portal>();
		portal.exit = exit.gameObject;
		EngineHost.Frame();
		portal.SendMessage("OnTriggerEnter", player.collider);
		EngineHost.Frames(2);
		Assert.NotEqual(exit.position, player.transform.position);
		panel.SetColor(1);
		// The player is moved a frame after the panel changes, with no new OnTriggerEnter, so the
		// portal keeps acting on a player who entered earlier.
		EngineHost.Frame();
		Assert.Equal(exit.position, player.transform.position);
	}

	[Fact]
	public void APrefabSpawnerSpawnsOnItsTimerWithTheNextColour() {
		Manager();
		MainCamera(new Vector3(0, 0, -20));
		// The block asset has colour -1, so the colours read on the clones are those the spawner
		// gives.
		GameObject block = EngineHost.BuildAsset(() => ColourPlatform(Vector3.zero, -1).gameObject);
		Piece<PrefabSpawner>(new Vector3(0, 6, 0), spawner => {
			spawner.prefab = block;
			// First spawn at 1 second, the next 2 seconds later: none at 0.9, one at 1.1, two by
			// 3.1.
			spawner.initialSpawn = 1; spawner.spawnTime = 2;
			spawner.setColors = new[] { 2, 3 };
		});
		EngineHost.Run(0.9f);
		Assert.Empty(Spawned());
		EngineHost.Run(0.2f);
		Assert.Equal(new[] { 2 }, Spawned());
		EngineHost.Run(2f);
		Assert.Equal(new[] { 2, 3 }, Spawned());
	}

	static int[] Spawned() {
		// Instances get a (Clone) suffix, which leaves out the block asset and any platform not
		// spawned.
		return System.Array.ConvertAll(System.Array.FindAll(Object.FindObjectsOfType<Platform>(), p => p.name.EndsWith("(Clone)")), p => p.GetNumber());
	}

	[Fact]
	public void LightningStunsThePlayersInItsRaysUntilTheJoltGoes() {
		MovementController[] players = RunLevel(0, 1);
		PowerupsController powerups = GameObject.Find("_LevelManager").GetComponent<PowerupsController>();
		powerups.electrifiedHueObject = powerups.electrifiedValObject = EngineHost.BuildAsset(() => Make<TextureFastSwitch>("Electrified").gameObject);
		players[0].transform.position = new Vector3(-4, 1, 0);
		players[1].transform.position = new Vector3(4, 1, 0);
		Piece<LightningHit>(new Vector3(-3.5f, 1, 0)); //its rays fall within a unit to its left
		Piece<LightningHit>(new Vector3(4.5f, 1 + 3 * 4.5f, 0)); //and reach two heights below it, not three
		EngineHost.Frame();
		// Player 0 at x -4 is half a unit left of the first hit; player 1 is half a unit left of
		// the second but 13.5 below it, three times its 4.5 height.
		Assert.True(players[0].getStunned());
		Assert.False(players[1].getStunned());
		Assert.Equal(powerups.lightningSeconds, players[0].GetComponentInChildren<Suicide>().seconds); //the jolt shown
		// The stunned player's sprite is hidden while the jolt lasts and shown again once
		// lightningSeconds have passed.
		Assert.False(players[0].sprite.enabled);
		EngineHost.Run(powerups.lightningSeconds + 0.1f);
		Assert.True(players[0].sprite.enabled);
	}

	[Fact]
	public void APinbowBallCyclesThroughTheFourColoursOnKeyFour() {
		Manager();
		Renderer trail = Piece<TrailRenderer>(Vector3.zero, t => t.gameObject.AddComponent<PinbowBall>());
		EngineHost.Frame();
		Color start = trail.material.color;
		var seen = new System.Collections.Generic.HashSet<Color> { start };
		for (int i = 0; i < 3; i++) {
			// Each tap of key 4 moves to the next colour; three taps plus the start give four
			// distinct colours.
			EngineHost.Tap(KeyCode.Alpha4);
			seen.Add(trail.material.color);
		}
		Assert.Equal(4, seen.Count);
		EngineHost.Tap(KeyCode.Alpha4);
		// A fourth tap wraps back to the first colour.
		Assert.Equal(start, trail.material.color);
	}

	[Fact]
	public void ASinkingPlatformSinksUnderAPlayerAndRisesAfter() {
		MovementController player = RunLevel(0)[0];
		Transform target = Piece<Transform>(new Vector3(0, 2, 0));
		SinkOnWeight sink = Piece<SinkOnWeight>(Vector3.zero, s => { s.target = target.gameObject; s.downSpeed = 1; s.upSpeed = 2; });
		EngineHost.Frame();
		sink.SendMessage("OnTriggerEnter", player.collider);
		EngineHost.Frames(10);
		// At downSpeed 1, ten frames lower the target by 0.1, so each frame here advances 0.01
		// seconds.
		Assert.Equal(1.9f, target.position.y, 3);
		sink.SendMessage("OnTriggerExit", player.collider);
		EngineHost.Frames(10);
		// Rising at upSpeed 2 for ten frames would give 2.1; ending at exactly 2 shows the rise
		// stops at the start height.
		Assert.Equal(2f, target.position.y, 3);
	}

	[Fact]
	public void AMovingPlatformCarriesItsChildrenAndARidingPlayer() {
		MovementController player = RunLevel(0)[0];
		Vector3 start = player.transform.position;
		Transform lift = null;
		Piece<TimeMove>(new Vector3(start.x, 0, 0), mover => {
			// One movement along x at 2 units a second; the circular and sine parts are left
			// empty.
			mover.movements = new[] { new TimeMovement { linearMovement = new LinearMovement { direction = new Vector3(2, 0, 0) },
				circularMovement = new CircularMovement(), sinCosMovement = new SinCosMovement() } }; //time 0: for ever
			lift = Make<BoxCollider>("Lift").transform;
			lift.gameObject.AddComponent<Rigidbody>().isKinematic = true; //a platform that carries players moves with the physics
			lift.parent = mover.transform;
			// Placed 1.5 below the player's start, under its feet.
			lift.localPosition = new Vector3(0, start.y - 1.5f, 0);
		});
		float liftStart = lift.position.x;
		EngineHost.Run(1);
		Assert.Equal(2, lift.position.x - liftStart, 1);
		// The riding player is parented to the mover, the lift's parent, so it moves exactly as
		// the lift does.
		Assert.Same(lift.parent, player.transform.parent);
		Assert.Equal(lift.position.x - liftStart, player.transform.position.x - start.x, 3);
	}

	[Fact]
	public void ACurvedMoveAwayFromDepthZeroKeepsItsChildsDepth() {
		Transform child = null;
		Piece<TimeMove>(new Vector3(0, 0, 1), mover => {
			mover.movements = new[] { new TimeMovement { function = MovementFunction.sin, linearMovement = new LinearMovement(),
				circularMovement = new CircularMovement(), sinCosMovement = new SinCosMovement { speed = 10, amplitude = 2, period = 1 } } };
			child = Make<BoxCollider>("Child").transform;
			child.parent = mover.transform;
			child.localPosition = new Vector3(0, 2, 0);
		});
		EngineHost.Run(1);
		Assert.Equal(1, child.position.z, 3);
	}

	[Fact]
	public void TimeScaleGrowsInThenEasesToTheNextScaleOverItsTime() {
		Transform grown = Piece<Transform>(Vector3.zero, t => {
			TimeScale scale = t.gameObject.AddComponent<TimeScale>();
			// The first second grows the scale from 0 to firstScale, so half a second gives 0.5.
			scale.firstTime = 1; scale.firstScale = Vector2.one;
			scale.times = new[] { 2f }; scale.scales = new[] { new Vector2(3, 3) };
		});
		EngineHost.Frame(0.5f);
		Assert.Equal(0.5f, grown.localScale.x, 3);
		EngineHost.Frame(0.5f);
		// After the first second the scale eases from 1 toward 3 over the 2 seconds in times[0].
		EngineHost.Frame(1);
		Assert.Equal(2f, grown.localScale.x, 3); //halfway from 1 to 3
	}

	[Fact]
	public void ASpringThrowsWhatTouchesItInItsDirection() {
		MovementController player = RunLevel(0)[0];
		SpringJump spring = Piece<SpringJump>(player.transform.position - new Vector3(0, 1, 0), s => {
			// Turned -45 degrees about z, the spring's up is about (0.71, 0.71, 0).
			s.transform.rotation = Quaternion.Euler(0, 0, -45);
			s.isInstant = true; s.useUp = true; s.appliedForce = new Vector3(0, 20, 0);
			s.gameObject.AddComponent<BoxCollider>().isTrigger = true;
		});
		EngineHost.Frame();
		spring.SendMessage("OnTriggerStay", player.collider);
		// With useUp the 20 of appliedForce goes along that up, seen right after the single call
		// with no frame run.
		Assert.Equal(20 * spring.transform.up, player.GetRigidbody().velocity);
	}

	[Fact]
	public void SuicideGoesAfterItsSecondsAndLeavesItsSpawn() {
		GameObject debris = EngineHost.BuildAsset(() => new GameObject("Debris"));
		Suicide suicide = Piece<Suicide>(new Vector3(3, 4, 0), s => { s.seconds = 1; s.spawnObjectOnDeath = debris; });
		EngineHost.Run(0.9f);
		Assert.True(suicide);
		EngineHost.Run(0.2f);
		// Alive at 0.9 seconds and gone at 1.1, so it is destroyed once its 1 second is up.
		Assert.False(suicide);
		// The debris is spawned at the Suicide object's own position.
		Assert.Equal(new Vector3(3, 4, 0), GameObject.Find("Debris(Clone)").transform.position);
	}

	[Fact]
	public void ScrollTextureTilesByWorldScaleAndScrollsBySpeed() {
		MeshRenderer wall = Piece<MeshRenderer>(Vector3.zero, r => {
			r.transform.localScale = new Vector3(4, 1, 1);
			r.sharedMaterial.SetTextureScale("_MainTex", new Vector2(1, 5));
			ScrollTexture scroll = r.gameObject.AddComponent<ScrollTexture>();
			scroll.scale = new Vector2(2, 0); scroll.speed = new Vector2(1, 0); scroll.startOffset = new Vector2(0.25f, 0);
		});
		EngineHost.Frame(1);
		Assert.Equal(new Vector2(2, 5), wall.material.GetTextureScale("_MainTex")); // 0 on y keeps the material's tiling
		Assert.Equal(0.75f, wall.material.GetTextureOffset("_MainTex").x, 3);
	}

	[Fact]
	public void FadingSpritesShowEachSpriteThenFadeOverToTheNext() {
		SpriteRenderer shown = Piece<SpriteRenderer>(Vector3.zero, r => {
			FadingSprites show = r.gameObject.AddComponent<FadingSprites>();
			show.sprites = new[] { new Sprite { name = "first" }, new Sprite { name = "second" } };
			show.showSeconds = 1; show.transitionSeconds = 1;
		});
		EngineHost.Frame(1);
		// A quarter of a second into the 1-second transition the first sprite shows at half alpha,
		// so it fades to 0 by the midpoint.
		EngineHost.Frame(0.25f);
		Assert.Equal("first", shown.sprite.name);
		Assert.Equal(0.5f, shown.color.a, 3);
		EngineHost.Frame(0.25f);
		// At the midpoint, 1.5 seconds in, the second sprite replaces the first.
		Assert.Equal("second", shown.sprite.name);
		EngineHost.Frame(0.5f);
		// By the end of the transition, 2 seconds in, the new sprite is fully shown.
		Assert.Equal(1f, shown.color.a, 3);
	}

	[Fact]
	public void SaveTheChildrenLetsItsChildGoWhenTheLevelEnds() {
		RunLevel();
		Transform child = Piece<Transform>(Vector3.zero);
		// The child is parented in setUp, so it is the keeper's child from the start.
		SaveTheChildren keeper = Piece<SaveTheChildren>(Vector3.zero, k => { child.parent = k.transform; k.saveChild = child.gameObject; });
		EngineHost.Run(1);
		Assert.Same(keeper.transform, child.parent);
		EngineHost.Run(1.5f); //nobody is left, so the level ends and the transition comes up
		Assert.NotNull(LevelTransition.instance);
		// By the time the transition is up, the child has been let go.
		Assert.Null(child.parent);
	}
}
