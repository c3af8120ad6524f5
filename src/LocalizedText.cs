using UnityEngine;

/// <summary>
/// Writes a text into the TextMesh beside it in the current language, again when it changes.
/// </summary>
[RequireComponent(typeof(TextMesh))]
public class LocalizedText : MonoBehaviour {
	private string key;
	private bool asIs;
	private Language inLanguage;
	private Language shownIn;

	void Start() {
		if (key == null) {
			Write(GetComponent<TextMesh>().text);
		}
	}

	void Update() {
		if (key != null && !asIs && inLanguage == Language.none && shownIn != LocalizationDictionary.language) {
			Write(key);
		}
	}

	/// <summary>
	/// alreadyLocalized: the text is shown as it is; a language other than none fixes it to that one.
	/// </summary>
	public void Write(string text, bool alreadyLocalized = false, Language language = Language.none) {
		key = text;
		asIs = alreadyLocalized;
		inLanguage = language;
		shownIn = LocalizationDictionary.language;
		GetComponent<TextMesh>().text = asIs ? text : LocalizationDictionary.GetText(text, language);
	}

	public void Erase() {
		Write("", true);
	}
}
