using UnityEngine;

public class PlayerCamera : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        // Looks up CameraScroll every frame and hands it this transform, so the camera follows
        // this object.
        CameraScroll camScript = (CameraScroll) Camera.main.GetComponent(typeof(CameraScroll));
        camScript.updateCoord(transform);
    }

}
