/// <summary>
/// The input a MenuObjectControls row rebinds; cast to CustomInput.InputIndex, so both list the
/// same inputs in the same order.
/// </summary>
public enum ControlTypes {
	Up,
	Down,
	Left,
	Right,
	Jump,
	Attack,
	Boost,
	Taunt,
	Start
}
