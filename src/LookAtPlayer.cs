using UnityEngine;

/// <summary>
/// The arrow shown while a player is off screen: it stays in view and points at them.
/// </summary>
public class LookAtPlayer : MonoBehaviour {
	public Vector2 screenEdge = new Vector2(21.0f, 10.5f); //how far from the camera centre the arrow may sit

	private GameObject target;

	public void Initialize(GameObject newTarget) {
		target = newTarget;
		LateUpdate();
	}

	void LateUpdate() {
		if(target == null) {
			Destroy(gameObject);
			return;
		}
		Vector3 targetPos = target.transform.position;
		Vector3 pos = targetPos;
		Vector3 camPos = Camera.main.transform.position;
		pos.x = Mathf.Clamp(pos.x, camPos.x - screenEdge.x, camPos.x + screenEdge.x);
		pos.y = Mathf.Clamp(pos.y, camPos.y - screenEdge.y, camPos.y + screenEdge.y);
		transform.position = new Vector3(pos.x, pos.y, transform.position.z);
		//the arrow's right side points at the player
		if(targetPos.x != pos.x || targetPos.y != pos.y) {
			transform.rotation = Quaternion.Euler(0, 0, Mathf.Atan2(targetPos.y - pos.y, targetPos.x - pos.x)*Mathf.Rad2Deg);
		}
	}
}
