/*
 * Holds tuning values for battle, status effects and saving in a ScriptableObject that has a
 * static access point. The first asset to be enabled becomes instance; any later one is logged and
 * ignored. Three timing values each have a normal and a Diamond variant. The variant is chosen on
 * every read from GameManager.difficulty, so a change of difficulty takes effect without reloading
 * the asset.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

[System.Serializable]
public class GameSettings : ScriptableObject {
	
	private static GameSettings _instance;
	
	public bool encountersEnabled = true;
	public bool conversationsEnabled = true;
	public int numMissedOffenseTaps = 3;
	public int numMissedDefenseTaps = 3;
	public int numFailedBonusTaps = 4;
	public int poisonDamage = 2;
	public bool poisonDamageIsPercent = false;
	public int burnDamage = 4;
	public bool burnDamageIsPercent = false;
	public int healOverTimeAmount = 5;
	public bool healOverTimeAmountIsPercent = false;
	public int fireSaltBurnTurns = 2;
	public float attackUpModifier = 0.25f;
	public float attackDownModifier = -0.25f;
	public float defenseUpModifier = 0.5f;
	public float defenseDownModifier = -0.5f;
	public float luckUpModifier = 1.0f;
	public float luckDownModifier = -0.25f;
	public float enemyDefenseUpModifier = 0.5f;
	public float enemyDefenseDownModifier = -0.5f;
	public float bubbleShieldDamageModifier = 1.5f;
	public float threatMeterChance = 0.75f;
	public string starAppearSound = "sfx_battle_blockappear2";
	/// <summary>
	/// The most light bits the wallet holds at each wallet level, the first wallet's first; a wallet
	/// upgrade reward gives the size at its walletUpgradeLevel.
	/// </summary>
	public List<int> walletSizes = new List<int>();
	
	/// <summary>
	/// FormerlySerializedAs lets values stored under the name starAppearStartOffset still load into
	/// this private field.
	/// </summary>
	[SerializeField]
	[FormerlySerializedAs("starAppearStartOffset")]
	private float _starAppearStartOffset = -0.449f;
	[SerializeField]
	[FormerlySerializedAs("starAppearStartOffsetOffense")]
	private float _starAppearStartOffsetOffense = -0.35f;
	[SerializeField]
	private float _diamondStarAppearStartOffset = -0.449f;
	[SerializeField]
	private float _diamondStarAppearStartOffsetOffense = -0.35f;
	[SerializeField]
	private float _defenseTime = 0.35f;
	[SerializeField]
	private float _diamondDefenseTime = 0.35f;
	
	public bool saveUnlockedDoors = true;
	public bool saveOpenedChests = true;
	public bool saveCompletedEvents = true;
	
	void OnEnable() {
		// This class never clears _instance, so it keeps referencing the first enabled asset even
		// if another copy loads later.
		if (_instance != null) {
			Debug.Log("Instance for GameSetting already exists, so ignoring this one");
			return;
		}
		
		_instance = this;
	}
	
	public float starAppearStartOffset {
		get {
			// Diamond difficulty reads the diamond field; every other difficulty reads the normal
			// one. The two getters below work the same way.
			return GameManager.difficulty == GameDifficulty.Diamond ? _diamondStarAppearStartOffset : _starAppearStartOffset;
		}
	}
	
	public float starAppearStartOffsetOffense {
		get {
			return GameManager.difficulty == GameDifficulty.Diamond ? _diamondStarAppearStartOffsetOffense : _starAppearStartOffsetOffense;
		}
	}
	
	public float defenseTime {
		get {
			return GameManager.difficulty == GameDifficulty.Diamond ? _diamondDefenseTime : _defenseTime;
		}
	}
	
	public static GameSettings instance {
		get {
			return _instance;
		}
	}
}
