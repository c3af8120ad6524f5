/// <summary>
/// Images with words on them have one picture per language: the English one at the plain path,
/// the others beside it with the language's name added ("Rules" and "Rules_Japanese").
/// </summary>
public static class LocalizedImage {
	public static string GetImagePath(string path) {
		if (LocalizationDictionary.language == Language.English || LocalizationDictionary.language == Language.none) {
			return path;
		}
		return path + "_" + LocalizationDictionary.language;
	}
}
