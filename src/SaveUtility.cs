using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// The save lives in PlayerPrefs: plain int keys (inventory, tutorials, statistics) and the game
/// state as one JSON string. Values are kept in memory until a save writes them out.
/// </summary>
public static class SaveUtility {
	public const int SAVE_VERSION = 1;
	private const string GAME_STATE_KEY = "PlayerGameStateData";

	/// <summary>
	/// The game state as last saved, or a fresh one.
	/// </summary>
	public static PlayerGameStateData GameSaveData {
		get { return LoadPlayerGameStateData(); }
	}

	public static bool HasKey(string key) {
		return PlayerPrefs.HasKey(key);
	}

	public static int GetInt(string key, int defaultValue) {
		return PlayerPrefs.GetInt(key, defaultValue);
	}

	public static void SetInt(string key, int value, bool save = false) {
		PlayerPrefs.SetInt(key, value);
		if (save) {
			Save();
		}
	}

	public static PlayerGameStateData LoadPlayerGameStateData() {
		string json = PlayerPrefs.GetString(GAME_STATE_KEY, string.Empty);
		PlayerGameStateData data = string.IsNullOrEmpty(json) ? null : JsonConvert.DeserializeObject<PlayerGameStateData>(json);
		return data ?? new PlayerGameStateData();
	}

	/// <summary>
	/// Writes the game state and every pending value to disk.
	/// </summary>
	public static void Save() {
		PlayerPrefs.SetString(GAME_STATE_KEY, JsonConvert.SerializeObject(PlayerGameState.instance.data));
		PlayerPrefs.Save();
	}

	public static void DeleteAll() {
		PlayerPrefs.DeleteAll();
		PlayerPrefs.Save();
	}
}
