/*
 * Records the default microphone into a looping 2-second clip. While recording is true, it
 * computes a loudness value each frame from the last 0.2 s of samples, returned by getDbScale.
 */
using UnityEngine;

public class MicInput : MonoBehaviour {
    public bool recording = false;
    int sampleRate = 44100;
    int clipLength = 2;
    float analysisWindow = 0.2f;
    AudioClip clip;
    float[] samples;

    float dbScale;

    // Use this for initialization
    void Start () {
        CheckSampleRate();
        clip = Microphone.Start(null, true, clipLength, sampleRate);
        samples = new float[(int)(analysisWindow * sampleRate)];
	}
	
	// Update is called once per frame
	void Update () {
        if (this.recording) {
            int temp = Microphone.GetPosition(null);
            // Wraps around the circular clip: when the write position is less than one window in,
            // adding the clip length keeps the read start non-negative, near the clip's end.
            if (temp < samples.Length) temp += clipLength * sampleRate;
            clip.GetData(samples, temp - samples.Length);
            float tempFloat = 0;
            foreach (float sample in samples) {
                tempFloat += sample * sample;
            }
            tempFloat = Mathf.Sqrt(tempFloat / samples.Length);
            // Maps RMS to 0.5*(2+log10 rms): rms 1 gives 1, 0.1 gives 0.5 and 0.01 gives 0, while
            // pure silence gives negative infinity.
            dbScale = 0.5f * (2 + Mathf.Log10(tempFloat));
        }
    }

    void CheckSampleRate() {
        int minFreq;
        int maxFreq;
        Microphone.GetDeviceCaps(string.Empty, out minFreq, out maxFreq);
        if (minFreq > 0 && maxFreq > 0) {
            // Limits the rate to the device's range. A device reporting 0 for both supports any
            // rate, so 44100 is kept.
            sampleRate = Mathf.Clamp(sampleRate, minFreq, maxFreq);
        }
    }

    public float getDbScale() {
        return dbScale;
    }
}
