using UnityEngine;

/// <summary>
/// The start countdown of a level: the race is on at 0, and it stops at -1.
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
