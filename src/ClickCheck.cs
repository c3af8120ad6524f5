/*
 * Turns left mouse clicks into menu selection and activation by casting a ray from a camera into
 * colliders that carry menu components. A static cooldown ignores clicks for a while after Start,
 * and Stop and Play gate clicks without pausing that countdown. Update picks the target and checks
 * the master client restrictions, and HitMenuObject decides whether to move the selection or to
 * activate.
 */
using UnityEngine;

public class ClickCheck : MonoBehaviour {
    public static ClickCheck instance;
    /// <summary>
    /// It is public and static, so other code can set it to suppress clicks. Update subtracts frame
    /// time until it reaches zero, so at 60 frames per second 0.2 seconds skips about 12 frames.
    /// </summary>
    public static float clickCooldown = 0.2f;

    private Camera tarCam;
    private RaycastHit tempHit;
    private bool stopped = false;

    private void Start()
    {
        // The static value stays set when a scene reloads, so each new ClickCheck restarts the
        // cooldown and becomes the instance.
        clickCooldown = 0.2f;
        instance = this;
        tarCam = gameObject.GetComponent<Camera>();
        // Falls back to Camera.main when this object has no Camera.
        if (tarCam==null)
        {
            tarCam = Camera.main;
        }
    }

    private void Update()
    {
        if (clickCooldown > 0f)
        {
            clickCooldown -= Time.deltaTime;
            return;
        }
        else if (!stopped && Input.GetMouseButtonDown(0))
        {
            tempHit = new RaycastHit();
            // Only colliders within 15 units of the camera along the ray can be clicked.
            if (Physics.Raycast(tarCam.ScreenPointToRay(Input.mousePosition), out tempHit, 15f))
            {
                MenuObjectTouchscreen tempTouchScreen = tempHit.collider.gameObject.GetComponent<MenuObjectTouchscreen>();
                if (tempTouchScreen != null)
                {
                    MenuObject tempMenu = tempTouchScreen.menuObject;
                    // A touchscreen handle fires Touched only if two things hold: its menu object
                    // needs no prior selection or is already selected, and the handle's own master
                    // restriction passes. Otherwise the click counts as a click on the menu object
                    // and is checked against that object's restriction instead.
                    if ((!tempMenu.onTouchSelect || tempMenu.selected)
                        && (!tempTouchScreen.onlyByMaster || PhotonNetwork.isMasterClient))
                    {
                        tempTouchScreen.Touched();
                    }
                    else
                    {
                        if (!tempMenu.onlyByMaster || PhotonNetwork.isMasterClient)
                        {
                            HitMenuObject(tempMenu);
                        }
                    }
                }
                else
                {
                    MenuObject tempMenu = tempHit.collider.gameObject.GetComponent<MenuObject>();
                    if (tempMenu != null)
                    {
                        if (!tempMenu.onlyByMaster || PhotonNetwork.isMasterClient)
                        {
                            HitMenuObject(tempMenu);
                        }
                    }
                }
            }
        }
    }

    private void HitMenuObject(MenuObject tempMenu)
    {
        // An object that needs no prior selection, or is already selected, is acted on; any other
        // object only receives the selection.
        if (!tempMenu.onTouchSelect || tempMenu.selected)
        {
            if (tempMenu.onTouchActivate)
            {
                tempMenu.ActivateByForce();
            }
            else if (!tempMenu.GetComponent<MenuObjectSettings>())
            {
                if (tempMenu.GetComponent<MenuObjectNetwork>())
                {
                    tempMenu.ActivateByForce();
                }
                // The selection moves by Jump from the currently selected object when there is
                // one; otherwise the target selects itself. NextByForce runs only after the
                // selection has moved.
                if (MenuObject.GetCurrSelected()!=null)
                {
                    MenuObject.GetCurrSelected().Jump(tempMenu.gameObject);
                }
                else
                {
                    tempMenu.Select();
                }
                tempMenu.NextByForce();
            }
        }
        else if(!tempMenu.selected)
        {
            if (MenuObject.GetCurrSelected()!=null)
            {
                MenuObject.GetCurrSelected().Jump(tempMenu.gameObject);
            }
            else
            {
                tempMenu.Select();
            }
        }
    }
    /// <summary>
    /// Stop and Play only gate new clicks, and the cooldown keeps counting while stopped.
    /// </summary>
    public void Stop()
    {
        stopped = true;
    }

    public void Play()
    {
        stopped = false;
    }

    public bool Stopped()
    {
        return stopped;
    }
}
