/*
 * Tests the character select screen and the online menus around it, using key taps, pad presses,
 * touch clicks and Photon calls. The constructor puts the static network state back to offline
 * play, with all nine slots under local control and out of any game, and registers the example
 * scenes. SelectScreen builds the screen, keeps its CostumesManager in costumes and returns slot
 * 0's CharacterSelect, and tests compare that slot with what the manager records. Online builds a
 * NetworkManager that is already hosting and told to connect, while OnlineMenu reaches one through
 * the menu items a player would use. The last tests call small network helpers directly.
 */
using UnityEngine;
using Xunit;

public class CharacterSelectTests : World {
	/// <summary>
	/// Set inside SelectScreen's build step, so it stays null in tests that never call
	/// SelectScreen.
	/// </summary>
	CostumesManager costumes;

	public CharacterSelectTests() {
		// Photon's and NetworkManager's statics outlive the engine's reset: back to offline play, queued callbacks spent.
		PhotonNetwork.Disconnect();
		EngineHost.Frame();
		NetworkManager.instance = null;
		// All nine slots start locally controlled and out of any game, and the online tests check
		// which of these a room changes.
		for (int i = 0; i < 9; i++) {
			NetworkManager.slotsIControl[i] = NetworkManager.playersIControl[i] = true;
			NetworkManager.playersInGame[i] = false;
		}
		Scenes.Register();
	}

	// The example's screen, its start item kept from Next so that readying up starts nothing; slot 0 is the keyboard's.
	CharacterSelect SelectScreen(System.Action more = null) {
		EngineHost.Build(() => {
			// Read from the manager object this build creates, so costumes always belongs to this
			// test's screen.
			costumes = Scenes.GameManagerObject().GetComponent<CostumesManager>();
			Scenes.CharacterSelectScreen();
			GameObject.Find("start").GetComponent<MenuObject>().activateWithMenuNext = false;
			// more runs after the start item is switched off, so a caller can switch it back on,
			// as the minimum-players test does.
			if (more != null) more();
		});
		// The frame runs the new objects once before slot 0 is looked up.
		EngineHost.Frame();
		return Slot(0);
	}

	static CharacterSelect Slot(int playerNum) {
		// Array.Find gives null when no CharacterSelect has that playerNum.
		return System.Array.Find(Object.FindObjectsOfType<CharacterSelect>(), s => s.playerNum == playerNum);
	}

	// The touch back button, in front of the screen's camera, clicked through the frame loop's mouse messages.
	static void TouchBack() {
		Make<BoxCollider>("BackTouch").gameObject.AddComponent<HoldBackTouch>().transform.position = new Vector3(0, 0, 5);
	}

	static void ClickTouchBack() {
		Click(Camera.main, GameObject.Find("BackTouch").transform);
	}

	// A room hosted by a NetworkManager told to connect, as the online menu leaves it.
	static void Online() {
		EngineHost.Build(() => {
			// The manager object is made only when none exists, because Online is also called
			// after SelectScreen has already made one.
			if (!GameManager.instance) Scenes.GameManagerObject();
			// host is set in the build, while tryingToConnect is set afterwards. The four frames
			// that follow are what the tests rely on for a room to exist.
			Make<PhotonView>("_NetworkManager").gameObject.AddComponent<NetworkManager>().host = true;
		});
		NetworkManager.tryingToConnect = true;
		EngineHost.Frames(4);
	}

	[Fact]
	public void NextOnAnEmptySlotJoinsItAndShowsTheCharacterChoice() {
		CharacterSelect slot = SelectScreen();
		Tap(KeyCode.Z, 0.6f);
		Assert.Equal(CharacterSelectStates.characterSelect, slot.state);
		// The first player to join gets colour 0, named "red hue", and the name text takes that
		// colour.
		Assert.Equal(0, slot.currentColour);
		Assert.Equal(1, costumes.InSelection());
		Assert.True(slot.transform.Find("SpriteHue").GetComponent<MeshRenderer>().enabled);
		Assert.Equal("red hue", slot.nameText.text);
		Assert.Equal(costumes.GetColor(0), slot.nameText.color);
		Assert.Equal(CharacterSelectStates.inactive, Slot(1).state);
	}

	[Fact]
	public void LeftAndRightStepThroughTheSkeletonsAndTheUnlockedCharacters() {
		CharacterSelect slot = SelectScreen();
		UnlockTracker.SetUnlocked("CHAR_CLON");
		Tap(KeyCode.Z, 0.6f);
		int[] costume = { 1, 4, 1, 0 }; // val, the clone (past two locked characters), val, hue
		KeyCode[] keys = { KeyCode.RightArrow, KeyCode.RightArrow, KeyCode.LeftArrow, KeyCode.LeftArrow };
		// After each step the slot and CostumesManager must agree on the costume, and the colour
		// stays 0 throughout.
		for (int i = 0; i < keys.Length; i++) {
			Tap(keys[i]);
			Assert.Equal(costume[i], slot.currentCostume);
			Assert.Equal(costume[i], costumes.GetCostumeNum(0));
		}
		Assert.Equal(0, slot.currentColour);
	}

	[Fact]
	public void TheColourRowSkipsTakenColoursAndTheOutfitRowSkipsLockedOutfits() {
		CharacterSelect keyboard = SelectScreen();
		// Pad 1 joins first and takes colour 0, so the keyboard, joining second, gets colour 1.
		EngineHost.Tap(KeyCode.Joystick1Button0);
		Tap(KeyCode.Z, 0.6f);
		Assert.Equal(0, Slot(1).currentColour);
		Assert.Equal(1, keyboard.currentColour);
		Tap(KeyCode.DownArrow);
		Assert.Equal(CharacterSelectStates.colourSelect, keyboard.state);
		// Left from colour 1 would land on 0, which is taken, so the selection wraps round to 8.
		Tap(KeyCode.LeftArrow);
		Assert.Equal(8, costumes.GetColorNum(0)); // 0 is slot 1's
		Tap(KeyCode.DownArrow);
		// On the outfit row the first Right gives HAT and the next one wraps back to 0.
		Tap(KeyCode.RightArrow);
		Assert.Equal("HAT", costumes.costumes[keyboard.currentCostume].code);
		Tap(KeyCode.RightArrow);
		Assert.Equal(0, keyboard.currentCostume); // past the locked cape
	}

	[Fact]
	public void NextMakesTheSlotReadyAndBackTakesItBackThenOut() {
		CharacterSelect slot = SelectScreen();
		Tap(KeyCode.Z, 0.6f);
		// A second Next on a joined slot marks it ready in both the slot and CostumesManager, and
		// each Back undoes one step.
		Tap(KeyCode.Z);
		Assert.Equal(CharacterSelectStates.ready, slot.state);
		Assert.True(costumes.GetReadyPlayers(0));
		Tap(KeyCode.X);
		Assert.Equal(CharacterSelectStates.characterSelect, slot.state);
		Assert.False(costumes.GetReadyPlayers(0));
		Tap(KeyCode.X);
		Assert.Equal(CharacterSelectStates.inactive, slot.state);
		Assert.Equal(0, costumes.InSelection());
		// Leaving frees the slot's place in the selection count and turns its name text white.
		Assert.Equal(Color.white, slot.nameText.color);
	}

	[Fact]
	public void ASlotsLookFollowsItsStateAndItsController() {
		SpriteRenderer sign = null;
		// The sign hangs under Slot1. With visibleFromStart and visibleAfterConfirmation set, it
		// shows before anyone joins and after readying, but not while a character is being chosen.
		ControllerAppearance icons = SelectScreen(() => {
			sign = Make<SpriteRenderer>("Sign");
			sign.transform.parent = GameObject.Find("Slot1").transform;
			CharacterSelectVisibility visibility = sign.gameObject.AddComponent<CharacterSelectVisibility>();
			visibility.visibleFromStart = visibility.visibleAfterConfirmation = true;
			visibility.onlyWithCharacter = ""; // what a scene gives an unset string
		}).controllerAppearance[0];
		// One more frame lets the visibility script run before the first check.
		EngineHost.Frame();
		Assert.True(sign.enabled);
		Assert.False(icons.controller.enabled);
		Tap(KeyCode.Z, 0.6f);
		Assert.False(sign.enabled);
		Assert.True(icons.controller.enabled);
		Assert.Same(icons.controllerSprites[0], icons.controller.sprite); // the keyboard, which has no channel
		Assert.Null(icons.channel.sprite);
		Tap(KeyCode.Z);
		Assert.True(sign.enabled);
		// Pad 1 must be plugged in before its button can join slot 1. Its icons are then
		// controller sprite 1 and channel sprite 0.
		EngineHost.PlugPad(1, true);
		Tap(KeyCode.Joystick1Button0, 0.6f);
		ControllerAppearance pad = Slot(1).controllerAppearance[0];
		Assert.Same(pad.controllerSprites[1], pad.controller.sprite);
		Assert.Same(pad.channelSprites[0], pad.channel.sprite); // pad 1's channel
	}

	[Fact]
	public void TheStartWaitsForTheMinimumOfReadyPlayers() {
		SelectScreen(() => GameObject.Find("start").GetComponent<MenuObject>().activateWithMenuNext = true);
		// With a minimum of two, the keyboard's ready slot and an extra Next start nothing. Once
		// pad 1 has joined and readied, Next starts the game.
		GameManager.instance.setMinPlayers(2);
		Tap(KeyCode.Z, 0.6f);
		Tap(KeyCode.Z, 1.2f);
		Tap(KeyCode.Z, 1.2f);
		Assert.True(costumes.GetReadyPlayers(0));
		Assert.False(GameManager.instance.IsAGameRunning());
		Tap(KeyCode.Joystick1Button0, 0.6f);
		Tap(KeyCode.Joystick1Button0, 1.2f);
		Tap(KeyCode.Z);
		Assert.True(GameManager.instance.IsAGameRunning());
	}

	[Fact]
	public void AClickOnTheBackTouchLeavesTheSelectScreenForTheMenu() {
		SelectScreen(TouchBack);
		ClickTouchBack();
		// Three seconds cover the transition to Menu, and the touch-back flags must be clear by
		// then.
		EngineHost.Run(3f);
		Assert.Equal("Menu", Application.loadedLevelName);
		Assert.False(costumes.touchBackStart || costumes.touchBackEnd);
	}

	// The online menu: the item choosing the kind of game (selected), the password digits, then the connect item.
	static void OnlineMenu(System.Action<MenuObjectNetwork> kind, int digits = 0) {
		EngineHost.Build(() => {
			Scenes.GameManagerObject();
			Make<PhotonView>("_NetworkManager").gameObject.AddComponent<NetworkManager>();
			// The kind item starts selected and fires on Next, and kind sets which game it asks
			// for.
			MenuObject previous = Make<MenuObjectNetwork>("Kind");
			previous.selected = previous.activateWithMenuNext = true;
			kind((MenuObjectNetwork)previous);
			for (int i = 0; i < digits; i++) {
				MenuObjectPassword digit = Make<TextMesh>("Digit").gameObject.AddComponent<MenuObjectPassword>();
				digit.slotNumber = i;
				// The first digit follows the kind item through next, and each later digit follows
				// the one before through right, so Right moves between digits. The last item links
				// on to connect.
				if (i == 0) previous.next = digit.gameObject; else previous.right = digit.gameObject;
				previous = digit;
			}
			MenuObjectNetwork connect = Make<MenuObjectNetwork>("Connect");
			connect.activateWithMenuNext = connect.connect = true;
			// The connect item applies a password only when there are digits.
			connect.setPassword = digits > 0;
			connect.transition = Scenes.Transition();
			previous.next = connect.gameObject;
		});
		// After a short settle, one Next activates the selected kind item before the test's own
		// keys.
		EngineHost.Run(0.2f);
		Tap(KeyCode.Z, 0.2f);
	}

	[Fact]
	public void HostingAPrivateGameMakesARoomNamedByThePasswordWithThisClientAsMaster() {
		OnlineMenu(kind => kind.setPrivate = kind.setHost = true, 2);
		// 0 down: 9; the next digit: up: 1
		foreach (KeyCode key in new[] { KeyCode.DownArrow, KeyCode.RightArrow, KeyCode.UpArrow, KeyCode.Z }) Tap(key, 0.2f);
		EngineHost.Tap(KeyCode.Z);
		EngineHost.Frames(4);
		// The room name is "private" followed by the digits in order, here 9 then 1.
		Assert.Equal("private91", PhotonNetwork.room.name);
		Assert.True(PhotonNetwork.isMasterClient && !PhotonNetwork.offlineMode);
		// Only slot 0 joins the room as this client's, and slot 1 is no longer locally controlled.
		Assert.True(NetworkManager.slotsIControl[0] && NetworkManager.playersInGame[0]);
		Assert.False(NetworkManager.slotsIControl[1]);
		EngineHost.Run(3f);
		// Three seconds later scene 3 is loaded and the NetworkManager still exists.
		Assert.Equal(3, Application.loadedLevel);
		Assert.True(NetworkManager.instance);
	}

	[Fact]
	public void JoiningAPublicGameTakesASlotForEveryLocalPlayer() {
		OnlineMenu(kind => { kind.setPublic = kind.setJoin = true; kind.setGameMode = 2; kind.setNumberOfPlayers = 2; });
		EngineHost.Tap(KeyCode.Z);
		EngineHost.Frames(4);
		// The join ends with this client as master of a room, with game mode 2.
		Assert.True(PhotonNetwork.isMasterClient && PhotonNetwork.room != null);
		Assert.Equal(2, GameManager.instance.gameMode);
		// setNumberOfPlayers 2 takes slots 0 and 1 for this client under its own ID and leaves
		// slot 2.
		Assert.True(NetworkManager.slotsIControl[0] && NetworkManager.slotsIControl[1] && !NetworkManager.slotsIControl[2]);
		Assert.Equal(NetworkManager.instance.getID(), NetworkManager.playersControl[1]);
	}

	[Fact]
	public void OnlineBackAsksWhetherToLeaveThenBackStaysAndNextLeaves() {
		SelectScreen(TouchBack);
		Online();
		EngineHost.Run(0.3f);
		// Online, Back opens a DisconnectPrompt instead of leaving, and Back in the prompt closes
		// it while keeping the room.
		Tap(KeyCode.X);
		Assert.Single(Object.FindObjectsOfType<DisconnectPrompt>());
		Tap(KeyCode.X);
		Assert.Empty(Object.FindObjectsOfType<DisconnectPrompt>());
		Assert.True(NetworkManager.instance && PhotonNetwork.room != null);
		// The touch back button opens the same prompt, and closing it clears the NetworkManager's
		// touch-back flags.
		ClickTouchBack();
		Assert.Single(Object.FindObjectsOfType<DisconnectPrompt>());
		Tap(KeyCode.X);
		Assert.False(NetworkManager.instance.touchBackStart || NetworkManager.instance.touchBackEnd);
		Tap(KeyCode.X);
		// Next in the prompt leaves. The NetworkManager and the room are gone, Photon is offline,
		// slot 1 is local again and Menu follows.
		Tap(KeyCode.Z);
		Assert.Empty(Object.FindObjectsOfType<DisconnectPrompt>());
		Assert.True(NetworkManager.instance == null && PhotonNetwork.room == null && PhotonNetwork.offlineMode);
		Assert.True(NetworkManager.slotsIControl[1]);
		EngineHost.Run(3f);
		Assert.Equal("Menu", Application.loadedLevelName);
		Assert.Null(Object.FindObjectOfType<NetworkManager>());
	}

	[Fact]
	public void DestroyOnOnlineGoesOnlyWhenOnline() {
		// This one is made before any NetworkManager exists and must survive, while the one made
		// after Online must be gone within a frame.
		DestroyOnOnline offline = Make<DestroyOnOnline>();
		Online();
		DestroyOnOnline online = Make<DestroyOnOnline>();
		EngineHost.Frame();
		Assert.True(offline && !online);
	}

	[Fact]
	public void NetworkAideHandsBreaksAndSwitchesToItsObjectsByIndex() {
		NetworkAide aide = null;
		Breakable box = null;
		GameObject door = null;
		EngineHost.Build(() => {
			box = Make<Breakable>("Box");
			box.health = 3;
			door = new GameObject("Door");
			TriggerScript button = Make<TriggerScript>("Button");
			button.targets = new[] { door };
			aide = Make<PhotonView>("_NetworkAide").gameObject.AddComponent<NetworkAide>();
			aide.breakables = new[] { box };
			aide.triggers = new[] { button };
		});
		EngineHost.Frame();
		// Index 0 names the only breakable and lowers its health from 3 to 2. Index 1 is past the
		// end of breakables and changes nothing.
		aide.photonView.RPC("Break", PhotonTargets.All, 0, 1, -1, 0);
		aide.photonView.RPC("Break", PhotonTargets.All, 1, 1, -1, 0);
		Assert.Equal(2, box.health);
		// Trigger with false deactivates the button's target, and with true activates it.
		aide.photonView.RPC("Trigger", PhotonTargets.All, 0, false);
		Assert.False(door.activeSelf);
		aide.photonView.RPC("Trigger", PhotonTargets.All, 0, true);
		Assert.True(door.activeSelf);
	}
}
