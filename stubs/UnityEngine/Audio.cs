// Stand-in for the engine (Unity): audio sources and clips (nothing is heard), and a microphone with no device.
using System;

namespace UnityEngine {
	public class AudioClip : Object {
		public int samples = 44100, frequency = 44100;
		public bool GetData(float[] data, int offsetSamples) { Array.Clear(data, 0, data.Length); return true; }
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

	public static class Microphone {
		public static int GetPosition(string deviceName) { return 0; }
		public static void GetDeviceCaps(string deviceName, out int minFreq, out int maxFreq) { minFreq = 0; maxFreq = 0; }
	}
}
