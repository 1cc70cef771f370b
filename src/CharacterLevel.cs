using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A character's level and XP (kept in data, which is saved) against its level table. AddXP levels up; each
/// level gained earns one level-up reward, picked in the LevelUpPopup among GetRewardChoices and given by
/// ChooseReward. Events can give a reward outright (AddMiscReward).
/// </summary>
public class CharacterLevel : MonoBehaviour {
	[Serializable]
	public class Table {
		// XP needed from level i + 1 to level i + 2; the top level is one past the list.
		public List<int> xpToNextLevel = new List<int>();
		public int numChoices = 3;
		// The rewards offered at level-ups; forced ones always come first, unique ones only until taken.
		public List<LevelUpReward> rewards = new List<LevelUpReward>();
		public List<string> miscRewardNames = new List<string>();
		public List<LevelUpReward> miscRewards = new List<LevelUpReward>();

		public LevelUpReward GetMiscReward(string rewardName) {
			int i = miscRewardNames.IndexOf(rewardName);
			return i < 0 ? null : miscRewards[i];
		}

		public LevelUpReward GetReward(int id) {
			return rewards.Find(r => r.id == id) ?? miscRewards.Find(r => r.id == id);
		}
	}

	public event Action Updated;
	public event Action<BattleCharacter, int> Leveled;

	public Table levelTable;
	public CharacterLevelData data = new CharacterLevelData();
	// Extra XP as a fraction (badges add to it): 0.25 gives 25% more.
	[NonSerialized]
	public float xpBonus;

	// The character this level belongs to, on the same object.
	private BattleCharacter battleCharacter {
		get { return GetComponent<BattleCharacter>(); }
	}

	public int level {
		get { return data.level; }
	}

	public int xp {
		get { return data.xp; }
	}

	public bool isMaxLevel {
		get { return data.level > levelTable.xpToNextLevel.Count; }
	}

	public int xpToNextLevel {
		get { return isMaxLevel ? 0 : levelTable.xpToNextLevel[data.level - 1]; }
	}

	public float progress {
		get { return isMaxLevel ? 1f : (float)data.xp / xpToNextLevel; }
	}

	public void SetLevel(int level) {
		data.level = level;
		data.xp = 0;
		OnUpdated();
	}

	// A saved level: its stat rewards go on the base stats again, and its abilities learned on the
	// fighter, as those are not saved.
	public void SetData(CharacterLevelData savedData) {
		data = savedData;
		foreach (LevelUpReward reward in data.rewards.ConvertAll(levelTable.GetReward)) {
			if (reward.type == LevelUpRewardType.Stat || reward.type == LevelUpRewardType.StatBonus) {
				AddToBaseStat(battleCharacter.stats, reward.statType, reward.statValueInt);
			} else if (reward.type == LevelUpRewardType.Ability && !battleCharacter.abilities.Contains(reward.ability)) {
				battleCharacter.abilities.Add(reward.ability);
			}
		}
		OnUpdated();
	}

	public void AddXP(int amount) {
		data.xp += Mathf.RoundToInt(amount * (1f + xpBonus));
		while (!isMaxLevel && data.xp >= xpToNextLevel) {
			data.xp -= xpToNextLevel;
			data.level++;
			if (Leveled != null) {
				Leveled(battleCharacter, data.level);
			}
		}
		if (isMaxLevel) {
			data.xp = 0;
		}
		OnUpdated();
	}

	// The choices for the next reward are drawn once and kept in the data until one is chosen.
	public List<LevelUpReward> GetRewardChoices() {
		if (data.queuedRewards.Count == 0) {
			List<LevelUpReward> pool = levelTable.rewards.FindAll(r => !(r.isUnique && data.rewards.Contains(r.id)));
			while (data.queuedRewards.Count < levelTable.numChoices && pool.Count > 0) {
				LevelUpReward reward = pool.Find(r => r.isForced) ?? pool[UnityEngine.Random.Range(0, pool.Count)];
				pool.Remove(reward);
				data.queuedRewards.Add(reward.id);
			}
		}
		return data.queuedRewards.ConvertAll(levelTable.GetReward);
	}

	public void ChooseReward(LevelUpReward reward) {
		ApplyReward(reward);
		data.queuedRewards.Clear();
		data.lastRewardLevel++;
		OnUpdated();
	}

	public void AddMiscReward(LevelUpReward reward) {
		ApplyReward(reward);
		OnUpdated();
	}

	// Ability upgrades are kept in data.rewards, where BattleCharacter reads them.
	private void ApplyReward(LevelUpReward reward) {
		data.rewards.Add(reward.id);
		switch (reward.type) {
			case LevelUpRewardType.Stat:
			case LevelUpRewardType.StatBonus:
				AddToBaseStat(battleCharacter.stats, reward.statType, reward.statValueInt);
				break;
			case LevelUpRewardType.Ability:
				if (!battleCharacter.abilities.Contains(reward.ability)) {
					battleCharacter.abilities.Add(reward.ability);
				}
				break;
			case LevelUpRewardType.Item:
				PlayerGameState.instance.activeInventory.AddItem(reward.item, reward.itemCount);
				break;
			case LevelUpRewardType.LightBits:
				PlayerGameState.instance.activeInventory.AddCurrency(reward.lightBits, true);
				break;
			case LevelUpRewardType.BadgeSlot:
				battleCharacter.badges.AddBadgeSlot();
				break;
			case LevelUpRewardType.WalletUpgrade:
				PlayerGameState.instance.activeInventory.SetMaxCurrency(GameSettings.instance.walletSizes[reward.walletUpgradeLevel], true);
				break;
		}
	}

	// More harmony comes with as much healing; either way the stats report the change.
	private static void AddToBaseStat(CharacterStats stats, CharacterStatsType type, int value) {
		int healing = 0;
		switch (type) {
			case CharacterStatsType.HitPoints:
				stats.baseHitPoints += value;
				healing = value;
				break;
			case CharacterStatsType.Attack:
				stats.baseAttack += value;
				break;
			case CharacterStatsType.Defense:
				stats.baseDefense += value;
				break;
			default:
				stats.baseLuck += value;
				break;
		}
		stats.hitPoints += healing;
	}

	private void OnUpdated() {
		if (Updated != null) {
			Updated();
		}
	}
}
