using UnityEngine;

/// <summary>
/// Flips its renderer's texture through a list at a fast fixed rate (the electrified player).
/// </summary>
public class TextureFastSwitch : MonoBehaviour {
	public Texture[] textures = new Texture[0];
	public float switchTime = 0.05f; //seconds each texture shows

	private Renderer myRenderer;
	private int current = 0;
	private float timer = 0.0f;

	void Start() {
		myRenderer = GetComponent<Renderer>();
	}

	void Update() {
		if(myRenderer == null || textures.Length == 0) {
			return;
		}
		timer -= Time.deltaTime;
		if(timer <= 0) {
			timer = switchTime;
			current = (current + 1) % textures.Length;
			myRenderer.material.mainTexture = textures[current];
		}
	}

	//the electrified effect goes when its Suicide ends the stun or a hit cuts the stun short: the player shows again
	void OnDestroy() {
		MovementController movement = GetComponentInParent<MovementController>();
		if(movement != null) {
			movement.sprite.enabled = true;
		}
	}
}
