using UnityEngine;

/// <summary>
/// A ball that a laser does not destroy: a burn sends it back to where it started, at rest.
/// </summary>
public class Ball : MonoBehaviour {
	private Vector3 startPosition;

	void Start() {
		startPosition = transform.position;
	}

	public void damage() {
		transform.position = startPosition;
		Rigidbody body = GetComponent<Rigidbody>();
		if(body != null) {
			body.velocity = Vector3.zero;
		}
	}
}
