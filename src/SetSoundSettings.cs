/*
 * At Start, scales the required AudioSource's volume by SoundManager's volume and sets its pitch
 * through SoundManager.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class SetSoundSettings : MonoBehaviour {

    public bool isPlayer = false;
    public float pitch = 1;

    void Start()
    {
        AudioSource source = this.gameObject.GetComponent<AudioSource>();
        // Multiplying keeps the source's own volume as the base.
        source.volume *= SoundManager.GetVolume(isPlayer);
        source.pitch = SoundManager.GetPitch(pitch);
    }
}
