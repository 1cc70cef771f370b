using System;
using System.Collections.Generic;

/// <summary>
/// Everything PlayerGameState saves, written to the save as one JSON value.
/// </summary>
[Serializable]
public class PlayerGameStateData {
	public int saveVersion = SaveUtility.SAVE_VERSION;
	/// <summary>
	/// Keyed by the level's scene path; "" holds what happens while no level is active.
	/// </summary>
	public Dictionary<string, PlayerGameStateLevel> levels = new Dictionary<string, PlayerGameStateLevel>();
	public List<string> unlockedLevels = new List<string>();
	public List<LevelChapter> unlockedChapters = new List<LevelChapter>();
	public List<CharacterColor> lights = new List<CharacterColor>();
	public List<string> roomEventsCompleted = new List<string>();
	public List<string> lightDoorsUnlocked = new List<string>();
	/// <summary>
	/// Each party member's level and badges, kept by GameController and saved as they change.
	/// </summary>
	public Dictionary<Character, CharacterLevelData> characterLevels = new Dictionary<Character, CharacterLevelData>();
	public Dictionary<Character, CharacterBadgesData> characterBadges = new Dictionary<Character, CharacterBadgesData>();
}
