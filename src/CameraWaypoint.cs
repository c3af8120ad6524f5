using UnityEngine;

/// <summary>
/// Settings a camera waypoint of LevelManager applies when the camera reaches it.
/// </summary>
public class CameraWaypoint : MonoBehaviour
{
    public bool activateAutoScroll = false;
    public float scrollSpeedOverride = 0f;
    public Vector3 scrollDirOverride = Vector3.zero;
    public bool overrideScrollOffset = false;
    public float newScrollOffset = 0f;
    public Vector3 scrollLineOverride = Vector3.zero;
}
