using UnityEngine;

public class Windmill : MonoBehaviour
{

    public float spinSpeed = 180f;

    // Use this for initialization
    void Start()
    {
	
    }

    // Update is called once per frame
    void Update()
    {
        // Spins about its own position around the Z axis. spinSpeed is in degrees per second, so
        // 180 is half a turn each second.
        transform.RotateAround(transform.position, Vector3.forward, spinSpeed * Time.deltaTime);
    }
}
