using UnityEngine;

/// <summary>
/// Writes a text into the TextMesh beside it in the current language, and writes it again when the
/// language changes. The TextMesh's own text at start counts as the first key.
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
	/// alreadyLocalized: the text is shown as it is (a prepared cheer or jeer). A language other
	/// than none fixes the text to that language.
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
