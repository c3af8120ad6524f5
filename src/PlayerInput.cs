using UnityEngine;

/// <summary>
/// Drives the MovementController on its object from one local controller's bindings.
/// </summary>
public class PlayerInput : MonoBehaviour {
	public bool disableControl = false;
	public float deadZone = 0.5f; //how far a direction has to be held to count

	private int localNum = -1; //the local controller that drives this player, -1 until it is given
	private MovementController movement;
	private bool jumpHeld = false;

	void Start() {
		movement = GetComponent<MovementController>();
	}

	//offline nobody gives a number, and player n plays with controller n (as in the character select)
	public int GetLocalNum() {
		if(localNum == -1 && NetworkManager.instance == null) {
			return GetComponent<MovementController>().playerNum;
		}
		return localNum;
	}

	public void SetLocalNum(int newLocalNum) {
		localNum = newLocalNum;
	}

	void Update() {
		if(movement.GetIsRemote()) {
			return;
		}
		if(disableControl || InputParser.pause) {
			movement.setMoving(0);
			return;
		}
		int controller = GetLocalNum();
		float horizontal = InputParser.GetHorizontal(controller, false, false);
		float vertical = InputParser.GetVertical(controller, false, false);

		movement.setMoving(horizontal);
		if(Mathf.Abs(horizontal) >= deadZone) {
			movement.move(new Vector3(horizontal, 0, 0));
		}

		//releasing jump early makes a lower jump
		if(Pressed(controller, CustomInput.InputIndex.Jump)) {
			jumpHeld = true;
			movement.jump(true);
		} else if(jumpHeld && !Held(controller, CustomInput.InputIndex.Jump)) {
			jumpHeld = false;
			movement.jump(false);
		}

		if(Pressed(controller, CustomInput.InputIndex.Attack)) {
			//0 is the side attack (MovementController turns it into the air attack 1), 2 the falling attack, 3 the up attack
			int atkNum = 0;
			if(vertical <= -deadZone && !movement.GetGrounded()) {
				atkNum = 2;
			} else if(vertical >= deadZone) {
				atkNum = 3;
			}
			movement.Punch(atkNum, false);
		}

		if(Pressed(controller, CustomInput.InputIndex.Taunt)) {
			movement.Taunt(0, false);
		}
	}

	//the controller's key or pad button for this input is down
	private bool Held(int controller, CustomInput.InputIndex input) {
		int key = CustomInput.GetKey(controller, input);
		int button = CustomInput.GetJoy(controller, input);
		return (key != 0 && Input.GetKey((KeyCode)key)) || (button != 0 && Input.GetKey((KeyCode)button));
	}

	//the controller's key or pad button for this input went down in this frame
	private bool Pressed(int controller, CustomInput.InputIndex input) {
		int key = CustomInput.GetKey(controller, input);
		int button = CustomInput.GetJoy(controller, input);
		return (key != 0 && Input.GetKeyDown((KeyCode)key)) || (button != 0 && Input.GetKeyDown((KeyCode)button));
	}
}
