using UnityEngine;

/// <summary>
/// On the main camera: PlayerCamera hands it a transform every frame and the camera centres on it,
/// keeping its own depth.
/// </summary>
public class CameraScroll : MonoBehaviour
{
    public void updateCoord(Transform target)
    {
        transform.position = new Vector3(target.position.x, target.position.y, transform.position.z);
    }
}
