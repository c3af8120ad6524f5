// Stand-in for the engine (Unity): audio sources and clips (nothing is heard), and a microphone with no device.
using System;

namespace UnityEngine {
	public class AudioClip : Object {
		public int samples = 44100, frequency = 44100, channels = 1;
		public float length { get { return frequency > 0 ? (float)samples / frequency : 0; } }
		public bool GetData(float[] data, int offsetSamples) { Array.Clear(data, 0, data.Length); return true; }
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) {
			return new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency };
		}
	}

	public class AudioSource : Behaviour {
		public AudioClip clip;
		public float volume = 1f, pitch = 1f, spatialBlend;
		public bool loop, mute, playOnAwake = true;
		[NonSerialized] bool playing;
		[NonSerialized] float position;
		public bool isPlaying { get { return playing; } }
		public int timeSamples { get { return (int)position; } set { position = value; } }
		public float time { get { return clip != null ? position / clip.frequency : 0; } set { position = clip != null ? value * clip.frequency : 0; } }

		public void Play() { if (clip != null) { playing = true; } }
		public void Stop() { playing = false; position = 0; }
		public void Pause() { playing = false; }
		public void UnPause() { if (clip != null) { playing = true; } }
		public void PlayOneShot(AudioClip oneShot) { }
		public void PlayOneShot(AudioClip oneShot, float volumeScale) { }

		internal void Advance(float dt) {
			if (!playing || clip == null) return;
			position += clip.frequency * pitch * dt;
			if (position < clip.samples) return;
			if (loop) position %= clip.samples; else Stop();
		}
	}

	public class AudioListener : Behaviour {
		public static float volume = 1f;
	}

	public static class Microphone {
		public static int GetPosition(string deviceName) { return 0; }
		public static void GetDeviceCaps(string deviceName, out int minFreq, out int maxFreq) { minFreq = 0; maxFreq = 0; }
	}
}
