/*
 * Runs an interactive binding pass that asks for each CustomInput action in turn and binds the
 * first input it sees. Start binds player 0 on joystick, and the coroutine then chains itself for
 * player 1 and saves at the end. The keyboard coroutine follows the same flow but is not started
 * here.
 */
using UnityEngine;
using System.Collections;

public class TestInput : MonoBehaviour 
{	
	
	void Start () {
		CustomInput.Init();
		StartCoroutine(SetJoystickControls(0));
	}
	
	void Update () {
	}
	
	IEnumerator SetKeyboardControls(int playerNum) {
		int tempIn = 0;
		Debug.Log("Setting controls for Player " + playerNum);
		for (int i=0; i<CustomInput.GetInputCount(); i++) {
			Debug.Log("Press " + (CustomInput.InputIndex)i);
			//get key done
			while (tempIn == 0) {
				tempIn = CustomInput.CheckKeys();
				yield return new WaitForEndOfFrame();
			}
			CustomInput.Set(playerNum, (CustomInput.InputIndex)i, tempIn);
			Debug.Log((CustomInput.InputIndex)i + " set to " + CustomInput.ToString(tempIn));
			//wait for key up
			while (tempIn != 0) {
				tempIn = CustomInput.CheckKeys();
				yield return new WaitForEndOfFrame();
			}
		}
		
		yield return new WaitForEndOfFrame();
		
		if (playerNum < 1) {
			StartCoroutine(SetKeyboardControls(playerNum+1));
		} else {
			Debug.Log(CustomInput.ToString());
			CustomInput.Save();
		}
	}
	
	IEnumerator SetJoystickControls(int playerNum) {
		int tempIn = 0;
		Debug.Log("Setting controls for Player " + playerNum);
		for (int i=0; i<CustomInput.GetInputCount(); i++) {
			Debug.Log("Press " + (CustomInput.InputIndex)i);
			//get key done
			while (tempIn == 0) {
				tempIn = CustomInput.CheckControllers();
				yield return new WaitForEndOfFrame();
			}
			CustomInput.SetJoy(playerNum, (CustomInput.InputIndex)i, tempIn);
			Debug.Log((CustomInput.InputIndex)i + " set to " + CustomInput.ToString(tempIn));
			//wait for key up
			while (tempIn != 0) {
				tempIn = CustomInput.CheckControllers();
				yield return new WaitForEndOfFrame();
			}
		}
		
		yield return new WaitForEndOfFrame();
		
		// Only players 0 and 1 are configured, and saving happens once, after the last one.
		if (playerNum < 1) {
			StartCoroutine(SetJoystickControls(playerNum+1));
		} else {
			Debug.Log(CustomInput.ToString());
			CustomInput.Save();
		}
	}
}
