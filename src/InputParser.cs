using UnityEngine;

/// <summary>
/// Menu and player input over CustomInput's bindings: controller 0 is the keyboard, 1 to 8 the pads.
/// </summary>
public static class InputParser {
	public static bool pause = false;

	const int players = 9;

	public static bool GetMenuNextDown() {
		return GetMenuNextDown(false);
	}

	public static bool GetMenuNextDown(bool ignorePause) {
		for (int p = 0; p < players; p++) {
			if (GetMenuNextDown(p, ignorePause)) {
				return true;
			}
		}
		return false;
	}

	public static bool GetMenuNextDown(int player, bool ignorePause) {
		return Read(player, CustomInput.InputIndex.Jump, ignorePause, true);
	}

	public static bool GetMenuBackDown() {
		return GetMenuBackDown(false);
	}

	public static bool GetMenuBackDown(bool ignorePause) {
		for (int p = 0; p < players; p++) {
			if (GetMenuBackDown(p, ignorePause)) {
				return true;
			}
		}
		return false;
	}

	public static bool GetMenuBackDown(int player, bool ignorePause) {
		return Read(player, CustomInput.InputIndex.Attack, ignorePause, true);
	}

	/// <summary>
	/// -1 to 1, + is right. The first controller that gives a direction wins.
	/// </summary>
	public static float GetHorizontal(bool ignorePause) {
		for (int p = 0; p < players; p++) {
			float value = GetHorizontal(p, ignorePause, false);
			if (value != 0) {
				return value;
			}
		}
		return 0;
	}

	/// <summary>
	/// With onlyDown, a direction counts only in the frame it is pressed.
	/// </summary>
	public static float GetHorizontal(int player, bool ignorePause, bool onlyDown) {
		return Axis(player, CustomInput.InputIndex.Left, CustomInput.InputIndex.Right, ignorePause, onlyDown);
	}

	/// <summary>
	/// -1 to 1, + is up.
	/// </summary>
	public static float GetVertical(bool ignorePause) {
		for (int p = 0; p < players; p++) {
			float value = GetVertical(p, ignorePause, false);
			if (value != 0) {
				return value;
			}
		}
		return 0;
	}

	public static float GetVertical(int player, bool ignorePause, bool onlyDown) {
		return Axis(player, CustomInput.InputIndex.Down, CustomInput.InputIndex.Up, ignorePause, onlyDown);
	}

	/// <summary>
	/// The keyboard and every connected pad.
	/// </summary>
	public static int ControllerCount() {
		int count = 1;
		foreach (string pad in Input.GetJoystickNames()) {
			if (!string.IsNullOrEmpty(pad)) {
				count++;
			}
		}
		return count;
	}

	/// <summary>
	/// The controller number of the first pad, -1 when there is none.
	/// </summary>
	public static int GetGamePad() {
		for (int c = 1; c < players; c++) {
			if (IsConnected(c)) {
				return c;
			}
		}
		return -1;
	}

	/// <summary>
	/// The controller sprite: 0 the keyboard, 1 a pad, -1 none.
	/// </summary>
	public static int GetPlayerType(int controller) {
		if (!IsConnected(controller)) {
			return -1;
		}
		return controller == 0 ? 0 : 1;
	}

	/// <summary>
	/// The channel sprite: the pad's number from 0, -1 none.
	/// </summary>
	public static int GetPlayerChannel(int controller) {
		if (!IsConnected(controller)) {
			return -1;
		}
		return controller == 0 ? 0 : controller - 1;
	}

	public static bool GetTouching(bool ignorePause) {
		return (ignorePause || !pause) && Input.GetMouseButton(0);
	}

	/// <summary>
	/// The touch in world space, on the main camera's plane.
	/// </summary>
	public static Vector3 GetTouchPos(bool ignorePause) {
		return Camera.main.ScreenPointToRay(Input.mousePosition).origin;
	}

	/// <summary>
	/// The engine has no way to shake a pad, so this does nothing.
	/// </summary>
	public static void Rumble(int player, int strength) {
	}

	static bool IsConnected(int controller) {
		if (controller == 0) {
			return true;
		}
		string[] pads = Input.GetJoystickNames();
		return controller > 0 && controller <= pads.Length && !string.IsNullOrEmpty(pads[controller - 1]);
	}

	static float Axis(int player, CustomInput.InputIndex negative, CustomInput.InputIndex positive, bool ignorePause, bool onlyDown) {
		float value = 0;
		if (Read(player, positive, ignorePause, onlyDown)) {
			value += 1;
		}
		if (Read(player, negative, ignorePause, onlyDown)) {
			value -= 1;
		}
		return value;
	}

	// The player's key or pad button for the input, held or pressed in this frame.
	static bool Read(int player, CustomInput.InputIndex input, bool ignorePause, bool onlyDown) {
		if ((pause && !ignorePause) || player < 0) {
			return false;
		}
		int key = CustomInput.GetKey(player, input);
		if (key != 0 && (onlyDown ? Input.GetKeyDown((KeyCode)key) : Input.GetKey((KeyCode)key))) {
			CustomInput.lastWasKeyboard = true;
			return true;
		}
		int button = CustomInput.GetJoy(player, input);
		if (button != 0 && (onlyDown ? Input.GetKeyDown((KeyCode)button) : Input.GetKey((KeyCode)button))) {
			CustomInput.lastWasKeyboard = false;
			return true;
		}
		return false;
	}
}
