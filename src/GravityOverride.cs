using UnityEngine;

/// <summary>
/// Gives its level its own gravity; the level transition puts baseGravity back.
/// </summary>
public class GravityOverride : MonoBehaviour
{
    public Vector3 gravity = new Vector3(0f, -9.81f, 0f);
    [HideInInspector]
    public Vector3 baseGravity;

    void Awake()
    {
        baseGravity = Physics.gravity;
        Physics.gravity = gravity;
    }
}
