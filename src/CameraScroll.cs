using UnityEngine;

/// <summary>
/// On the main camera: it centres on the transform PlayerCamera hands it.
/// </summary>
public class CameraScroll : MonoBehaviour
{
    public void updateCoord(Transform target)
    {
        transform.position = new Vector3(target.position.x, target.position.y, transform.position.z);
    }
}
