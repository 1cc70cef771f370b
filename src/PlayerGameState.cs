/*
 * Keeps one PlayerGameStateData for the whole game, created on first access with the save loaded
 * into it, and routes every change through three helpers: AddOnce keeps each list free of
 * duplicates, LevelData creates a level's entry on first use, and Saved writes the save only when
 * asked. Per-level facts (chests, glints, secret rooms, puzzle doors, triggers) are filed under
 * the active level but looked up across all levels. Game-wide facts (levels, chapters, lights,
 * light doors, room events) sit directly in the data. SetActiveLevel should come before per-level
 * records, or they land in the shared no-level entry.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The player's progress: levels and chapters unlocked and finished, lights gained, and what was
/// opened, solved or triggered in each level. A bool "save" argument writes the save at once.
/// It starts as last saved. GameSettings can turn off keeping opened chests, unlocked doors and
/// completed events.
/// </summary>
public class PlayerGameState : MonoBehaviour {
	private static PlayerGameState _instance;

	private PlayerGameStateData _data;
	private PlayerInventory _activeInventory;
	private Level _activeLevel;

	public static PlayerGameState instance {
		get {
			if (_instance == null) {
				GameObject go = new GameObject("PlayerGameState");
				DontDestroyOnLoad(go);
				_instance = go.AddComponent<PlayerGameState>();
				// The save is read when the instance is first created; after that the data changes
				// only through SetData, ResetData and the recording methods.
				_instance._data = SaveUtility.LoadPlayerGameStateData();
			}
			return _instance;
		}
	}

	public PlayerGameStateData data {
		get { return _data; }
	}

	public PlayerInventory activeInventory {
		// With no inventory set, this falls back to the main PlayerInventory, which is itself
		// created on demand; passing null to SetActiveInventory restores the fallback.
		get { return _activeInventory != null ? _activeInventory : PlayerInventory.instance; }
	}

	public Level activeLevel {
		get { return _activeLevel; }
	}

	public PlayerGameStateLevel activeLevelPlayerData {
		// Reading this adds an empty entry for the active level when it has none yet.
		get { return _activeLevel == null ? null : LevelData(_activeLevel.scenePath); }
	}

	public void SetData(PlayerGameStateData newData, bool save) {
		// A null argument becomes fresh empty data, so _data is never null after this.
		_data = newData ?? new PlayerGameStateData();
		Saved(save);
	}

	public void ResetData() {
		// Unlike SetData, this never writes the save.
		_data = new PlayerGameStateData();
	}

	public void SetActiveInventory(PlayerInventory inventory) {
		_activeInventory = inventory;
	}

	public void SetActiveLevel(Level level) {
		_activeLevel = level;
	}

	public void UnlockLevel(Level level, bool save) {
		UnlockLevel(level.scenePath, save);
	}

	public void UnlockLevel(string scenePath, bool save) {
		AddOnce(_data.unlockedLevels, scenePath);
		Saved(save);
	}

	public bool IsLevelUnlocked(Level level) {
		return _data.unlockedLevels.Contains(level.scenePath);
	}

	public void UnlockChapter(LevelChapter chapter, bool save) {
		AddOnce(_data.unlockedChapters, chapter);
		Saved(save);
	}

	/// <summary>
	/// With no level given (none active) there is nothing to finish.
	/// </summary>
	public void FinishLevel(Level level, bool save) {
		if (level == null) {
			return;
		}
		LevelData(level.scenePath).isComplete = true;
		Saved(save);
	}

	public void AddLight(CharacterColor color, bool save) {
		AddOnce(_data.lights, color);
		Saved(save);
	}

	public void EnterRoom(int guid, bool isSecret, bool save) {
		// Non-secret rooms are not recorded, but a requested save still happens.
		if (isSecret) {
			AddOnce(CurrentLevelData().hiddenRoomsEntered, guid);
		}
		Saved(save);
	}

	public void OpenChest(string guid, bool save) {
		// Without GameSettings the chest is still recorded; only a setting that is present and
		// switched off skips it, and the save request runs either way.
		if (GameSettings.instance == null || GameSettings.instance.saveOpenedChests) {
			AddOnce(CurrentLevelData().chestsOpened, guid);
		}
		Saved(save);
	}

	public bool IsChestOpen(string guid) {
		// Every level's entry is searched, so a chest opened while one level was active still
		// reads as open while another level is active.
		return InAnyLevel(l => l.chestsOpened.Contains(guid));
	}

	public void UnlockLightDoor(string guid, bool save) {
		if (GameSettings.instance == null || GameSettings.instance.saveUnlockedDoors) {
			AddOnce(_data.lightDoorsUnlocked, guid);
		}
		Saved(save);
	}

	public bool IsLightDoorUnlocked(string guid) {
		return _data.lightDoorsUnlocked.Contains(guid);
	}

	public void CompleteRoomEvent(string guid, bool save) {
		if (GameSettings.instance == null || GameSettings.instance.saveCompletedEvents) {
			AddOnce(_data.roomEventsCompleted, guid);
		}
		Saved(save);
	}

	public bool IsRoomEventCompleted(string guid) {
		return _data.roomEventsCompleted.Contains(guid);
	}

	public void CompleteEnvironmentGlint(string guid, bool save) {
		AddOnce(CurrentLevelData().environmentGlintsComplete, guid);
		Saved(save);
	}

	public bool IsEnvironmentGlintComplete(string guid) {
		return InAnyLevel(l => l.environmentGlintsComplete.Contains(guid));
	}

	public void SolvePuzzleDoor(string guid, bool save) {
		AddOnce(CurrentLevelData().puzzleDoorsSolved, guid);
		Saved(save);
	}

	public bool IsPuzzleDoorSolved(string guid) {
		return InAnyLevel(l => l.puzzleDoorsSolved.Contains(guid));
	}

	public void SetTrigger(string guid, bool save) {
		AddOnce(CurrentLevelData().otherTriggers, guid);
		Saved(save);
	}

	public bool IsTriggerSet(string guid) {
		return InAnyLevel(l => l.otherTriggers.Contains(guid));
	}

	private PlayerGameStateLevel CurrentLevelData() {
		// With no active level, records go to the shared entry kept for that case.
		return LevelData(_activeLevel == null ? string.Empty : _activeLevel.scenePath);
	}

	private PlayerGameStateLevel LevelData(string scenePath) {
		PlayerGameStateLevel levelData;
		// For example, the first chest opened in a new level creates its entry here, and OpenChest
		// then adds the guid to it.
		if (!_data.levels.TryGetValue(scenePath, out levelData)) {
			levelData = new PlayerGameStateLevel();
			_data.levels[scenePath] = levelData;
		}
		return levelData;
	}

	private bool InAnyLevel(System.Predicate<PlayerGameStateLevel> match) {
		foreach (PlayerGameStateLevel levelData in _data.levels.Values) {
			if (match(levelData)) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Contains is a linear scan; it makes repeated calls harmless, since each value is kept once.
	/// </summary>
	private static void AddOnce<T>(List<T> list, T value) {
		if (!list.Contains(value)) {
			list.Add(value);
		}
	}

	private static void Saved(bool save) {
		if (save) {
			SaveUtility.Save();
		}
	}
}
