using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// The bindings of the 9 players: a keyboard code and a controller button for each input.
/// Controller buttons are kept as JoystickButton0..19 and read on the player's own pad.
/// </summary>
public static class CustomInput {
	public enum InputIndex { Up, Down, Left, Right, Jump, Attack, Taunt, Start }

	public static bool blockInputs = false;
	public static bool lastWasKeyboard = true;

	const int players = 9;
	static int[][] codes;
	static int[][] joyCodes;
	static int[] keyboardKeys;

	static readonly int[] defaultKeys = {
		(int)KeyCode.UpArrow, (int)KeyCode.DownArrow, (int)KeyCode.LeftArrow, (int)KeyCode.RightArrow,
		(int)KeyCode.Z, (int)KeyCode.X, (int)KeyCode.V, (int)KeyCode.Return
	};
	// A pad steers with buttons too, but its directions have no default: ControlsMenu and TestInput bind them (CheckControllers).
	static readonly int[] defaultJoy = { 0, 0, 0, 0,
		(int)KeyCode.JoystickButton0, (int)KeyCode.JoystickButton1,
		(int)KeyCode.JoystickButton3, (int)KeyCode.JoystickButton7
	};

	/// <summary>
	/// Reads the bindings back from the save file; a player without saved bindings gets the defaults.
	/// </summary>
	public static void Init() {
		codes = new int[players][];
		joyCodes = new int[players][];
		int[][] saved = SaveManager.saveFile.customInputCodes;
		int[][] savedJoy = SaveManager.saveFile.customInputJoyCodes;
		for (int p = 0; p < players; p++) {
			ResetToDefault(p);
			if (saved != null && p < saved.Length && saved[p] != null && saved[p].Length == GetInputCount()) {
				codes[p] = (int[])saved[p].Clone();
			}
			if (savedJoy != null && p < savedJoy.Length && savedJoy[p] != null && savedJoy[p].Length == GetInputCount()) {
				joyCodes[p] = (int[])savedJoy[p].Clone();
			}
		}
	}

	static void CheckInit() {
		if (codes == null) {
			Init();
		}
	}

	public static void Save() {
		CheckInit();
		SaveManager.saveFile.customInputCodes = new int[players][];
		SaveManager.saveFile.customInputJoyCodes = new int[players][];
		for (int p = 0; p < players; p++) {
			SaveManager.saveFile.customInputCodes[p] = (int[])codes[p].Clone();
			SaveManager.saveFile.customInputJoyCodes[p] = (int[])joyCodes[p].Clone();
		}
		SaveManager.saveFile.controlsOptionsSaved = true;
		SaveManager.FileSave();
	}

	/// <summary>
	/// Only player 0 (the keyboard) has default keys.
	/// </summary>
	public static void ResetToDefault(int player) {
		CheckInit();
		codes[player] = player == 0 ? (int[])defaultKeys.Clone() : new int[GetInputCount()];
		joyCodes[player] = (int[])defaultJoy.Clone();
	}

	public static void ResetToDefault() {
		for (int p = 0; p < players; p++) {
			ResetToDefault(p);
		}
	}

	public static int GetInputCount() {
		return Enum.GetValues(typeof(InputIndex)).Length;
	}

	public static void Set(int player, InputIndex input, int code) {
		CheckInit();
		codes[player][(int)input] = code;
	}

	public static void SetJoy(int player, InputIndex input, int code) {
		CheckInit();
		joyCodes[player][(int)input] = ToButton(code);
	}

	/// <summary>
	/// Takes the code from the player's other inputs; returns the name of the one that had it, or "".
	/// </summary>
	public static string Unbind(int code, int player, int input) {
		CheckInit();
		bool joy = code >= (int)KeyCode.JoystickButton0;
		int[] bound = joy ? joyCodes[player] : codes[player];
		int tarCode = joy ? ToButton(code) : code;
		string replaced = "";
		for (int i = 0; i < bound.Length; i++) {
			if (i != input && bound[i] == tarCode) {
				bound[i] = 0;
				replaced = ((InputIndex)i).ToString().ToLower();
			}
		}
		return replaced;
	}

	// The code of the player's keyboard key for an input, 0 when unbound.
	public static int GetKey(int player, InputIndex input) {
		CheckInit();
		return codes[player][(int)input];
	}

	// The code of the input's button on the player's pad (players 1 to 8 own pads 1 to 8), 0 when none.
	public static int GetJoy(int player, InputIndex input) {
		CheckInit();
		int button = joyCodes[player][(int)input];
		if (button == 0 || player < 1) {
			return 0;
		}
		return (int)KeyCode.Joystick1Button0 + (player - 1) * 20 + button - (int)KeyCode.JoystickButton0;
	}

	public static int CheckKeys() {
		foreach (int key in KeyboardKeys()) {
			if (Input.GetKey((KeyCode)key)) {
				return key;
			}
		}
		return 0;
	}

	public static int CheckKeysDown() {
		foreach (int key in KeyboardKeys()) {
			if (Input.GetKeyDown((KeyCode)key)) {
				return key;
			}
		}
		return 0;
	}

	public static int CheckControllers() {
		for (int code = (int)KeyCode.JoystickButton0; code <= (int)KeyCode.Joystick8Button19; code++) {
			if (Input.GetKey((KeyCode)code)) {
				return code;
			}
		}
		return 0;
	}

	public static int CheckControllersDown() {
		for (int code = (int)KeyCode.JoystickButton0; code <= (int)KeyCode.Joystick8Button19; code++) {
			if (Input.GetKeyDown((KeyCode)code)) {
				return code;
			}
		}
		return 0;
	}

	public static string ToString(int player, int input) {
		CheckInit();
		return ToString(codes[player][input]);
	}

	public static string JoyToString(int player, int input) {
		CheckInit();
		return ToString(joyCodes[player][input]);
	}

	/// <summary>
	/// Names a keyboard key or a controller button; 0 is "none".
	/// </summary>
	public static string ToString(int code) {
		if (code == 0) {
			return "none";
		}
		if (code >= (int)KeyCode.JoystickButton0) {
			return "button " + (ToButton(code) - (int)KeyCode.JoystickButton0);
		}
		return ((KeyCode)code).ToString().ToLower();
	}

	public static new string ToString() {
		CheckInit();
		string all = "";
		for (int p = 0; p < players; p++) {
			all += "Player " + p + ":";
			for (int i = 0; i < GetInputCount(); i++) {
				all += " " + (InputIndex)i + "=" + ToString(codes[p][i]) + "/" + ToString(joyCodes[p][i]);
			}
			all += "\n";
		}
		return all;
	}

	// Any pad's button n becomes JoystickButton n.
	static int ToButton(int code) {
		if (code < (int)KeyCode.JoystickButton0) {
			return code;
		}
		return (int)KeyCode.JoystickButton0 + (code - (int)KeyCode.JoystickButton0) % 20;
	}

	// Every keyboard key, without the mouse buttons.
	static int[] KeyboardKeys() {
		if (keyboardKeys == null) {
			List<int> keys = new List<int>();
			foreach (int key in Enum.GetValues(typeof(KeyCode))) {
				if (key > 0 && key < (int)KeyCode.Mouse0) {
					keys.Add(key);
				}
			}
			keyboardKeys = keys.ToArray();
		}
		return keyboardKeys;
	}
}
