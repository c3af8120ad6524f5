/*
 * Shows and rebinds one player's keyboard and joystick controls. Switch fills the text rows from
 * CustomInput, first on the first Update. SetControls starts a coroutine that blocks other input
 * and walks the bindings in order, waiting for a fresh press for each. It stores each binding as
 * it goes and saves once at the end.
 */
using UnityEngine;
using System.Collections;

public class ControlsMenu : MonoBehaviour {
    public int activePlayer;
    public TextMesh[] inputNames;
    public TextMesh[] keyboardInputs;
    public TextMesh[] joystickInputs;
    public Color inactiveColor;
    public Color activeColor;
    private bool initialized = false;

    private void Update()
    {
        if (!initialized)
        {
            Switch(activePlayer);
            initialized = true;
        }
    }

    public void Switch(int tarActive)
    {
        activePlayer = tarActive;
        // joystickInputs is indexed with the same i, so it needs at least as many entries as
        // keyboardInputs.
        for (int i = 0; i < keyboardInputs.Length; i++)
        {
            keyboardInputs[i].text = CustomInput.ToString(activePlayer, i);
            joystickInputs[i].text = CustomInput.JoyToString(activePlayer, i);
        }
    }

    public void SetControls()
    {
        // The device is chosen by whichever one CustomInput saw last.
        if (CustomInput.lastWasKeyboard)
        {
            StartCoroutine(SetKeyboardControls(activePlayer));
        }
        else
        {
            StartCoroutine(SetJoystickControls(activePlayer));
        }
    }

    private IEnumerator SetKeyboardControls(int playerNum)
    {
        CustomInput.blockInputs = true;
        // The pause lets the press that started rebinding pass before any keys are read.
        yield return new WaitForSeconds(0.2f);
        int tempIn = 0;
        // The loop stops one short of GetInputCount, so unlike the joystick loop it does not
        // rebind the last input index from the keyboard.
        for (int i = 0; i < CustomInput.GetInputCount() - 1; i++)
        {
            inputNames[i].color = activeColor;
            keyboardInputs[i].color = activeColor;
            // tempIn still holds the previous binding's key, so from the second binding on this
            // waits until that key is released, and one held key cannot fill several bindings. For
            // the first binding tempIn is 0 and this wait is skipped.
            while (tempIn != 0)
            {
                tempIn = CustomInput.CheckKeys();
                yield return new WaitForEndOfFrame();
            }
            while (tempIn == 0)
            {
                tempIn = CustomInput.CheckKeys();
                yield return new WaitForEndOfFrame();
            }
            // The loop index is cast directly to InputIndex, so the order of the inputNames rows
            // must follow that enum.
            CustomInput.Set(playerNum, (CustomInput.InputIndex)i, tempIn);
            keyboardInputs[i].text = CustomInput.ToString(tempIn);
            inputNames[i].color = inactiveColor;
            keyboardInputs[i].color = inactiveColor;
        }
        yield return new WaitForSeconds(0.2f);
        // Bindings are saved once, after the last one, and input is unblocked only after the final
        // pause.
        CustomInput.Save();
        CustomInput.blockInputs = false;
    }
    private IEnumerator SetJoystickControls(int playerNum)
    {
        CustomInput.blockInputs = true;
        yield return new WaitForSeconds(0.2f);
        int tempIn = 0;
        for (int i = 0; i < CustomInput.GetInputCount(); i++)
        {
            inputNames[i].color = activeColor;
            joystickInputs[i].color = activeColor;
            while (tempIn != 0)
            {
                tempIn = CustomInput.CheckControllers();
                yield return new WaitForEndOfFrame();
            }
            while (tempIn == 0)
            {
                tempIn = CustomInput.CheckControllers();
                yield return new WaitForEndOfFrame();
            }
            CustomInput.SetJoy(playerNum, (CustomInput.InputIndex)i, tempIn);
            // The joystick code is shown through CustomInput.ToString, the same call the keyboard
            // rows use.
            joystickInputs[i].text = CustomInput.ToString(tempIn);
            inputNames[i].color = inactiveColor;
            joystickInputs[i].color = inactiveColor;
        }
        yield return new WaitForSeconds(0.2f);
        CustomInput.Save();
        CustomInput.blockInputs = false;
    }
}
