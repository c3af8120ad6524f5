/// <summary>
/// One picture per language: English at the plain path, others with "_" and the language's name.
/// </summary>
public static class LocalizedImage {
	public static string GetImagePath(string path) {
		if (LocalizationDictionary.language == Language.English || LocalizationDictionary.language == Language.none) {
			return path;
		}
		return path + "_" + LocalizationDictionary.language;
	}
}
