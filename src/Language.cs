/// <summary>
/// none means the current language; the text table has one column per language in this order.
/// </summary>
public enum Language {
	none = 0,
	English,
	Japanese
}
