/*
 * Survives scene loads and, each frame, follows the touch position 5 units forward.
 */
using UnityEngine;

public class TestTouch : MonoBehaviour {
	
	void Awake () {
		DontDestroyOnLoad(gameObject);
	}
	
	void Update () {
		transform.position = InputParser.GetTouchPos(false) + Vector3.forward*5;
	}
}
