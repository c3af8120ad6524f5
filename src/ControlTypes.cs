/// <summary>
/// The input a MenuObjectControls row rebinds; cast to CustomInput.InputIndex, in the same order.
/// </summary>
public enum ControlTypes {
	Up,
	Down,
	Left,
	Right,
	Jump,
	Attack,
	Taunt,
	Start
}
