/*
 * Static front end for music. The first Play instantiates the Music/_MusicPlayer prefab, keeps it
 * across scene loads and forwards calls to its MusicPlayer. Volume and pitch are stored here so
 * that a newly created player can pick them up in Awake. Songs are loaded by name from the
 * Resources "Music" folder, and a name containing "Intro" also queues the matching "Loop" clip.
 */
using UnityEngine;

/// <summary>
/// Any outside function that wants to play a song, use this class not musicPlayer.
/// </summary>
/// 
public static class MusicManager {
	private static MusicPlayer musicPlayer;
	private static float volume = 1f;
    private static float pitch = 1f;

    public static bool GetIsPlaying() {
		if (musicPlayer != null) {
			return musicPlayer.source.isPlaying;
		}
		return false;
	}

    public static bool GetIsPlaying(string newSong)
    {
        if (GetIsPlaying())
        {
            // Cuts from "Intro" onward so that an intro and its loop both match. For example,
            // "BossIntro" becomes "Boss", which also matches a playing "BossLoop" through
            // Contains.
            if (newSong.Contains("Intro"))
            {
                newSong = newSong.Substring(0, newSong.IndexOf("Intro"));
            }
            if (musicPlayer.source.clip.name == newSong || musicPlayer.source.clip.name.Contains(newSong))
            {
                return true;
            }
        }
        return false;
    }

    public static string GetWhatIsPlaying() {
		if (musicPlayer != null && GetIsPlaying()) {
			return musicPlayer.source.clip.name;
		}
		//Otherwise
		return string.Empty;
	}

    //playNow means stop and play this song
    //Cross Fade is the time it takes to switch songs.
    //matchTime - the newly started audioclip will match the original clip's progress
	public static void Play (string newSong, bool playNow = true, float crossFade = 0.0f, bool matchTime = false) {
        // A clip that fails to load is skipped silently, and the Loop clip is still queued if
        // found.
        AudioClip tempClip = Resources.Load<AudioClip>("Music/" + newSong);
        if (tempClip != null) {
            Play(tempClip, playNow, crossFade, matchTime);
        }
        if (newSong.Contains("Intro")) {
            tempClip = Resources.Load<AudioClip>("Music/" + newSong.Substring(0, newSong.IndexOf("Intro")) + "Loop");
            if (tempClip != null) {
                // Queued with playNow false, so the player appends it to its playlist and starts
                // it when the intro ends.
                Play(tempClip, false, 0.0f, false);
            }
        }
    }

    public static void Play(AudioClip tempClip, bool playNow = true, float crossFade = 0.0f, bool matchTime = false) {
        if (musicPlayer == null) {
            musicPlayer = InitPlayer();
        }
        musicPlayer.Play(tempClip, playNow, crossFade, matchTime);

    }

	public static void SetVolume(float newVolume) {
		volume = newVolume;
		if (musicPlayer != null) {
			musicPlayer.source.volume = volume;
		}
	}

    public static void SetPitch(float newPitch) {
        pitch = newPitch;
        if (musicPlayer != null) {
            musicPlayer.source.pitch = pitch;
        }
    }

    public static float GetVolume() {
		return volume;
	}

    public static float GetPitch() {
        return pitch;
    }

    public static void Stop() {
		if (GetIsPlaying()) {
			musicPlayer.Stop();
		}
	}

	public static void Pause(bool pause) {
		if (musicPlayer != null) {
			musicPlayer.Pause(pause);
		}
	}

	/// <summary>
	/// Instantiates the prefab and marks it to survive scene loads. It returns that object's
	/// MusicPlayer.
	/// </summary>
	static MusicPlayer InitPlayer() {
        GameObject tempPlayer = GameObject.Instantiate(Resources.Load<GameObject>("Music/_MusicPlayer"));
        GameObject.DontDestroyOnLoad(tempPlayer);

        return tempPlayer.GetComponent<MusicPlayer>();
	}
}
