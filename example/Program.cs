using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays the engine's part: loads the first scene and runs frames of 1/60 s. Each line of standard input is a key
/// name (up, down, left, right, enter, escape, space, or a letter: z is jump and menu next, x punch and back, v
/// taunt), optionally followed by how many frames to hold it (default 1), after which 10 more frames run;
/// a blank line runs 30 frames.
/// It prints what a player would see change, and ends when the game quits or a few seconds after the input ends.
/// </summary>
public static class Program {
	static readonly Dictionary<string, KeyCode> keyNames = new Dictionary<string, KeyCode> {
		{ "up", KeyCode.UpArrow }, { "down", KeyCode.DownArrow }, { "left", KeyCode.LeftArrow }, { "right", KeyCode.RightArrow },
		{ "enter", KeyCode.Return }
	};
	static readonly Dictionary<string, string> shown = new Dictionary<string, string>();

	public static void Main() {
		Scenes.Register();
		shown["transition"] = "off";
		Application.LoadLevel(0);
		Run(30);
		string line;
		while (!EngineHost.quitRequested && (line = Console.ReadLine()) != null) {
			string[] words = line.Trim().ToLower().Split(' ', StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0) {
				Run(30);
				continue;
			}
			KeyCode key;
			if (!keyNames.TryGetValue(words[0], out key) && !Enum.TryParse(words[0], true, out key)) {
				Console.WriteLine("unknown key: " + words[0]);
				continue;
			}
			EngineHost.Press(key);
			Run(words.Length > 1 ? int.Parse(words[1]) : 1);
			EngineHost.Release(key);
			Run(10);
		}
		Run(300);
		Console.WriteLine(EngineHost.quitRequested ? "the game quit" : "input ended");
	}

	static void Run(int frames) {
		for (int i = 0; i < frames && !EngineHost.quitRequested; i++) {
			EngineHost.Frame();
			Report(i == frames - 1);
		}
	}

	//prints what a player sees change (where the players are, at the end of a run of frames)
	static void Report(bool positions) {
		Show("scene", Application.loadedLevelName);
		MenuObject item = MenuObject.GetCurrSelected();
		Show("menu", item ? item.name : null);
		LevelTransition transition = LevelTransition.instance;
		Show("transition", transition ? "on" : "off");
		Show("transition text", transition && transition.transitionText.text != "" ? transition.transitionText.text : null);
		foreach (CharacterSelect slot in UnityEngine.Object.FindObjectsOfType<CharacterSelect>()) {
			Show("slot " + (slot.playerNum + 1), slot.nameText.text != "" ? slot.state + " " + slot.nameText.text : null);
		}
		GameObject[] players = GameObject.FindGameObjectsWithTag("Player");
		Show("players", players.Length > 0 ? players.Length.ToString() : null);
		for (int i = 0; positions && i < players.Length; i++) {
			Vector3 p = players[i].transform.position;
			Show("player " + (players[i].GetComponent<MovementController>().playerNum + 1), "at (" + Mathf.RoundToInt(p.x) + ", " + Mathf.RoundToInt(p.y) + ")");
		}
		if (GameManager.instance) {
			string scores = "";
			for (int i = 0; i < 9; i++) {
				scores += GameManager.instance.getScore(i) > 0 ? " player " + (i + 1) + ": " + GameManager.instance.getScore(i) : "";
			}
			Show("scores", scores != "" ? scores.Trim() : null);
		}
	}

	static void Show(string what, string value) {
		string before;
		if (value != null && (!shown.TryGetValue(what, out before) || before != value)) {
			Console.WriteLine(what + ": " + value);
		}
		shown[what] = value;
	}
}
