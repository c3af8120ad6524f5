/*
 * Passes the player number of each collider tagged "Player" that enters this trigger to the
 * PartyMenu.
 */
using UnityEngine;

public class ReadyZone : MonoBehaviour
{
    private PartyMenu partyMenu;

    // Use this for initialization
    void Start()
    {
        // Needs an object named "_PartyMenu" with a PartyMenu component in the scene at Start.
        partyMenu = (PartyMenu) GameObject.Find("_PartyMenu").GetComponent(typeof(PartyMenu));
    }

    // Update is called once per frame
    void Update()
    {

    }

    void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Player")
        {
            MovementController movementController = (MovementController) other.GetComponent(typeof(MovementController));
            partyMenu.setPlaying(movementController.playerNum);
        }
    }
}
