/*
 * Shifts the object by the camera's movement since last frame divided by depth, on each unlocked
 * axis. Depth 2 moves it half as far as the camera and depth 1 keeps pace. LateUpdate runs after
 * the camera has moved.
 */
using UnityEngine;

public class Parallax : MonoBehaviour {
	private float x, y;
	private Vector3 prevCamPos = new Vector3(0,0,0);
	public float depth = 2;
	public bool lockX = false, lockY = false;

	public BowhemothTrigger bowhemothTrigger = null;

	void Awake () {
		prevCamPos = Camera.main.transform.position;
	}
	
	// Use this for initialization
	void Start () {
		prevCamPos = Camera.main.transform.position;
	}
		
	// Update is called once per frame
	void LateUpdate () {

		if(!bowhemothTrigger || (bowhemothTrigger && bowhemothTrigger.ParallaxIsReady())){
			x = transform.position.x;
			y = transform.position.y;

			// A depth of 0 is rewritten to 1 to avoid division by zero.
			if (depth == 0){
				depth = 1;
			}if (!lockX){
				x += (Camera.main.transform.position.x - prevCamPos.x) / depth;
			}if (!lockY){
				y += (Camera.main.transform.position.y - prevCamPos.y) / depth;
			}
		
			transform.position = new Vector3(x, y, transform.position.z);
		}

		// Updated even while the trigger is not ready, so camera motion during that wait is never
		// applied afterwards.
		prevCamPos = Camera.main.transform.position;
	}
}
