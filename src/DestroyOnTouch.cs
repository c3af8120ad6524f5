using UnityEngine;

/// <summary>
/// Vanishes the first time a player touches it.
/// </summary>
public class DestroyOnTouch : MonoBehaviour {

	// Update is called once per frame
	void Update () {
        
	}

    void OnTriggerEnter(Collider other)
    {
        if(other.tag == "Player")
        {
            Destroy(gameObject);
        }
    }
}
