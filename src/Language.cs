/// <summary>
/// none means "no language chosen" (use the current one); the settings menu cycles from English to
/// the last entry, and the text table has one column per language in this order.
/// </summary>
public enum Language {
	none = 0,
	English,
	Japanese
}
