using UnityEngine;

/// <summary>
/// Holds its level at its own time scale every frame, unless blocked.
/// </summary>
public class TimeOverride : MonoBehaviour
{
    public float timeScale = 1f;
    public bool blocked = false;

    void Update()
    {
        if (!blocked)
        {
            Time.timeScale = timeScale;
        }
    }
}
