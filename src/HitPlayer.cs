using UnityEngine;

/// <summary>
/// Stuns a player who touches this object, then waits hitCooldown. A shield part hits nobody (see Breakable).
/// </summary>
public class HitPlayer : MonoBehaviour {
	public float stunTime = 1.0f;
	public Vector2 force = new Vector2(8, 8); //knockback; x pushes away from this object
	public int stunCode = -4; //the freeze code, which gets past the invulnerability of other hits
	public float hitCooldown = 0.5f;
	public bool isShield = false;
	public bool shieldActive = true;
	public float shieldAngle = 45.0f; //the shield covers this many degrees either side of its direction

	private float cooldown = 0.0f;

	public void ForceCooldown(float newCooldown) {
		cooldown = newCooldown;
	}

	void Update() {
		if(cooldown > 0) {
			cooldown -= Time.deltaTime;
		}
	}

	void OnCollisionEnter(Collision other) {
		TryHit(other.gameObject);
	}

	void OnCollisionStay(Collision other) {
		TryHit(other.gameObject);
	}

	void OnTriggerEnter(Collider other) {
		TryHit(other.gameObject);
	}

	void OnTriggerStay(Collider other) {
		TryHit(other.gameObject);
	}

	private void TryHit(GameObject other) {
		// A shield never hits. The cooldown also keeps the Stay callbacks from hitting in every
		// frame of contact.
		if(!enabled || isShield || cooldown > 0 || other.tag != "Player") {
			return;
		}
		MovementController player = other.GetComponent<MovementController>();
		// Only players moved by this machine are hit here.
		if(player.GetIsRemote()) {
			return;
		}
		// A player left of this object gets x pushed negative, for example (-8, 8) with the
		// default force.
		float side = other.transform.position.x < transform.position.x ? -1 : 1;
		if(player.Hit(stunTime, new Vector2(force.x*side, force.y), stunCode)) {
			// The cooldown starts only when Hit accepts the hit.
			cooldown = hitCooldown;
		}
	}
}
