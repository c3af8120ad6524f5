/*
 * When a player enters, asks the level manager to start or change auto scrolling with this
 * object's overrides, then removes itself if triggerOnce is set.
 */
using UnityEngine;

public class CameraTrigger : MonoBehaviour {

    public bool activateAutoScroll = true;
    public float scrollSpeedOverride;
    public Vector3 scrollDirOverride = Vector3.zero;
    public bool triggerOnce = true;

    LevelManager levelManager;

	// Use this for initialization
	void Start () {
        levelManager = GameObject.Find("_LevelManager").GetComponent<LevelManager>();

        // This mode forces autoscroll on and turns any non-zero speed override into 3.
        if (GameManager.instance.IsItCMaster())
        {
            activateAutoScroll = true;

            if (scrollSpeedOverride != 0)
                scrollSpeedOverride = 3f;
        }
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    void OnTriggerEnter(Collider other)
    {
        if(other.tag == "Player")
        {
            levelManager.TriggerAutoScroll(activateAutoScroll, scrollSpeedOverride, scrollDirOverride);
            if (triggerOnce)
            {
                Destroy(gameObject);
            }
        }
    }
}
