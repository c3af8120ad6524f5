/*
 * Plays music on one AudioSource and keeps a playlist of queued clips, with an optional crossfade
 * through a second, temporary AudioSource. Play either switches at once, starts a fade or queues a
 * clip. Update runs the fade each frame, or starts the next queued clip when the current one nears
 * its end. When a fade completes, the old AudioSource component is destroyed and the fade source
 * becomes source.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(AudioSource))]
public class MusicPlayer : MonoBehaviour {
    public AudioSource source;
    public bool LoopPlayList;

    private int lastSample = 0;

    public List<AudioClip> playList = new List<AudioClip>();

    public AudioSource fadeSource;
    private float crossFadeTime = 0.0f;
    private float crossFadeTotal = 0.0f;

    void Awake() {
        source = this.gameObject.GetComponent<AudioSource>();
        source.volume = MusicManager.GetVolume();
        source.pitch = MusicManager.GetPitch();
    }

	// Update is called once per frame
	void Update () {
        if (crossFadeTotal > 0) {
            CrossFade();
        }
        else if ((source.timeSamples * 2 - lastSample >= source.clip.samples) && playList.Count > 0) {
            // Reached when the current position plus last frame's advance (timeSamples*2 -
            // lastSample) reaches the clip length. For example, with a 1000-sample clip,
            // lastSample 900 and now 960, the check gives 1020 and the next clip starts.
            source.Stop();
            source.clip = playList[0];
            source.timeSamples = 0;
            source.Play();
            if (LoopPlayList) {
                // A looping playlist rotates the clip just started to the back; otherwise it is
                // consumed. Once the list is empty, the current clip loops.
                playList.Add(playList[0]);
                playList.RemoveAt(0);
            }
            else {
                playList.RemoveAt(0);
            }
            if (playList.Count == 0) {
                source.loop = true;
            }
        }
        lastSample = source.timeSamples;
    }

    public void Play(AudioClip song, bool playNow = true, float crossFade = 0.0f, bool matchTime = false) {
        if (playNow) {
            // There is no old position to match without a current clip.
            if (source.clip == null) {
                matchTime = false;
            }
            if (fadeSource != null) {
                // A fade still running is dropped: the new song replaces it.
                Destroy(fadeSource);
                crossFadeTotal = 0.0f;
                crossFadeTime = 0.0f;
                source.volume = MusicManager.GetVolume();
            }
            if (crossFade == 0.0f) {
                float percent = 0.0f;
                if (matchTime) {
                    // Carries the old clip's progress fraction over. Halfway through a
                    // 100000-sample clip puts a 40000-sample clip at 20000, and the modulo keeps
                    // the index inside the new clip.
                    percent = (float)source.timeSamples / (float)source.clip.samples;
                }
                source.Stop();
                source.clip = song;
                source.timeSamples = 0;
                if (matchTime) {
                    source.timeSamples = Mathf.FloorToInt(percent * source.clip.samples) % source.clip.samples;
                }
                source.Play();
                // Playing now discards anything queued.
                playList.Clear();
                source.loop = true;
            }
            else {
                crossFadeTotal = crossFade;
                playList.Clear();
                // The new song starts silent on an added AudioSource, and CrossFade raises it
                // while lowering source.
                fadeSource = this.gameObject.AddComponent<AudioSource>();
                fadeSource.clip = song;
                fadeSource.volume = 0.0f;
                fadeSource.pitch = source.pitch;
                fadeSource.loop = true;
                fadeSource.spatialBlend = 0f;
                if (matchTime) {
                    fadeSource.timeSamples = Mathf.FloorToInt((float)source.timeSamples / (float)source.clip.samples * (float)fadeSource.clip.samples) % fadeSource.clip.samples;
                }
                fadeSource.Play();
            }
        }
        else if (playNow == false){
            // Queuing turns off looping so that Update can detect the end of the current clip.
            playList.Add(song);
            source.loop = false;
        }
    }

    public void Pause(bool pause) {
        if (pause) {
            source.Pause();
        }
        else {
            source.Play();
        }
    }

    public void Stop() {
        source.Stop();
        lastSample = 0;
        playList.Clear();
    }

    private void CrossFade() {
        float OGVolume = MusicManager.GetVolume();
        // A linear fade over crossFadeTotal seconds, re-reading MusicManager's volume each frame.
        // The swap happens on the first frame the fraction reaches 1.
        float percent = crossFadeTime / crossFadeTotal;
        source.volume = Mathf.Lerp(OGVolume, 0.0f, percent);
        fadeSource.volume = Mathf.Lerp(0.0f, OGVolume, percent);
        if (percent < 1.0f) {
            crossFadeTime += Time.deltaTime;
        }
        else {
            crossFadeTotal = 0.0f;
            crossFadeTime = 0.0f;
            // Removes the old AudioSource component, so fadeSource becomes the only source.
            Destroy(source);
            source = fadeSource;
            fadeSource = null;
        }
    }
}
