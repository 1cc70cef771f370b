/*
 * Tracks how much damage each attacker has dealt to one BattleCharacter and ranks attackers by
 * that total. Damage events from the character feed AddThreat, which also subscribes to each new
 * attacker's Death event so that attacker's entry is dropped when it dies. The table is cleared,
 * and those subscriptions removed, when the character dies, the battle ends or the component is
 * disabled.
 */
using UnityEngine;
using System.Collections.Generic;

public class ThreatMeter : MonoBehaviour
{
	public BattleCharacter battleCharacter;
	/// <summary>
	/// Running damage total per attacker; a key exists only while this meter is subscribed to that
	/// attacker's Death event.
	/// </summary>
	private Dictionary<BattleCharacter, int> characterDamage = new Dictionary<BattleCharacter, int>();

	private void Awake()
	{
		if (battleCharacter == null)
			battleCharacter = GetComponent<BattleCharacter>();
	}

	private void OnEnable()
	{
		battleCharacter.DamageDealtFrom += HandleOnDamageDealtFrom;
		battleCharacter.Death += HandleOnDeath;

		if (BattleController.instance != null)
		{
			BattleController.instance.BattleEnded += HandleBattleEnded;
		}
	}

	private void OnDisable()
	{
		battleCharacter.DamageDealtFrom -= HandleOnDamageDealtFrom;
		battleCharacter.Death -= HandleOnDeath;

		if (BattleController.instance != null)
		{
			BattleController.instance.BattleEnded -= HandleBattleEnded;
		}

		Reset();
	}

	/// <summary>
	/// Linear scan that keeps only a strictly larger total, so it returns null when empty or when
	/// no total exceeds zero; with totals 5 and 5 it returns whichever key is enumerated first.
	/// </summary>
	public BattleCharacter GetBiggestThreat()
	{
		BattleCharacter returnCharacter = null;
		int damage = 0;

		foreach (var item in characterDamage.Keys)
		{
			if (characterDamage[item] > damage)
			{
				damage = characterDamage[item];
				returnCharacter = item;
			}
		}

		return returnCharacter;
	}

	public List<BattleCharacter> GetThreatList(bool descending = true)
	{
		var returnList = new List<BattleCharacter>(characterDamage.Keys);
		if (descending)
		{
			returnList.Sort(SortByThreatDescending);
		}
		else
		{
			returnList.Sort(SortByThreatAscending);
		}

		return returnList;
	}

	public void AddThreat(BattleCharacter from, int amount)
	{
		if (from == null)
			return;

		if (characterDamage.ContainsKey(from))
		{
			characterDamage[from] += amount;
		}
		else
		{
			// Subscribing only on first insertion keeps a repeated attacker from being subscribed
			// twice.
			characterDamage.Add(from, amount);
			from.Death += HandleThreatDeath;
		}
	}

	public void Reset()
	{
		if (!Application.isPlaying)
			return;

		foreach (var item in characterDamage.Keys)
		{
			item.Death -= HandleThreatDeath;
		}

		characterDamage.Clear();
	}

	private int SortByThreatAscending(BattleCharacter item1, BattleCharacter item2)
	{
		int compare = characterDamage[item1] - characterDamage[item2];
		if (compare == 0)
		{
			return 0;
		}

		return compare < 0 ? -1 : 1;
	}

	private int SortByThreatDescending(BattleCharacter item1, BattleCharacter item2)
	{
		int compare = characterDamage[item1] - characterDamage[item2];
		if (compare == 0)
		{
			return 0;
		}

		return compare > 0 ? -1 : 1;
	}

	private void HandleOnDamageDealtFrom(int damage, bool blocked, List<BattleCharacter> from, IAction action)
	{
		if (from == null)
			return;

		var count = from.Count;
		// Each attacker in the list is credited with the full damage amount, not a share of it.
		for (int i = 0; i < count; i++)
		{
			AddThreat(from[i], damage);
		}
	}

	private void HandleOnDeath(BattleCharacter obj)
	{
		Reset();
	}

	private void HandleThreatDeath(BattleCharacter character)
	{
		character.Death -= HandleThreatDeath;
		characterDamage.Remove(character);
	}

	private void HandleBattleEnded()
	{
		Reset();
	}
}
