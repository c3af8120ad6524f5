// Stand-in for the engine (Unity): Input, the keys, mouse and plugged pads as the host feeds them.
using System.Collections.Generic;

namespace UnityEngine {
	public static class Input {
		static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
		static readonly List<string> pads = new List<string>();
		public static Vector3 mousePosition;
		internal static void SetKey(KeyCode key, bool pressed) {
			if (pressed && held.Add(key)) down.Add(key);
			if (!pressed && held.Remove(key)) up.Add(key);
		}
		internal static void EndFrame() { down.Clear(); up.Clear(); }
		internal static void Reset() { held.Clear(); EndFrame(); mousePosition = Vector3.zero; pads.Clear(); }
		// As in the engine, an unplugged pad leaves an empty name at its place.
		internal static void PlugPad(int number, bool plugged) {
			while (pads.Count < number) pads.Add("");
			pads[number - 1] = plugged ? "Pad " + number : "";
		}

		public static bool GetKey(KeyCode key) { return held.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return up.Contains(key); }
		public static bool GetMouseButton(int button) { return GetKey(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }
		public static string[] GetJoystickNames() { return pads.ToArray(); }
	}
}
