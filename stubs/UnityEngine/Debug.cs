// Stand-in for the engine (Unity): Debug, the console log (lines drawn for debugging are not shown).
using System;

namespace UnityEngine {
	public static class Debug {
		public static bool logEnabled = Environment.GetEnvironmentVariable("UNITY_LOG") == "1";
		/// <summary>
		/// Log and LogWarning print nothing unless UNITY_LOG is 1; Unity always logs them.
		/// </summary>
		public static void Log(object message) { if (logEnabled) Console.WriteLine(message); }
		public static void LogWarning(object message) { Log(message); }
		public static void LogError(object message) { Console.Error.WriteLine(message); }
		public static void LogException(Exception e) { EngineHost.Report(e); }
		public static void DrawLine(Vector3 start, Vector3 end) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
		public static void DrawRay(Vector3 start, Vector3 dir) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
	}
}
