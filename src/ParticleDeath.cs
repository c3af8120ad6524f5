using UnityEngine;

/// <summary>
/// Removes an effect after its lifetime; a soft end stops the emission first and lingers.
/// </summary>
public class ParticleDeath : MonoBehaviour {
	public float lifetime = 1.0f;
	public float linger = 0.5f; //how long a soft end waits after the emission stops

	private bool softEnd = false;

	public void Initialize(float newLifetime, bool newSoftEnd) {
		lifetime = newLifetime;
		softEnd = newSoftEnd;
	}

	void Update() {
		lifetime -= Time.deltaTime;
		if(lifetime <= 0) {
			if(softEnd) {
				softEnd = false;
				lifetime = linger;
				foreach(ParticleSystem particle in GetComponentsInChildren<ParticleSystem>()) {
					particle.enableEmission = false;
				}
			} else {
				Destroy(gameObject);
			}
		}
	}
}
