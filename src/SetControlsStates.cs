/// <summary>
/// A rebinding row: unselected, selected, or active (waiting for the new key or button).
/// </summary>
public enum SetControlsStates {
	unselected,
	selected,
	active
}
