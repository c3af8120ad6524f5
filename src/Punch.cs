using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The attack MovementController.Punch makes as a child of the player (atkNum: 0 side, 1 side in the
/// air, 2 falling, 3 up, 4 the extra punch). It hits each player or Breakable it touches once.
/// </summary>
public class Punch : MonoBehaviour {
	public int priority = 1; //a punch does not hit a player whose own punch has a higher priority
	public int atkNum = 0;
	public GameObject particle; //the hit effect, spawned on the player hit
	public GameObject visual; //the swing, turned toward the attack's direction
	public float reach = 1.0f; //how far toward the attack's direction the punch sits
	public float[] attackTimes = { 0.2f, 0.2f, 0.4f, 0.25f, 0.3f }; //how long each attack lasts
	public Vector2[] lunges = { new Vector2(16, 0), new Vector2(16, 0), new Vector2(0, -20), new Vector2(0, 14), new Vector2(25, 0) }; //for MovementController.ForceBoost: the dash velocity, x forward
	public float[] stunTimes = { 1.0f, 1.0f, 1.0f, 1.0f, 1.5f };
	public Vector2[] hitForces = { new Vector2(12, 8), new Vector2(12, 8), new Vector2(8, 4), new Vector2(4, 14), new Vector2(18, 10) }; //knockback, x away from the attacker
	public float hitStop = 0.1f; //how long both players freeze when a punch lands

	private MovementController owner;
	private float timer;
	private bool frozen = false;
	private List<GameObject> alreadyHit = new List<GameObject>();

	void Start() {
		owner = transform.parent.GetComponent<MovementController>();
		timer = attackTimes[atkNum];

		Vector2 dir = new Vector2(owner.GetLookingRight(), 0);
		if(atkNum == 2) {
			dir = Vector2.down;
		} else if(atkNum == 3) {
			dir = Vector2.up;
		}
		transform.localPosition = dir*reach;
		visual.transform.localRotation = Quaternion.Euler(0, 0, Mathf.Atan2(dir.y, dir.x)*Mathf.Rad2Deg);

		//the cooldown only runs once the punch is gone; after the falling attack it also waits for the landing
		owner.SetAttackTimer(owner.punchCooldown, atkNum == 2);
		owner.ForceBoost(lunges[atkNum], attackTimes[atkNum]);
	}

	void Update() {
		if(!frozen) {
			timer -= Time.deltaTime;
			if(timer <= 0) {
				Destroy(gameObject);
			}
		}
	}

	void OnTriggerEnter(Collider other) {
		HitObject(other.gameObject);
	}

	//only the machine that controls the attacker decides hits; the hit itself reaches the others
	private void HitObject(GameObject other) {
		if(owner.GetIsRemote() || alreadyHit.Contains(other)) {
			return;
		}
		MovementController player = other.GetComponent<MovementController>();
		Breakable breakable = other.GetComponent<Breakable>();
		if(player != null && player != owner) {
			alreadyHit.Add(other);
			if(player.GetCurrPunch() > priority) {
				return;
			}
			float side = other.transform.position.x == owner.transform.position.x ? owner.GetLookingRight() : Mathf.Sign(other.transform.position.x - owner.transform.position.x);
			//the code is per attacker and attack, so the same attack can't stun twice in one invulnerability
			if(player.Hit(stunTimes[atkNum], new Vector2(hitForces[atkNum].x*side, hitForces[atkNum].y), owner.playerNum*6 + atkNum)) {
				Instantiate(particle, other.transform.position - Vector3.forward*5.5f, Quaternion.identity);
				player.Freeze(hitStop, true);
				owner.Freeze(hitStop, true);
			}
		} else if(breakable != null) {
			alreadyHit.Add(other);
			breakable.Hit(1, atkNum, owner.playerNum);
		}
	}

	public void setColor(int playerNum) {
		Color color = GameManager.instance.GetComponent<CostumesManager>().GetColor(playerNum);
		foreach(SpriteRenderer sprite in GetComponentsInChildren<SpriteRenderer>()) {
			sprite.color = color;
		}
	}

	public GameObject GetVisual() {
		return visual;
	}

	//a hit freeze holds the punch where it is
	public void Freeze() {
		frozen = true;
	}

	public void Unfreeze() {
		frozen = false;
	}
}
