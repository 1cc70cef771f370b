/*
 * Serializable record of a character's level progress: level, experience, a bonus tier per stat,
 * and int lists of queued and received rewards.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class CharacterLevelData
{
	public int level = 1;
	public int xp;
	public int lastRewardLevel = 1;

	public int harmonyBonusTier;
    public int attackBonusTier;
    public int defenseBonusTier;
    public int luckBonusTier;

	public List<int> queuedRewards = new List<int>();
	public List<int> rewards = new List<int>();
}
