/*
 * Highlights a touch back button while the pointer is over its collider, and reports a press as
 * touchBackStart and a release as touchBackEnd.
 */
using UnityEngine;

public class HoldBackTouch : MonoBehaviour
{
    private CostumesManager costumesManager;
    public CharacterSelect characterSelect;
    public SpriteRenderer selectedSprite;

    private bool touchingNow;
    private bool touchingBefore;
	
	private void Start ()
    {
        costumesManager = GameManager.instance.GetComponent<CostumesManager>();
    }

    private void Update ()
    {

    }

    private void OnMouseOver()
    {
        if(selectedSprite)
        {
            selectedSprite.enabled = true;
        }
    }

    private void OnMouseExit()
    {
        if(selectedSprite)
        {
            selectedSprite.enabled = false;
        }
    }

    private void OnMouseDown()
    {
        // The flag goes to NetworkManager when an instance exists, otherwise to the
        // CostumesManager on the GameManager. Only true is written here.
        if (NetworkManager.instance)
        {
            NetworkManager.instance.touchBackStart = true;
        }
        else if(costumesManager)
        {
            costumesManager.touchBackStart = true;
        }
    }

    private void OnMouseUp()
    {
        // Release uses the same order of preference as press, so both flags reach the same
        // manager.
        if (NetworkManager.instance)
        {
            NetworkManager.instance.touchBackEnd = true;
        }
        else if (costumesManager)
        {
            costumesManager.touchBackEnd = true;
        }
    }
}
