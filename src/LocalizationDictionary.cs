using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The game's text in each language, by English key; a key the table lacks shows as itself.
/// </summary>
public static class LocalizationDictionary {
	public static Language language = Language.English;

	// The name that a cheer or jeer puts in place of the word insertNameHere.
	public static string insertNameHere = "";

	static readonly string[] cheers = { "insertNameHere wins!", "well done, insertNameHere!" };
	static readonly string[] jeers = { "nobody made it!", "try again!" };

	static readonly Dictionary<string, string[]> table = new Dictionary<string, string[]> {
		{ "colourmaster is ready", new[] { "colourmaster is ready", "カラーマスター じゅんびOK" } },
		{ "colourmaster wins!", new[] { "colourmaster wins!", "カラーマスターの かち！" } },
		{ "run team wins!", new[] { "run team wins!", "ランチームの かち！" } },
		{ "get ready to runbow!", new[] { "get ready to runbow!", "じゅんびは いい？" } },
		{ "runbow ran!", new[] { "runbow ran!", "はしりきった！" } },
		{ "oops!", new[] { "oops!", "おっと！" } },
		{ "insertNameHere wins!", new[] { "insertNameHere wins!", "insertNameHereの かち！" } },
		{ "well done, insertNameHere!", new[] { "well done, insertNameHere!", "よくやった、insertNameHere！" } },
		{ "nobody made it!", new[] { "nobody made it!", "ぜんめつ！" } },
		{ "try again!", new[] { "try again!", "もういっかい！" } },
		{ "keyboard", new[] { "keyboard", "キーボード" } },
		{ "controller", new[] { "controller", "コントローラー" } },
		{ "enabled", new[] { "enabled", "オン" } },
		{ "disabled", new[] { "disabled", "オフ" } },
		{ "none", new[] { "none", "なし" } },
		{ "English", new[] { "english", "english" } },
		{ "Japanese", new[] { "日本語", "日本語" } }
	};

	public static void ChangeLanguage(Language newLanguage) {
		language = newLanguage;
	}

	/// <summary>
	/// The text for key in the given language (none: the current one).
	/// </summary>
	public static string GetText(string key, Language inLanguage = Language.none) {
		if (inLanguage == Language.none) {
			inLanguage = language;
		}
		string[] texts;
		if (inLanguage != Language.none && table.TryGetValue(key, out texts)) {
			return texts[(int)inLanguage - 1];
		}
		return key;
	}

	/// <summary>
	/// A cheer in the current language with insertNameHere put in.
	/// </summary>
	public static string PrepareCheer() {
		return Prepare(cheers[Random.Range(0, cheers.Length)]);
	}

	public static string PrepareJeer() {
		return Prepare(jeers[Random.Range(0, jeers.Length)]);
	}

	static string Prepare(string key) {
		return GetText(key).Replace("insertNameHere", GetText(insertNameHere));
	}

	/// <summary>
	/// True if the text has kana or kanji.
	/// </summary>
	public static bool IsJapanese(string text) {
		foreach (char c in text) {
			if (IsJapanese(c)) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Drops the characters the fonts can't show: all but printable ASCII, plus Japanese when japanese.
	/// </summary>
	public static void RemoveUnknownCharacters(ref string text, bool japanese) {
		string known = "";
		foreach (char c in text) {
			if ((c >= ' ' && c <= '~') || (japanese && IsJapanese(c))) {
				known += c;
			}
		}
		text = known;
	}

	// Japanese punctuation, kana, kanji, and full and half width forms.
	static bool IsJapanese(char c) {
		return (c >= '\u3000' && c <= '\u30ff') || (c >= '\u4e00' && c <= '\u9fff') || (c >= '\uff00' && c <= '\uffef');
	}
}
