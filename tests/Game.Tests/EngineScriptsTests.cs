/*
 * Checks small scene scripts one at a time. Each test makes the script's object, sets its fields
 * inside a build step or directly, advances the engine by frames or by given seconds, and reads
 * back the transform, renderer, text or GUI label the script drives. Triggers are delivered with
 * SendMessage rather than through physics.
 */
using UnityEngine;
using Xunit;

public class EngineScriptsTests : World {
	[Fact]
	public void DestroyOnTouchVanishesOnAPlayersTouchOnly() {
		DestroyOnTouch pickup = Make<DestroyOnTouch>();
		BoxCollider other = Make<BoxCollider>("Other");
		// An untagged collider leaves the pickup alone. Destruction only shows after a frame, when
		// the object tests false.
		pickup.gameObject.SendMessage("OnTriggerEnter", other);
		EngineHost.Frame();
		Assert.True(pickup);
		other.tag = "Player";
		pickup.gameObject.SendMessage("OnTriggerEnter", other);
		EngineHost.Frame();
		Assert.False(pickup);
	}

	[Fact]
	public void GroupSpriteChangeGivesMatchingSpritesOfOneDraw() {
		Sprite[] clouds = { new Sprite { name = "cloud0" }, new Sprite { name = "cloud1" } };
		Sprite[] gates = { new Sprite { name = "gate0" }, new Sprite { name = "gate1" } };
		GroupSpriteChange change = null;
		EngineHost.Build(() => {
			change = Make<GroupSpriteChange>();
			change.spriteGroups = new[] { new SpriteGroup { sprites = clouds }, new SpriteGroup { sprites = gates } };
			change.gameObjects = new[] { Make<SpriteRenderer>("Cloud"), Make<SpriteRenderer>("Gate") };
		});
		EngineHost.Frame();
		string cloud = change.gameObjects[0].sprite.name, gate = change.gameObjects[1].sprite.name;
		// Matching suffixes mean the same index was drawn for both groups: "cloud1".Substring(5)
		// and "gate1".Substring(4) both give "1".
		Assert.Equal(cloud.Substring(5), gate.Substring(4));
	}

	[Fact]
	public void MatchColorMirrorsItsTargetAndClearsWithout() {
		SpriteRenderer target = Make<SpriteRenderer>("Target");
		target.color = Color.red;
		MatchColor mirror = null;
		EngineHost.Build(() => {
			mirror = Make<SpriteRenderer>("Mirror").gameObject.AddComponent<MatchColor>();
			mirror.target = target;
		});
		EngineHost.Frame();
		Assert.Equal(Color.red, mirror.GetComponent<SpriteRenderer>().color);
		// Without a target, the renderer is set to clear rather than left red.
		mirror.target = null;
		EngineHost.Frame();
		Assert.Equal(Color.clear, mirror.GetComponent<SpriteRenderer>().color);
	}

	[Fact]
	public void RuntimeTransparencyReappliesItsAlphaAfterAnOutsideChange() {
		RuntimeTransparency fade = null;
		EngineHost.Build(() => {
			fade = Make<SpriteRenderer>().gameObject.AddComponent<RuntimeTransparency>();
			fade.alpha = 0.25f;
		});
		EngineHost.Frame();
		SpriteRenderer sprite = fade.GetComponent<SpriteRenderer>();
		Assert.Equal(0.25f, sprite.color.a);
		sprite.color = Color.blue;
		EngineHost.Frame();
		// The outside change keeps blue, but the next frame puts alpha back to 0.25.
		Assert.Equal(new Color(0, 0, 1, 0.25f), sprite.color);
	}

	[Fact]
	public void RotateManuallyTurnsWhileHeldAndStopsAtItsRange() {
		RotateManually wheel = null;
		EngineHost.Build(() => { wheel = Make<RotateManually>(); wheel.maxAngle = 10; wheel.rotationSpeed = 1; });
		EngineHost.Frame();
		EngineHost.Press(KeyCode.Alpha1);
		EngineHost.Frames(3);
		// Held, the wheel turns one degree a frame, so it reads 3 after three frames. With
		// maxAngle 10 it stops at 5 and does not move after release.
		Assert.Equal(3f, wheel.transform.eulerAngles.z, 3);
		EngineHost.Frames(20);
		Assert.Equal(5f, wheel.transform.eulerAngles.z, 3);
		EngineHost.Release(KeyCode.Alpha1);
		EngineHost.Frames(3);
		Assert.Equal(5f, wheel.transform.eulerAngles.z, 3);
	}

	[Fact]
	public void TimeScaleGrowsInThenPulsesThroughItsScales() {
		TimeScale grow = null, pulse = null;
		EngineHost.Build(() => {
			grow = Make<TimeScale>();
			grow.firstTime = 1; grow.firstScale = new Vector2(2, 2);
			pulse = Make<TimeScale>();
			pulse.times = new[] { 1f, 1f }; pulse.scales = new[] { new Vector2(4, 4), Vector2.zero };
		});
		EngineHost.Frame(0.5f);
		// Pulse goes from its starting scale 1 toward 4 over its first second, so at half way it
		// reads 1 + 3 * 0.5 = 2.5. Grow reads 1 half way to 2.
		Assert.Equal(1f, grow.transform.localScale.x, 3);
		Assert.Equal(2.5f, pulse.transform.localScale.x, 3);
		EngineHost.Frame(0.6f);
		Assert.Equal(2f, grow.transform.localScale.x, 3);
		// At 1.1 s the pulse is expected at exactly 4, not 3.6, so the 0.1 s past the first
		// segment does not carry over. The next 0.5 s takes it half way from 4 to 0, which is 2.
		Assert.Equal(4f, pulse.transform.localScale.x, 3);
		EngineHost.Frame(0.5f);
		Assert.Equal(2f, pulse.transform.localScale.y, 3);
	}

	[Fact]
	public void TimerRendererShowsTheFlooredDigitInTheLastTenSeconds() {
		Sprite[] digits = new Sprite[11];
		for (int i = 0; i < digits.Length; i++) digits[i] = new Sprite { name = "digit" + i };
		TimerRenderer timer = null;
		EngineHost.Build(() => { timer = Make<SpriteRenderer>().gameObject.AddComponent<TimerRenderer>(); timer.numbers = digits; });
		EngineHost.Frame();
		SpriteRenderer shown = timer.GetComponent<SpriteRenderer>();
		Assert.False(shown.enabled);
		timer.timeLeft = 3.7f;
		EngineHost.Frame();
		Assert.True(shown.enabled);
		// Sprites floor the time, so 3.7 shows digit3, while the text mode labels the same time
		// "4".
		Assert.Equal("digit3", shown.sprite.name);
		timer.usingSprites = false;
		EngineHost.Frame();
		Assert.Contains("4", GUI.labels);
	}

	[Fact]
	public void WindmillSpinsItsSpeedInDegreesPerSecond() {
		Windmill mill = Make<Windmill>();
		mill.spinSpeed = 90;
		EngineHost.Frame(0.5f);
		// 90 degrees a second for 0.5 s gives 45.
		Assert.Equal(45f, mill.transform.eulerAngles.z, 2);
	}

	[Fact]
	public void TestTextJoinsTheNonEmptyLines() {
		TestText caption = null;
		EngineHost.Build(() => {
			caption = Make<TextMesh>().gameObject.AddComponent<TestText>();
			caption.line1 = "A"; caption.line2 = ""; caption.line3 = "C";
		});
		EngineHost.Frame();
		// The empty line2 is dropped together with its line break.
		Assert.Equal("A\nC", caption.GetComponent<TextMesh>().text);
	}
}
