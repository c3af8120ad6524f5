/*
 * Drives menu items with simulated key taps, mouse positions and frames, then checks which item is
 * selected or activated, what is shown and which menu sound plays. MenuWorld puts the shared
 * statics back to their defaults in its constructor and again on dispose, so no test leaks
 * settings into the next: bindings, input blocking, pause, save file, language, options, volumes
 * and resolution. Dispose also fails the test if the frame loop collected script exceptions. Each
 * test builds its objects inside EngineHost.Build and calls Settle so the selected item accepts
 * input. It then taps keys and asserts.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Menu tests start, and leave, with the default bindings, menu input free, the options and the screen at
/// their defaults. Keys are tapped as a player would: one frame down, then time for the menu to settle.</summary>
public abstract class MenuWorld : World, System.IDisposable {
	/// <summary>
	/// Under the default bindings that Free restores, Z works as menu next and X as menu back, and
	/// the arrows move the selection.
	/// </summary>
	protected const KeyCode Left = KeyCode.LeftArrow, Right = KeyCode.RightArrow, Up = KeyCode.UpArrow, Down = KeyCode.DownArrow,
		Next = KeyCode.Z, Back = KeyCode.X;

	/// <summary>
	/// The reset runs before the test as well, because the statics may still hold what an earlier
	/// test or class left.
	/// </summary>
	protected MenuWorld() { Free(); }

	// A script's exception is swallowed by the frame loop as by the engine; here it fails the test.
	void System.IDisposable.Dispose() {
		// The errors are copied first and asserted last, so Free and the base Dispose still run
		// when the assertion throws.
		System.Exception[] errors = EngineHost.errors.ToArray();
		Free();
		Dispose();
		Assert.Empty(errors);
	}

	static void Free() {
		CustomInput.ResetToDefault();
		// Both flags are cleared in one chained assignment; either one left true would hold back
		// the taps the tests send.
		CustomInput.blockInputs = InputParser.pause = false;
		SaveManager.saveFile = new SaveManager.SaveFile();
		LocalizationDictionary.language = Language.English;
		MenuObjectSettings.fun = FunTypes.enabled;
		MenuObjectSettings.musicVolume = MenuObjectSettings.sfxVolume = MenuObjectSettings.voicesVolume = 1;
		SoundManager.sfxVol = SoundManager.playerVol = 1;
		MusicManager.SetVolume(1);
		// The screen size is shared state; the mouse tests turn world points into screen points
		// through the camera.
		Screen.SetResolution(1280, 720, false);
	}

	/// <summary>
	/// Replaces MenuObject's own Activate with a counter, so a test can check exactly how many
	/// times the item fired.
	/// </summary>
	protected class Probe : MenuObject {
		public int activations;
		protected override void Activate() { activations++; }
	}

	// The selected item's input delay and any cooldown left from before run out.
	protected static void Settle() { EngineHost.Run(0.4f); }

	protected static void Tap(params KeyCode[] keys) {
		// Each key gets a full tap of its own, in the order given, so ten Ups step the item ten
		// times.
		foreach (KeyCode key in keys) World.Tap(key);
	}

	protected static Camera MouseCamera() {
		// The camera sits at z = -10, in front of items built at z = 0, and the ClickCheck
		// component goes on the camera's object.
		Camera camera = MainCamera(new Vector3(0, 0, -10));
		camera.gameObject.AddComponent<ClickCheck>();
		return camera;
	}

	protected static LocalizedText Text(string name) {
		// The text component goes on an object that has a MeshRenderer; the settings test later
		// reads a TextMesh from this object.
		return Make<MeshRenderer>(name).gameObject.AddComponent<LocalizedText>();
	}
}

/// <summary>
/// Each test builds a small menu, lets it settle and drives it through the keys or the mouse.
/// </summary>
public class MenuTests : MenuWorld {
	[Fact]
	public void DirectionKeysStepAlongTheLinksRepeatWhenHeldAndBackFollowsBack() {
		MenuObject[] m = null;
		EngineHost.Build(() => {
			// Builds six items, A to F. The links are A→B→C→D to the right, D back left to C, and
			// A down to E and E up to A. C's back link leads to A and A's next leads to F.
			m = "ABCDEF".Select(n => Make<MenuObject>(n.ToString())).ToArray();
			m[0].selected = true;
			m[0].right = m[1].gameObject; m[1].right = m[2].gameObject; m[2].right = m[3].gameObject; m[3].left = m[2].gameObject;
			m[0].down = m[4].gameObject; m[4].up = m[0].gameObject; m[2].back = m[0].gameObject;
			// While A's galleryItem holds this locked key, Next leaves A selected; once it is
			// emptied, Next follows the link to F.
			m[0].next = m[5].gameObject; m[0].galleryItem = "ART_Locked";
		});
		Settle();
		Tap(Down);
		Assert.True(m[4].selected && !m[0].selected);
		Assert.True(Playing("MenuDown"));
		Tap(Up);
		Assert.True(m[0].selected && Playing("MenuUp"));
		// Holding Right steps once to B within 0.6 s. Another 0.8 s of holding repeats two more
		// steps, B→C→D, and exactly one item is selected throughout.
		EngineHost.Press(Right);
		EngineHost.Run(0.6f);
		Assert.True(m[1].selected);
		EngineHost.Run(0.8f);
		EngineHost.Release(Right);
		Assert.True(m[3].selected);
		Assert.Single(m, i => i.selected);
		// The held repeat can leave a cooldown, so Settle lets it run out before the next tap.
		Settle();
		Tap(Left);
		Assert.True(m[2].selected);
		// From C, Back follows C's back link to A rather than any left link, and plays the
		// deselect sound.
		Tap(Back);
		Assert.True(m[0].selected && Playing("MenuDeselect"));
		Tap(Next);
		Assert.True(m[0].selected);
		m[0].galleryItem = "";
		Tap(Next);
		Assert.True(m[5].selected && Playing("MenuSelect"));
	}

	[Fact]
	public void NextActivatesOnceAndAgainOnlyAfterASecond() {
		Probe item = null;
		// A second Next straight after the first is ignored; another one is accepted only after a
		// further second has passed.
		EngineHost.Build(() => { item = Make<Probe>("Item"); item.selected = true; item.activateWithMenuNext = true; });
		Settle();
		Tap(Next);
		Assert.Equal(1, item.activations);
		Assert.True(Playing("MenuSelect"));
		Tap(Next);
		Assert.Equal(1, item.activations);
		EngineHost.Run(1f);
		Tap(Next);
		Assert.Equal(2, item.activations);
	}

	[Fact]
	public void ALimitedItemTakesOnlyAllowedPlayersAndAHeldEnterOnce() {
		Probe item = null;
		// With limitedPlayers set, Next does nothing until AllowToActivate(0, true). Holding
		// Return for 2.5 s afterwards adds only one activation, even though more than the
		// one-second gap passes.
		EngineHost.Build(() => { item = Make<Probe>("Item"); item.selected = item.activateWithMenuNext = item.limitedPlayers = true; });
		Settle();
		Tap(Next);
		Assert.Equal(0, item.activations);
		item.AllowToActivate(0, true);
		Tap(Next);
		Assert.Equal(1, item.activations);
		EngineHost.Run(1f);
		EngineHost.Press(KeyCode.Return);
		EngineHost.Run(2.5f);
		Assert.Equal(2, item.activations);
	}

	[Fact]
	public void HoverMovesTheSelectionAndAClickActivatesTheItemUnderTheMouse() {
		Camera camera = null;
		Probe a = null, b = null;
		MenuObjectTouchscreen arrow = null;
		// Two probes sit 3 apart, and the arrow is a touchscreen item whose menuObject is B.
		// Hovering over A selects A, hovering over the arrow selects B, and clicking on A selects
		// and activates A alone.
		EngineHost.Build(() => {
			camera = MouseCamera();
			a = Make<BoxCollider>("A").gameObject.AddComponent<Probe>();
			b = Make<BoxCollider>("B").gameObject.AddComponent<Probe>();
			b.transform.position = new Vector3(3, 0, 0);
			b.selected = true;
			arrow = Make<BoxCollider>("ArrowOfB").gameObject.AddComponent<MenuObjectTouchscreen>();
			arrow.transform.position = new Vector3(3, 2, 0);
			arrow.menuObject = b;
		});
		Settle();
		EngineHost.SetMouse(camera.WorldToScreenPoint(a.transform.position));
		EngineHost.Frame();
		Assert.True(a.selected && !b.selected);
		EngineHost.SetMouse(camera.WorldToScreenPoint(arrow.transform.position));
		EngineHost.Frame();
		Assert.True(b.selected && !a.selected);
		Click(camera, a);
		Assert.True(a.selected && !b.selected);
		Assert.Equal(1, a.activations);
		Assert.Equal(0, b.activations);
	}

	[Fact]
	public void APasswordDigitWrapsBothWays() {
		TextMesh text = null;
		// The digit starts at "0". Ten Ups wrap it round to "0" again, and one Down from "0" wraps
		// back to "9".
		EngineHost.Build(() => { text = Make<TextMesh>("Digit"); text.gameObject.AddComponent<MenuObjectPassword>().selected = true; });
		Settle();
		Assert.Equal("0", text.text);
		Tap(Enumerable.Repeat(Up, 10).ToArray());
		Assert.Equal("0", text.text);
		Tap(Down);
		Assert.Equal("9", text.text);
	}

	[Fact]
	public void TheQuitItemAsksTheApplicationToQuit() {
		// Activating the exit item only records the request on the host, so quitRequested can be
		// checked without the process ending.
		EngineHost.Build(() => { MenuObjectExit exit = Make<MenuObjectExit>(); exit.selected = exit.activateWithMenuNext = true; });
		Settle();
		Tap(Next);
		Assert.True(EngineHost.quitRequested);
	}

	[Fact]
	public void AJumpItemHandsTheSelectionToTheNewMenu() {
		MenuObjectJumpToMenu jump = null;
		MenuObject first = null;
		EngineHost.Build(() => {
			jump = Make<MenuObjectJumpToMenu>("Options");
			first = Make<MenuObject>("FirstOption");
			// selectedFirst is the item the new menu selects. The jump item gives up its own
			// selection, and GetCurrSelected then reports the new item.
			jump.selected = jump.activateWithMenuNext = true; jump.selectedFirst = first.gameObject;
		});
		Settle();
		Tap(Next);
		Assert.True(first.selected && !jump.selected);
		Assert.Same(first, MenuObject.GetCurrSelected());
	}

	[Fact]
	public void SelectByGameModePicksTheModesEntryOrElseTheFirst() {
		MenuObject[] gotos = null;
		EngineHost.Build(() => {
			// GameManagerObject supplies the GameManager whose gameMode the selector reads.
			Scenes.GameManagerObject();
			gotos = new[] { Make<MenuObject>("Run"), Make<MenuObject>("King"), Make<MenuObject>("Arena") };
		});
		// The mode is set before each SelectByGameMode is made, so the selector sees it on its
		// first frame. Mode 2 picks the second entry; mode 5, with only three entries, falls back
		// to the first.
		GameManager.instance.gameMode = 2;
		Make<SelectByGameMode>().gotos = gotos;
		EngineHost.Frame();
		Assert.True(gotos[1].selected);
		GameManager.instance.gameMode = 5;
		Make<SelectByGameMode>().gotos = gotos;
		EngineHost.Frame();
		Assert.True(gotos[0].selected && !gotos[1].selected);
	}

	[Fact]
	public void SettingsVisibilityWritesTheValueOnlyWhenItChanges() {
		// The statics are set before the build, so the first frame writes "10" to the text and
		// places the slider at x = 2 + 0.25 × (6 − 2) = 3.
		MenuObjectSettings.rounds = 10;
		MenuObjectSettings.musicVolume = 0.25f;
		SettingsVisibility rounds = null, slider = null;
		EngineHost.Build(() => {
			rounds = Text("Rounds").gameObject.AddComponent<SettingsVisibility>();
			rounds.getInfoFrom = Settings.rounds;
			slider = Make<SettingsVisibility>("MusicSlider");
			slider.getInfoFrom = Settings.musicVol; slider.sliderXAtZero = 2; slider.sliderXAtOne = 6;
		});
		EngineHost.Frame();
		TextMesh text = rounds.GetComponent<TextMesh>();
		Assert.Equal("10", text.text);
		// Text overwritten from outside survives two frames while the rounds value stays the same.
		// Changing rounds to 15 rewrites the text on the next frame.
		text.text = "written elsewhere";
		EngineHost.Frames(2);
		Assert.Equal("written elsewhere", text.text);
		MenuObjectSettings.rounds = 15;
		EngineHost.Frame();
		Assert.Equal("15", text.text);
		Assert.Equal(3f, slider.transform.localPosition.x, 3);
	}

	[Fact]
	public void TheSelectedItemPopsOutAndTheFlagsShowItByModeAndControllers() {
		MenuObject b = null;
		MenuVisibility runOnly = null, twoPads = null;
		EngineHost.Build(() => {
			Scenes.GameManagerObject();
			MenuObject a = Make<MenuObject>("A");
			// B has a SpriteRenderer and MenuVisibility: grey while unselected, red and moved to
			// the asserted position once Right selects it. The two flag objects watch A. One is
			// shown only in game mode 1; the other only when two controllers are counted.
			b = Make<SpriteRenderer>("B").gameObject.AddComponent<MenuObject>();
			a.selected = true; a.right = b.gameObject;
			MenuVisibility look = b.gameObject.AddComponent<MenuVisibility>();
			look.moveWhenSelect = true; look.colourWhenSelected = Color.red; look.colourWhenUnselected = Color.grey;
			runOnly = Make<SpriteRenderer>("RunOnly").gameObject.AddComponent<MenuVisibility>();
			runOnly.lookAt = a.gameObject; runOnly.visibleInGameModes = new[] { 1 };
			twoPads = Make<SpriteRenderer>("TwoPads").gameObject.AddComponent<MenuVisibility>();
			twoPads.lookAt = a.gameObject; twoPads.withAmountOfControllers = 2;
		});
		GameManager.instance.gameMode = 1;
		Settle();
		SpriteRenderer sprite = b.GetComponent<SpriteRenderer>();
		Assert.Equal(Color.grey, sprite.color);
		Assert.True(runOnly.GetComponent<Renderer>().enabled);
		Assert.False(twoPads.GetComponent<Renderer>().enabled);
		// Plugging in a second pad makes the two-controller flag visible on the next frame.
		EngineHost.PlugPad(1, true);
		EngineHost.Frame();
		Assert.True(twoPads.GetComponent<Renderer>().enabled);
		Tap(Right);
		Assert.Equal(Color.red, sprite.color);
		Assert.Equal(new Vector3(0.5f, 0.5f, 0), b.transform.position);
		GameManager.instance.gameMode = 2;
		EngineHost.Frame();
		Assert.False(runOnly.GetComponent<Renderer>().enabled);
	}

	[Fact]
	public void HoverColoursOnlyWhileTheMouseIsOverAndNotDuringTheClickCooldown() {
		Camera camera = null;
		MouseOverVisibility hover = null;
		EngineHost.Build(() => {
			camera = MainCamera(new Vector3(0, 0, -10));
			hover = Make<BoxCollider>("Button").gameObject.AddComponent<MouseOverVisibility>();
			hover.gameObject.AddComponent<SpriteRenderer>();
			hover.colourWhenSelected = Color.red; hover.colourWhenUnselected = Color.grey;
		});
		SpriteRenderer sprite = hover.GetComponent<SpriteRenderer>();
		Vector3 over = camera.WorldToScreenPoint(hover.transform.position);
		// With a zero cooldown, hovering colours the button red and moving the mouse off turns it
		// grey. With 0.2 s of cooldown left, hovering over it one frame later keeps it grey.
		ClickCheck.clickCooldown = 0;
		EngineHost.SetMouse(over);
		EngineHost.Frame();
		Assert.Equal(Color.red, sprite.color);
		EngineHost.SetMouse(Vector3.zero);
		EngineHost.Frame();
		Assert.Equal(Color.grey, sprite.color);
		ClickCheck.clickCooldown = 0.2f;
		EngineHost.SetMouse(over);
		EngineHost.Frame();
		Assert.Equal(Color.grey, sprite.color);
	}
}
