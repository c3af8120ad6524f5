/*
 * Plays a movie texture on this object's renderer, either assigning the given movie or adopting
 * the material's existing one, and applies the loop setting at start.
 */
using UnityEngine;

public class VideoPlayer : MonoBehaviour {
public MovieTexture movie;
	public bool isLooping = true;
	public bool playOnStart = true;

	// Use this for initialization
	void Start () {
		if (movie != null) {
			GetComponent<Renderer>().material.mainTexture = movie;
		} else {
			movie = GetComponent<Renderer>().material.mainTexture as MovieTexture;
		}
		
		movie.loop = isLooping;
		if (playOnStart) {
			movie.Play();
		}
	}

	public void Play() {
		movie.Play ();
	}
}
