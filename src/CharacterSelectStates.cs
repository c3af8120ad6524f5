/// <summary>
/// The stages of a character select slot, in the order a player goes through them. inactive must
/// stay 0: MenuObjectRunbow counts any state above it as a player who is in.
/// </summary>
public enum CharacterSelectStates {
	inactive = 0,
	controller,
	characterSelect,
	colourSelect,
	costumeSelect,
	ready
}
