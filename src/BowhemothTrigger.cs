using UnityEngine;

/// <summary>
/// The parallax layers that point at this zone stay still until a player enters it.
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
