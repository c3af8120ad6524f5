using UnityEngine;

/// <summary>
/// The start countdown of a level: startingTimer counts down from its inspector value, the race is
/// on at 0, and at -1 (one second of "go" later) the start is over and it stops counting.
/// </summary>
public class StartingGrid : MonoBehaviour
{
    public float startingTimer = 3f;

    void Update()
    {
        if (startingTimer > -1f)
        {
            startingTimer = Mathf.Max(startingTimer - Time.deltaTime, -1f);
        }
    }
}
