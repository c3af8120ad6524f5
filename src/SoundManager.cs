using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Plays sound effects and voices from Resources on one object that lives across scenes.
/// Effects play at sfxVol, voices at playerVol; each player has one voice at a time.
/// </summary>
public static class SoundManager {
	public static float sfxVol = 1.0f;
	public static float playerVol = 1.0f;

	static GameObject speaker;
	static List<AudioSource> effects = new List<AudioSource>();
	static AudioSource[] voices = new AudioSource[9];

	static readonly string[] scrollSounds = { "GUI/MenuDown", "GUI/MenuRight", "GUI/MenuLeft", "GUI/MenuUp" };

	/// <summary>
	/// With unique, the clip is not started again while it is still playing.
	/// </summary>
	public static void Play(string path, bool isPlayer = false, float pitch = 1.0f, bool unique = false) {
		AudioClip clip = Resources.Load<AudioClip>(path);
		AudioSource source = null;
		foreach (AudioSource effect in Effects()) {
			if (effect.isPlaying && effect.clip == clip && unique) {
				return;
			}
			if (!effect.isPlaying && source == null) {
				source = effect;
			}
		}
		if (source == null) {
			source = Speaker().AddComponent<AudioSource>();
			effects.Add(source);
		}
		Start(source, clip, isPlayer, pitch);
	}

	/// <summary>
	/// direction: 0 down, 1 right, 2 left, 3 up.
	/// </summary>
	public static void PlayMenuScroll(int direction) {
		Play(scrollSounds[direction]);
	}

	/// <summary>
	/// Plays one of n takes, "Voices/[voice]/[key][1..n]": the costume's own voice, or Val's or Hue's.
	/// It cuts the player's previous voice.
	/// </summary>
	public static AudioSource PlayVoice(string key, bool isVal, int player, int n, string costumeCode) {
		string voice = string.IsNullOrEmpty(costumeCode) ? (isVal ? "Val" : "Hue") : costumeCode;
		AudioClip clip = Resources.Load<AudioClip>("Voices/" + voice + "/" + key + Random.Range(1, n + 1));
		Speaker(); // a new speaker gets a new voices array, which the assignment below must already see
		if (voices[player] == null) {
			voices[player] = Speaker().AddComponent<AudioSource>();
		}
		Start(voices[player], clip, true, 1.0f);
		return voices[player];
	}

	public static AudioSource PlayTaunt(bool isVal, int player, string costumeCode) {
		return PlayVoice("Taunt", isVal, player, 1, costumeCode);
	}

	public static float GetVolume(bool isPlayer) {
		return isPlayer ? playerVol : sfxVol;
	}

	/// <summary>
	/// A sound's own pitch, under the pitch set for all of the game's audio (MusicManager's).
	/// </summary>
	public static float GetPitch(float pitch) {
		return pitch * MusicManager.GetPitch();
	}

	static void Start(AudioSource source, AudioClip clip, bool isPlayer, float pitch) {
		source.Stop();
		source.clip = clip;
		source.volume = GetVolume(isPlayer);
		source.pitch = GetPitch(pitch);
		source.Play();
	}

	// The speaker is made on first use; when it is gone (the world was cleared) so are its sources.
	static GameObject Speaker() {
		if (speaker == null) {
			speaker = new GameObject("_SoundManager");
			Object.DontDestroyOnLoad(speaker);
			effects.Clear();
			voices = new AudioSource[9];
		}
		return speaker;
	}

	static List<AudioSource> Effects() {
		Speaker();
		return effects;
	}
}
