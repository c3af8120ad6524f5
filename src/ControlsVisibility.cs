/*
 * Colours this object's sprite and text each frame to match the state of a linked
 * MenuObjectControls entry. Either component may be missing; each one present gets the same
 * colour.
 */
using UnityEngine;

public class ControlsVisibility : MonoBehaviour {
    public Color unselectedColour;
    public Color selectedColour;
    public Color activeColour;
    public MenuObjectControls menuObjectControls;
    public Color keyboardSelectedColour;
    public Color keyboardUnselectedColour;

    private SpriteRenderer spriteRenderer;
    private TextMesh textMesh;

    private void Start()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();
        textMesh = GetComponent<TextMesh>();
    }

    // Update is called once per frame
    private void Update()
    {
        // Without a linked entry, the colours are left as they are.
        if(menuObjectControls != null)
        {
            // A two-colour scheme applies when keyboardSelectedColour is anything other than
            // Color.clear and MenuObjectSettings.controlsType is false. In that scheme unselected
            // gets keyboardUnselectedColour, and selected and active both get
            // keyboardSelectedColour. Leaving keyboardSelectedColour as Color.clear keeps the
            // three-colour scheme below in every mode.
            if(keyboardSelectedColour != Color.clear && !MenuObjectSettings.controlsType)
            {
                if(menuObjectControls.GetState() == SetControlsStates.unselected)
                {
                    if(spriteRenderer)
                    {
                        spriteRenderer.color = keyboardUnselectedColour;
                    }
                    if(textMesh)
                    {
                        textMesh.color = keyboardUnselectedColour;
                    }
                }
                else
                {
                    if(spriteRenderer)
                    {
                        spriteRenderer.color = keyboardSelectedColour;
                    }
                    if(textMesh)
                    {
                        textMesh.color = keyboardSelectedColour;
                    }
                }
            }
            else
            {
                // This scheme uses one colour per state; a state outside these three leaves the
                // previous colour in place.
                switch(menuObjectControls.GetState())
                {
                    case SetControlsStates.active:
                        if(spriteRenderer)
                        {
                            spriteRenderer.color = activeColour;
                        }
                        if(textMesh)
                        {
                            textMesh.color = activeColour;
                        }
                        break;
                    case SetControlsStates.selected:
                        if(spriteRenderer)
                        {
                            spriteRenderer.color = selectedColour;
                        }
                        if(textMesh)
                        {
                            textMesh.color = selectedColour;
                        }
                        break;
                    case SetControlsStates.unselected:
                        if(spriteRenderer)
                        {
                            spriteRenderer.color = unselectedColour;
                        }
                        if(textMesh)
                        {
                            textMesh.color = unselectedColour;
                        }
                        break;
                }
            }
        }
    }
}
