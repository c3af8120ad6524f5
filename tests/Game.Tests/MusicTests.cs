/*
 * Checks music playback through MusicManager's calls and the MusicPlayer found in the scene:
 * looping, an intro handing over to its loop, cross-fades, queueing and pause. It also covers
 * MusicSetter, the microphone level and VideoPlayer. Time moves forward with Frame and Run. The
 * music clips are 1 s long, so runs of 1.1 to 1.5 s carry playback past a clip's end.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class MusicTests : World {
	/// <summary>
	/// The MusicPlayer's main source; FindObjectOfType returns the first player it finds.
	/// </summary>
	static AudioSource Source() { return Object.FindObjectOfType<MusicPlayer>().source; }

	[Fact]
	public void TheFirstSongLoops() {
		EngineHost.Build(() => Make<MusicSetter>().newSong = "ForestGroove");
		EngineHost.Run(1.5f); //past the end of the 1 s clip
		Assert.Equal("ForestGroove", MusicManager.GetWhatIsPlaying());
	}

	[Fact]
	public void AnIntroIsFollowedByItsLoop() {
		// The intro plays first. Once its 1 s ends, MenuLoop takes over on a looping source.
		MusicManager.Play("MenuIntro");
		EngineHost.Frame();
		Assert.True(MusicManager.GetIsPlaying("MenuIntro"));
		Assert.Equal("MenuIntro", MusicManager.GetWhatIsPlaying());
		EngineHost.Run(1.1f);
		Assert.Equal("MenuLoop", MusicManager.GetWhatIsPlaying());
		Assert.True(Source().loop);
	}

	[Fact]
	public void ACrossFadeHandsOverToTheNewSong() {
		MusicManager.SetVolume(0.8f);
		MusicManager.Play("Forest");
		EngineHost.Frame();
		// A cross-fade over 1 s at volume 0.8: halfway through, both sources sit near 0.4, and the
		// 0.3–0.5 range allows for frame steps. After the fade, Space plays alone at the full 0.8
		// and the fade source has been removed.
		MusicManager.Play("Space", true, 1f);
		EngineHost.Run(0.5f);
		MusicPlayer player = Object.FindObjectOfType<MusicPlayer>();
		Assert.InRange(player.fadeSource.volume, 0.3f, 0.5f);
		Assert.InRange(player.source.volume, 0.3f, 0.5f);
		EngineHost.Run(0.6f);
		Assert.Equal("Space", MusicManager.GetWhatIsPlaying());
		Assert.Equal(0.8f, Source().volume, 3);
		Assert.Single(player.GetComponents<AudioSource>());
	}

	[Fact]
	public void APlayDuringACrossFadeReplacesIt() {
		MusicManager.Play("Forest");
		EngineHost.Frame();
		MusicManager.Play("Space", true, 1f);
		EngineHost.Run(0.5f);
		// A second fade started halfway through the first replaces it: Space stops and the new
		// fade starts from the beginning. A plain Play afterwards ends with one source at the
		// manager's volume.
		MusicManager.Play("Desert", true, 1f);
		EngineHost.Run(0.6f);
		Assert.False(Playing("Space"));
		Assert.Equal("Forest", MusicManager.GetWhatIsPlaying()); //the new fade starts from the beginning
		MusicManager.Play("Snow");
		EngineHost.Run(1.1f);
		Assert.Equal("Snow", MusicManager.GetWhatIsPlaying());
		Assert.Equal(MusicManager.GetVolume(), Source().volume, 3);
		Assert.Single(Object.FindObjectOfType<MusicPlayer>().GetComponents<AudioSource>());
	}

	[Fact]
	public void ASongPlayedAfterAQueuedOneLoops() {
		MusicManager.Play("Forest");
		// The false second argument queues Space. Desert, played after it, is expected to be
		// playing once the 1 s clip has passed.
		MusicManager.Play("Space", false);
		MusicManager.Play("Desert");
		EngineHost.Run(1.5f); //past the end of the 1 s clip
		Assert.Equal("Desert", MusicManager.GetWhatIsPlaying());
	}

	[Fact]
	public void PausedMusicResumes() {
		MusicManager.Play("Forest");
		MusicManager.Pause(true);
		Assert.False(MusicManager.GetIsPlaying());
		MusicManager.Pause(false);
		Assert.True(MusicManager.GetIsPlaying());
	}

	[Fact]
	public void MusicSetterStopsTheMusicWithAnEmptySong() {
		MusicManager.Play("Forest");
		MusicSetter setter = null;
		// An empty newSong makes the setter stop the music that is playing.
		EngineHost.Build(() => { setter = Make<MusicSetter>(); setter.newSong = ""; });
		EngineHost.Frame();
		Assert.False(MusicManager.GetIsPlaying());
	}

	[Fact]
	public void TheMicrophoneLevelIsHalfOfTwoPlusTheLogOfTheLoudness() {
		// The level is (2 + log10(loudness)) / 2. Samples of 0.1 give (2 − 1) / 2 = 0.5, and
		// samples of 1 give (2 + 0) / 2 = 1.
		MicInput mic = Make<MicInput>();
		mic.recording = true;
		EngineHost.Frame();
		AudioClip heard = EngineHost.microphoneClip;
		heard.SetData(Enumerable.Repeat(0.1f, heard.samples).ToArray(), 0);
		EngineHost.Frame();
		Assert.Equal(0.5f, mic.getDbScale(), 3);
		heard.SetData(Enumerable.Repeat(1f, heard.samples).ToArray(), 0);
		EngineHost.Frame();
		Assert.Equal(1f, mic.getDbScale(), 3);
	}

	[Fact]
	public void VideoPlayerPlaysItsMovieOnStart() {
		MovieTexture movie = new MovieTexture();
		VideoPlayer video = null;
		// On its first frame the player starts the movie, copies isLooping = false into the
		// movie's loop flag and shows the movie as its renderer's main texture.
		EngineHost.Build(() => { video = Make<MeshRenderer>().gameObject.AddComponent<VideoPlayer>(); video.movie = movie; video.isLooping = false; });
		EngineHost.Frame();
		Assert.True(movie.isPlaying);
		Assert.False(movie.loop);
		Assert.Same(movie, video.GetComponent<Renderer>().material.mainTexture);
	}
}
