// Stands in for the localization asset's Language: strings looked up by key in the current language's sheets,
// read from Resources/Languages/<CODE>/<SHEET>.json (a flat JSON object of key: text); the language is kept in PlayerPrefs.
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

public static class Language {
	private const string PrefKey = "M2H_lastLanguage";
	private static readonly Dictionary<string, Dictionary<string, string>> _sheets = new Dictionary<string, Dictionary<string, string>>();

	static Language() { EngineHost.Resetting += _sheets.Clear; }

	public static LanguageCode CurrentLanguage() {
		LanguageCode code;
		return Enum.TryParse(PlayerPrefs.GetString(PrefKey, string.Empty), out code) ? code : LanguageCode.EN;
	}

	public static void SwitchLanguage(LanguageCode code) { PlayerPrefs.SetString(PrefKey, code.ToString()); }

	// sheets may be a comma-separated list, searched in order
	public static string Get(string key, string sheets) {
		LanguageCode code = CurrentLanguage();
		foreach (string sheet in sheets.Split(',')) {
			string text;
			if (Sheet(code, sheet.Trim()).TryGetValue(key, out text)) return text;
		}
		return key;
	}

	private static Dictionary<string, string> Sheet(LanguageCode code, string sheet) {
		string path = "Languages/" + code + "/" + sheet;
		Dictionary<string, string> map;
		if (_sheets.TryGetValue(path, out map)) return map;
		TextAsset asset = Resources.Load<TextAsset>(path);
		map = asset != null ? JsonConvert.DeserializeObject<Dictionary<string, string>>(asset.text) : new Dictionary<string, string>();
		_sheets[path] = map;
		return map;
	}
}
