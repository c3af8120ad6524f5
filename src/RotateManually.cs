/*
 * Rotates this object about the z axis through its position while key 1 or 2 is held, by
 * rotationSpeed degrees per frame, within a span of maxAngle that starts at its midpoint.
 */
using UnityEngine;

public class RotateManually : MonoBehaviour {

    public float maxAngle = 180f;
    public float rotationSpeed = 1f;

    bool goingLeft;
    bool goingRight;
    float currentRotation;

	// Use this for initialization
    void Start () {
        currentRotation = maxAngle / 2f;
	}
	
	// Update is called once per frame
    void Update () {
        // A newer key press takes over from the other direction, and releasing a key clears only
        // its own direction.
        if (Input.GetKeyDown(KeyCode.Alpha1)) {
            goingLeft = true;
            goingRight = false;
        }
        if (Input.GetKeyDown(KeyCode.Alpha2)) {
            goingLeft = false;
            goingRight = true;
        }
        if (Input.GetKeyUp(KeyCode.Alpha1)) {
            goingLeft = false;
        }
        if (Input.GetKeyUp(KeyCode.Alpha2)) {
            goingRight = false;
        }
        // Limits are checked before stepping, so the tracked angle can pass a bound by up to one
        // step, e.g. 0.5 with speed 1 ends at -0.5.
        if (goingLeft && currentRotation > 0f) {
            transform.RotateAround(transform.position, Vector3.forward, rotationSpeed);
            currentRotation -= rotationSpeed;
        } else if (goingRight && currentRotation < maxAngle) {
            transform.RotateAround(transform.position, Vector3.back, rotationSpeed);
            currentRotation += rotationSpeed;
        }
    }
}
