/*
 * Shows or hides this object's renderer on a character select panel according to that panel's
 * current state. Start finds the renderer and the CharacterSelect on the parent, grandparent or
 * great-grandparent. Update reapplies the flag for the current state every frame, then applies two
 * overrides that can only hide: a required character code and the colour master check. IsToBeShown
 * gives other scripts the flag for the current state without those overrides.
 */
using UnityEngine;

public class CharacterSelectVisibility : MonoBehaviour {
    public bool visibleFromStart;
    public bool visibleOnCharacterSelect;
    public bool visibleOnColorSelect;
    public bool visibleOnCostumeSelect;
    public bool visibleAfterConfirmation;
    public bool moveWhenSelect;
    public bool colorlessAtFirst;
    public bool hideIfColourmaster;
    public string onlyWithCharacter;
    private Renderer sprite;
    private CharacterSelect characterSelect;

    private void Start()
    {
        // A SpriteRenderer is tried first; the field is typed as Renderer so that a MeshRenderer
        // can fill it below when there is no sprite.
        sprite = GetComponent<SpriteRenderer>();

        // The search stops at the first ancestor with a CharacterSelect and checks at most three
        // levels up, so the object must sit that deep for the later lookups to run.
        characterSelect = transform.parent.GetComponent<CharacterSelect>();
        if (characterSelect == null)
        {
            characterSelect = transform.parent.parent.GetComponent<CharacterSelect>();
        }
        if (characterSelect == null)
        {
            characterSelect = transform.parent.parent.parent.GetComponent<CharacterSelect>();
        }

        if (sprite == null)
        {
            sprite = GetComponent<MeshRenderer>();
        }

        // Objects marked colorlessAtFirst start white, get their colour back when the panel enters
        // characterSelect, and go white again whenever it returns to inactive.
        if (colorlessAtFirst)
        {
            GetComponent<ColoredObject>().GoWhite();
        }
    }
    private void Update()
    {
        switch (characterSelect.state)
        {
            case CharacterSelectStates.inactive:
                if (colorlessAtFirst)
                {
                    GetComponent<ColoredObject>().GoWhite();
                }
                // enabled is written only when it differs from the state's flag, so each case just
                // brings the renderer in line with one flag.
                if (visibleFromStart && !sprite.enabled)
                {
                    sprite.enabled = true;
                }
                else if (!visibleFromStart && sprite.enabled)
                {
                    sprite.enabled = false;
                }
                break;
            case CharacterSelectStates.characterSelect:
                if (colorlessAtFirst)
                {
                    GetComponent<ColoredObject>().GoColor();
                }
                if (visibleOnCharacterSelect && !sprite.enabled)
                {
                    sprite.enabled = true;
                }
                else if (!visibleOnCharacterSelect && sprite.enabled)
                {
                    sprite.enabled = false;
                }
                break;
            // colourSelect, costumeSelect and ready leave the colour as it is and only apply their
            // own flag.
            case CharacterSelectStates.colourSelect:
                if (visibleOnColorSelect && !sprite.enabled)
                {
                    sprite.enabled = true;
                }
                else if (!visibleOnColorSelect && sprite.enabled)
                {
                    sprite.enabled = false;
                }
                break;
            case CharacterSelectStates.costumeSelect:
                if (visibleOnCostumeSelect && !sprite.enabled)
                {
                    sprite.enabled = true;
                }
                else if (!visibleOnCostumeSelect && sprite.enabled)
                {
                    sprite.enabled = false;
                }
                break;
            case CharacterSelectStates.ready:
                if (visibleAfterConfirmation && !sprite.enabled)
                {
                    sprite.enabled = true;
                }
                else if (!visibleAfterConfirmation && sprite.enabled)
                {
                    sprite.enabled = false;
                }
                break;
        }
        // When onlyWithCharacter is non-empty, the object stays hidden unless this player's
        // current costume code equals it. This runs after the state switch, so it overrides a
        // visible flag every frame.
        if (onlyWithCharacter!=string.Empty && sprite.enabled && GameManager.instance.GetComponent<CostumesManager>().GetCostume(characterSelect.playerNum).code != onlyWithCharacter)
        {
            sprite.enabled = false;
        }
        if (hideIfColourmaster)
        {
            // The object is hidden when the game reports colour master and this panel's playerNum
            // equals the pad returned by InputParser.GetGamePad().
            if (GameManager.instance.IsItCMaster() && characterSelect.playerNum == InputParser.GetGamePad()
                && sprite.enabled)
            {
                sprite.enabled = false;
            }
        }
    }

    /// <summary>
    /// Returns the flag for the current state, and a state not listed falls back to whether the
    /// renderer is enabled now. Unlike Update, it ignores onlyWithCharacter and hideIfColourmaster.
    /// </summary>
    public bool IsToBeShown()
    {
        switch (characterSelect.state)
        {
            case CharacterSelectStates.inactive:
                return visibleFromStart;
            case CharacterSelectStates.characterSelect:
                return visibleOnCharacterSelect;
            case CharacterSelectStates.colourSelect:
                return visibleOnColorSelect;
            case CharacterSelectStates.costumeSelect:
                return visibleOnCostumeSelect;
            case CharacterSelectStates.ready:
                return visibleAfterConfirmation;
        }
        return sprite.enabled;
    }
}
