using UnityEngine;

/// <summary>
/// A trigger zone of a bowhemoth level: the parallax layers that point at it stay still until the
/// first player enters it.
/// </summary>
public class BowhemothTrigger : MonoBehaviour
{
    private bool triggered = false;

    void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Player")
        {
            triggered = true;
        }
    }

    public bool ParallaxIsReady()
    {
        return triggered;
    }
}
