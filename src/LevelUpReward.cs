/*
 * A serializable record for one level-up reward: a type with flags, an id set by the constructor,
 * and value slots for a stat, ability, ability upgrade, item, light bits or wallet level.
 * itemCount defaults to 1.
 */
using System;
using UnityEngine;

[System.Serializable]
public class LevelUpReward
{
    public LevelUpReward (int id) {
        this.id = id;
    }

    public LevelUpRewardType type;

    public bool isForced;

    public bool isUnique;

    public bool isPermanent;

    public int id;

    public CharacterStatsType statType;

    public int statValueInt;

    public Ability ability;

    public AbilityUpgrade abilityUpgrade;

    public int abilityUpgradeLevel;

    public Item item;

    public int lightBits;

    public int walletUpgradeLevel;

    public int itemCount = 1;
}
