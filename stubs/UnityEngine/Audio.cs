// Stand-in for the engine (Unity): audio sources and clips (nothing is heard), and a microphone that records
// what the host puts into its clip.
using System;

namespace UnityEngine {
	public class AudioClip : Object {
		public int samples = 44100, frequency = 44100;
		[NonSerialized] float[] sound;
		// Reads wrap around the clip's end; a clip nobody filled is silent.
		public bool GetData(float[] data, int offsetSamples) {
			for (int i = 0; i < data.Length; i++) data[i] = sound != null ? sound[(offsetSamples + i) % samples] : 0;
			return true;
		}
		public bool SetData(float[] data, int offsetSamples) {
			if (sound == null) sound = new float[samples];
			for (int i = 0; i < data.Length; i++) sound[(offsetSamples + i) % samples] = data[i];
			return true;
		}
	}

	public class AudioSource : Behaviour {
		public AudioClip clip;
		public float volume = 1f, pitch = 1f, spatialBlend;
		public bool loop;
		[NonSerialized] bool playing;
		[NonSerialized] float position;
		public bool isPlaying { get { return playing; } }
		public int timeSamples { get { return (int)position; } set { position = value; } }

		public void Play() { if (clip != null) { playing = true; } }
		public void Stop() { playing = false; position = 0; }
		public void Pause() { playing = false; }

		internal void Advance(float dt) {
			if (!playing || clip == null) return;
			position += clip.frequency * pitch * dt;
			if (position < clip.samples) return;
			if (loop) position %= clip.samples; else Stop();
		}
	}

	/// <summary>One device: Start records into a new clip, and the recording head advances with time at the clip's
	/// frequency, wrapping at its end.</summary>
	public static class Microphone {
		internal static AudioClip clip;
		static float startTime;
		public static AudioClip Start(string deviceName, bool loop, int lengthSec, int frequency) {
			startTime = Time.realtimeSinceStartup;
			return clip = new AudioClip { samples = lengthSec * frequency, frequency = frequency };
		}
		public static int GetPosition(string deviceName) { return clip == null ? 0 : (int)((Time.realtimeSinceStartup - startTime) * clip.frequency) % clip.samples; }
		public static void GetDeviceCaps(string deviceName, out int minFreq, out int maxFreq) { minFreq = 0; maxFreq = 0; }
	}
}
