/// <summary>
/// The stages of a character select slot, in order; inactive must stay 0.
/// </summary>
public enum CharacterSelectStates {
	inactive = 0,
	controller,
	characterSelect,
	colourSelect,
	costumeSelect,
	ready
}
