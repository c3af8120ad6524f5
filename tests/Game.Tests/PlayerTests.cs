/*
 * Runs level 0 through RunLevel, which returns the players' MovementControllers, and moves player
 * 0 with key presses. Arrows move, Z jumps, X attacks and V taunts. The tests check speed, facing,
 * jumps, the attack dash, punches and stuns, breakables, taunts, falling deaths, god mode and the
 * animation setter. Counters are read from GameManager.instance.playerStats by player number.
 */
using UnityEngine;
using Xunit;

public class PlayerTests : World {
	/// <summary>
	/// The Animator on the sprite child records the triggers the player fires.
	/// </summary>
	static Animator Animator(MovementController player) {
		return player.sprite.GetComponent<Animator>();
	}

	[Fact]
	public void WalkingSetsTheSpeedAndTheFacing() {
		MovementController player = RunLevel(0)[0];
		EngineHost.Press(KeyCode.LeftArrow);
		EngineHost.Frames(8);
		// After eight frames of holding Left, the speed is the full negative maxWalk and the
		// sprite is mirrored.
		Assert.Equal(-player.maxWalk, player.GetRigidbody().velocity.x, 3);
		Assert.False(player.IsLookingRight());
		Assert.True(player.sprite.transform.localScale.x < 0);
	}

	[Fact]
	public void AJumpThenOneDoubleJumpAndNoThird() {
		MovementController player = RunLevel(0)[0];
		EngineHost.Frames(20); //lands on the ground
		// Three presses: the first jumps at jumpStrength and the second at jumpStrength ×
		// doubleJumpMod. The third fires no trigger. Only the first press counts toward numJump.
		for (int i = 0; i < 3; i++) {
			EngineHost.Press(KeyCode.Z);
			EngineHost.Frame();
			if (i == 0) Assert.Equal(player.jumpStrength, player.GetRigidbody().velocity.y, 3);
			if (i == 1) Assert.Equal(player.jumpStrength * player.doubleJumpMod, player.GetRigidbody().velocity.y, 3);
			EngineHost.Frames(5);
			// Each press is released before the next, so every round starts as a fresh press.
			EngineHost.Release(KeyCode.Z);
			EngineHost.Frame();
		}
		Assert.Equal(new[] { "jump", "doubleJump" }, Animator(player).triggers);
		Assert.Equal(1, GameManager.instance.playerStats[0].numJump);
	}

	//the dash that lasts is the attack's: MovementController ends a dash without a punch out on its next Update
	[Fact]
	public void TheSideAttackDashesFastForItsTime() {
		MovementController player = RunLevel(0)[0];
		EngineHost.Frames(20); //on the ground
		float start = player.transform.position.x;
		EngineHost.Tap(KeyCode.X);
		EngineHost.Frames(2);
		Punch punch = player.GetComponentInChildren<Punch>();
		// The first lunge's speed must beat maxWalk. After its attack time the boost ends, and the
		// ground covered equals speed × time to one decimal place.
		float speed = punch.lunges[0].x, time = punch.attackTimes[0];
		Assert.True(player.GetBoosting());
		Assert.Equal(speed, player.GetRigidbody().velocity.x, 3);
		Assert.True(speed > player.maxWalk);
		EngineHost.Run(time);
		Assert.False(player.GetBoosting());
		Assert.True(player.GetRigidbody().velocity.x <= player.maxWalk);
		Assert.Equal(speed * time, player.transform.position.x - start, 1);
	}

	[Fact]
	public void APunchStunsAnotherPlayerOnceThenTheyAreInvulnerableForAWhile() {
		MovementController[] players = RunLevel(0, 1);
		MovementController puncher = players[0], other = players[1];
		// A punch stuns the other player once. Sending the same hit again leaves the count at 1,
		// and the stunned player is pushed toward +x, away from the puncher.
		Assert.Equal(1, Punch(puncher, other));
		Punch punch = puncher.GetComponentInChildren<Punch>();
		punch.SendMessage("OnTriggerEnter", other.collider);
		Assert.Equal(1, GameManager.instance.playerStats[1].numStunned);
		Assert.True(other.getStunned());
		Assert.True(other.GetRigidbody().velocity.x > 0); //knocked away from the puncher
		EngineHost.Run(0.5f);
		Assert.False(punch); //it went after its time

		// Once the cooldown has passed, a punch during invulnerability adds nothing. After
		// invulnTime plus 1.5 s, the next punch counts again.
		EngineHost.Run(puncher.punchCooldown);
		Assert.Equal(1, Punch(puncher, other));
		EngineHost.Run(other.invulnTime + 1.5f);
		Assert.False(other.IsInvuln());
		Assert.Equal(2, Punch(puncher, other));
	}

	//a punch at the other player, brought back beside the puncher (a hit knocks them away)
	int Punch(MovementController puncher, MovementController other) {
		// The other player is placed 1.5 to the right, and X spawns the Punch. OnTriggerEnter is
		// sent by hand, not left to a physics contact. Returns the other player's stunned count.
		other.transform.position = puncher.transform.position + new Vector3(1.5f, 0, 0);
		EngineHost.Tap(KeyCode.X);
		EngineHost.Frame();
		puncher.GetComponentInChildren<Punch>().SendMessage("OnTriggerEnter", other.collider);
		return GameManager.instance.playerStats[other.playerNum].numStunned;
	}

	[Fact]
	public void APunchBreaksABreakable() {
		MovementController player = RunLevel(0)[0];
		Breakable crate = new GameObject("Crate").AddComponent<Breakable>();
		crate.gameObject.AddComponent<BoxCollider>();
		EngineHost.Frame();
		// The count is taken before the punch, because the stat may already hold earlier breaks.
		int broken = StatTracker.GetStat("numBreakables");
		EngineHost.Tap(KeyCode.X);
		EngineHost.Frame();
		player.GetComponentInChildren<Punch>().SendMessage("OnTriggerEnter", crate.GetComponent<Collider>());
		EngineHost.Frame();
		// A destroyed object compares as false, so the crate is gone after the hit.
		Assert.False(crate);
		Assert.Equal(broken + 1, StatTracker.GetStat("numBreakables"));
	}

	[Fact]
	public void ATauntHoldsThePlayerForItsTime() {
		MovementController player = RunLevel(0)[0];
		EngineHost.Frames(20); //lands on the ground
		// While the taunt runs, holding Right leaves the speed at zero. After 1.6 s the taunt is
		// over, and exactly one taunt is counted.
		EngineHost.Tap(KeyCode.V);
		Assert.True(player.GetTaunting());
		EngineHost.Press(KeyCode.RightArrow);
		EngineHost.Frames(3);
		Assert.Equal(0, player.GetRigidbody().velocity.x, 3);
		EngineHost.Release(KeyCode.RightArrow);
		EngineHost.Run(1.6f);
		Assert.False(player.GetTaunting());
		Assert.Contains("taunt", Animator(player).triggers);
		Assert.Equal(1, GameManager.instance.playerStats[0].numTaunt);
	}

	[Fact]
	public void FallingOutOfTheCameraKills() {
		MovementController player = RunLevel(0)[0];
		player.transform.position = new Vector3(-12, 1.5f, 0); //past the ground's left end
		EngineHost.Run(1.9f); //the level kills whoever falls 18 below its camera
		// The player has been destroyed, marked as not alive, and counted with one death.
		Assert.False(player);
		Assert.False(GameManager.instance.playersAlive[0]);
		Assert.Equal(1, GameManager.instance.playerStats[0].numDeath);
	}

	//god mode, for level building: a player caught beside the camera comes back across its view, backplane or not
	[Fact]
	public void GodModeBringsACaughtPlayerBackIntoTheView() {
		MovementController player = RunLevel(0)[0];
		// The backplanes are removed so the god mode check has to run without them.
		foreach (BackPlane panel in Object.FindObjectsOfType<BackPlane>()) Object.Destroy(panel.gameObject);
		EngineHost.Frame();
		player.GodModeOn();
		player.transform.position = new Vector3(40, 1.5f, 0);
		// The frame runs on a background thread so that a frame which never returns fails the join
		// after 10 s instead of hanging the run.
		System.Threading.Thread frame = new System.Threading.Thread(() => EngineHost.Frame()) { IsBackground = true };
		frame.Start();
		Assert.True(frame.Join(10000)); //the search once went on forever
		Assert.True(player);
		// The player must come back within 11 units of the camera's x position.
		Assert.InRange(player.transform.position.x - Camera.main.transform.position.x, -11, 11);
	}

	[Fact]
	public void AnimationSetterPlaysOnTheShownSkeletonWhatCurrAnimNames() {
		MovementController player = RunLevel(0)[0];
		EngineHost.Frames(2); //the costume is put on once the setter has started
		// The costume is in place, with HueSprite as the shown sprite and ValSprite's renderer
		// turned off.
		Assert.Equal("HueSprite", player.sprite.name);
		Assert.False(player.transform.Find("ValSprite").GetComponent<MeshRenderer>().enabled);
		SkeletonAnimation skeleton = player.GetAnimation();
		Assert.Equal("Idle", skeleton.AnimationName);
		// Setting the Jump enum value through the setter is expected to show the Jump animation on
		// the next frame.
		player.sprite.GetComponent<AnimationSetter>().ChangeCurrentAnimation((int)PlayerAnimations.Jump);
		EngineHost.Frame();
		Assert.Equal("Jump", skeleton.AnimationName);
	}
}
