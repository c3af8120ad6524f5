/*
 * Detaches the assigned saveChild from this object once a LevelTransition instance exists, or when
 * this object is destroyed, so the child is not destroyed with it.
 */
using UnityEngine;

public class SaveTheChildren : MonoBehaviour {

    public GameObject saveChild;
    void Update()
    {
        if(LevelTransition.instance && saveChild && saveChild.transform.parent == this.gameObject.transform)
        {
            saveChild.transform.parent = null;
            // Clearing the field stops the check from running again on later frames.
            saveChild = null;
        }
    }
    void OnDestroy()
    {
        if (saveChild && saveChild.transform.parent == this.gameObject.transform)
        {
            saveChild.transform.parent = null;
            saveChild = null;
        }
    }
}
