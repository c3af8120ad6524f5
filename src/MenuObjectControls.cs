/*
 * Rebinds one control action for the player in MenuObjectSettings.controlsPlayer. The entry moves
 * between the states unselected, selected and active. Activating it moves it to active, and while
 * active it blocks game input, pauses InputParser, stops click handling and polls for a new key or
 * controller button each frame. A captured input or Escape starts WaitAndUnblock, which moves the
 * selection down and restores input after 0.2 s. The label is rewritten every frame with the
 * current binding, in keyboard or controller form depending on MenuObjectSettings.controlsType.
 */
using UnityEngine;
using System.Collections;

public class MenuObjectControls : MenuObject {

    public ControlTypes setControl = ControlTypes.Up;
    public LocalizedText nameObject;
    public TextMesh unbindText;
    public SpriteRenderer unbindSprite;

    /// <summary>
    /// Static, so it is shared by every control entry. It hides the inherited instance field: base
    /// Update still reads the instance one, while AtUpdate reads this one.
    /// </summary>
    public static bool blocked = false;

    private SetControlsStates state = SetControlsStates.unselected;
    private float cooldown = 0.0f;
    private bool waitingAndUnblocking = false;

    private Renderer joystickBox1;
    private Renderer joystickBox2;



    protected override void AtStart() {
        unbindText.text = "";
        unbindSprite.enabled = false;
    }

    protected override void AtUpdate() {
        // The Escape hint renderers are looked up by name on every frame until they are found.
        if (!joystickBox1) {
            joystickBox1 = GameObject.Find("BoxEsc").GetComponent<Renderer>();
        }
        if (!joystickBox2) {
            joystickBox2 = GameObject.Find("IconEsc").GetComponent<Renderer>();
        }

        // The 0.2 s cooldown set in Activate delays capture, so the press that activated the entry
        // is not taken as the new binding.
        if (cooldownTimer <= 0 && selected && state == SetControlsStates.active && !blocked) {
            if (Input.GetKeyDown(KeyCode.Escape)) {
                StartCoroutine("WaitAndUnblock");
                state = SetControlsStates.selected;

                if (joystickBox1) {
                    joystickBox1.enabled = false;
                }
                if (joystickBox2) {
                    joystickBox2.enabled = false;
                }

            }
            else {
                // Blocking is applied again every frame while active, until WaitAndUnblock
                // releases it.
                CustomInput.blockInputs = true;
                InputParser.pause = true;
                ClickCheck.instance.Stop();
                if (MenuObjectSettings.controlsType) {
                    SetControllerControls();
                }
                else {
                    SetKeyboardControls();
                }
                if (joystickBox1) {
                    joystickBox1.enabled = true;
                }
                if (joystickBox2) {
                    joystickBox2.enabled = true;
                }
            }

        }

        // Keeps the state in step with selection and hides the Escape hint whenever the entry is
        // not active.
        if (!selected && state != SetControlsStates.unselected) {
            state = SetControlsStates.unselected;
            if (joystickBox1) {
                joystickBox1.enabled = false;
            }
            if (joystickBox2) {
                joystickBox2.enabled = false;
            }
        }
        if (selected && state == SetControlsStates.unselected) {
            state = SetControlsStates.selected;
            if (joystickBox1) {
                joystickBox1.enabled = false;
            }
            if (joystickBox2) {
                joystickBox2.enabled = false;
            }
        }



        if (MenuObjectSettings.controlsType) {
            nameObject.Write(CustomInput.JoyToString(MenuObjectSettings.controlsPlayer, (int)setControl), false, Language.none);
        }
        else {
            nameObject.Write(CustomInput.ToString(MenuObjectSettings.controlsPlayer, (int)setControl), false, Language.none);
        }
    }

    protected override void Activate() {
        // The Start action can be rebound only in controller mode.
        if (state == SetControlsStates.selected && cooldownTimer <= 0 &&
            (setControl != ControlTypes.Start || MenuObjectSettings.controlsType)) {

            cooldownTimer = 0.2f;

            state = SetControlsStates.active;
            unbindText.text = "";
            unbindSprite.enabled = false;
        }
    }

    private void SetControllerControls() {
        int decision = CustomInput.CheckControllersDown();
        // A non-zero value is the pressed input. It is first unbound from any other action, then
        // assigned and saved.
        if (decision != 0) {
            Unbind(decision);
            CustomInput.SetJoy(MenuObjectSettings.controlsPlayer, (CustomInput.InputIndex)setControl, decision);
            CustomInput.Save();
            StartCoroutine("WaitAndUnblock");

        }

    }

    private void SetKeyboardControls() {
        int decision = CustomInput.CheckKeysDown();
        if (decision != 0) {
            Unbind(decision);
            CustomInput.Set(MenuObjectSettings.controlsPlayer, (CustomInput.InputIndex)setControl, decision);
            CustomInput.Save();
            StartCoroutine("WaitAndUnblock");

        }

    }

    /// <summary>
    /// When the input was bound elsewhere, the replaced binding is shown as a notice.
    /// </summary>
    private void Unbind(int tempIn) {
        string replacedText = CustomInput.Unbind(tempIn, MenuObjectSettings.controlsPlayer, (int)setControl);
        if (replacedText != "" && unbindText != null) {
            unbindText.text = replacedText;
            unbindSprite.enabled = true;
        }
    }

    /// <summary>
    /// Moves the selection down first, then keeps input blocked for another 0.2 s before releasing
    /// CustomInput, ClickCheck and InputParser.
    /// </summary>
    IEnumerator WaitAndUnblock() {
        waitingAndUnblocking = true;
        state = SetControlsStates.selected;

        if (joystickBox1) {
            joystickBox1.enabled = false;
        }
        if (joystickBox2) {
            joystickBox2.enabled = false;
        }

        Jump(down, directions.down);
        yield return new WaitForSeconds(0.2f);

        CustomInput.blockInputs = false;
        ClickCheck.instance.Play();
        InputParser.pause = false;
        waitingAndUnblocking = false;
    }

    public SetControlsStates GetState() {
        return state;
    }
}
