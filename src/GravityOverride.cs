using UnityEngine;

/// <summary>
/// Gives its level its own gravity. The gravity found on arrival is kept in baseGravity, which the
/// level transition puts back when it leaves.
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
