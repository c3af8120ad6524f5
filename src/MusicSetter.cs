/*
 * On Start, stops the music when newSong is empty, otherwise plays newSong with the configured
 * options.
 */
using UnityEngine;

public class MusicSetter : MonoBehaviour {
    public string newSong = "";
    public bool playNow = true;
    public float crossFade = 0.0f;
    public bool matchTime = false;

	// Use this for initialization
	void Start () {
        if (newSong == string.Empty) {
            MusicManager.Stop();
        }
        else {
            MusicManager.Play(newSong, playNow, crossFade, matchTime);
        }
	}
}
