using UnityEngine;

/// <summary>
/// Moves toward the nearest player; stands still while waitTimer (set by its Breakable) runs.
/// </summary>
public class Chaser : MonoBehaviour {
	public float speed = 3.0f;
	public float waitTimer = 0.0f;

	void Update() {
		if(waitTimer > 0) {
			waitTimer -= Time.deltaTime;
			return;
		}
		GameObject target = null;
		foreach(GameObject player in GameObject.FindGameObjectsWithTag("Player")) {
			if(target == null || Vector3.Distance(player.transform.position, transform.position) < Vector3.Distance(target.transform.position, transform.position)) {
				target = player;
			}
		}
		if(target != null) {
			Vector3 goal = new Vector3(target.transform.position.x, target.transform.position.y, transform.position.z);
			transform.position = Vector3.MoveTowards(transform.position, goal, speed*Time.deltaTime);
		}
	}
}
