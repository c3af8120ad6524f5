// Stand-in for the engine (Unity): Time, the yield instructions and AsyncOperation.
namespace UnityEngine {
	public static class Time {
		public static float deltaTime, unscaledDeltaTime, time, unscaledTime, realtimeSinceStartup, timeSinceLevelLoad;
		public static float fixedDeltaTime = 0.02f, timeScale = 1f;
		public static int frameCount;
		internal static void BeginFrame(float dt) {
			unscaledDeltaTime = dt;
			deltaTime = dt * timeScale;
			// realtimeSinceStartup grows only by each frame's dt here, not by wall-clock time as
			// in Unity.
			time += deltaTime; unscaledTime += dt; realtimeSinceStartup += dt; timeSinceLevelLoad += deltaTime;
			frameCount++;
		}
		internal static void Reset() {
			deltaTime = unscaledDeltaTime = time = unscaledTime = realtimeSinceStartup = timeSinceLevelLoad = 0;
			fixedDeltaTime = 0.02f; timeScale = 1f; frameCount = 0;
		}
	}

	public class YieldInstruction { }
	public sealed class WaitForSeconds : YieldInstruction {
		internal float seconds, until;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}
	public sealed class WaitForEndOfFrame : YieldInstruction { }
	public sealed class WaitForFixedUpdate : YieldInstruction { }

	public class AsyncOperation : YieldInstruction {
		internal int level;
		public bool allowSceneActivation = true;
		public float progress;
		public bool isDone;
		internal void Done() { progress = 1f; isDone = true; }
	}
}
