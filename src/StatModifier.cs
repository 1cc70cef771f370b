/*
 * Timed attack and defense modifiers on the BattleCharacter sharing this object. AddModifier
 * applies a value to the stats at once, records the change actually made, and shows one up or down
 * icon per stat type. After Init subscribes to the controller's RoundEnded, each round counts
 * every modifier down and reverses any that expire. When a type has no modifiers left its icon is
 * pooled, and once none remain the component destroys itself, with OnDestroy unsubscribing.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One applied change; after UpdateModifier, value holds the amount actually added to the stat.
/// </summary>
public class StatModifierInfo
{
	public CharacterStatsType type;
	public float value;
	public int rounds;
	public tk2dSprite sprite;
}

public class StatModifier : MonoBehaviour {
	BattleCharacter _target;
	/// <summary>
	/// Several modifiers of the same type can stack in each list.
	/// </summary>
	Dictionary<CharacterStatsType, List<StatModifierInfo>> modifiers;
	Dictionary<CharacterStatsType, tk2dSprite> sprites;
	BattleController _battleController;
	
	// =========================================================================================================================================
	// Event handlers
	// =========================================================================================================================================
	void Awake()
	{
		_target = GetComponent<BattleCharacter>();
		modifiers = new Dictionary<CharacterStatsType, List<StatModifierInfo>>();
		sprites = new Dictionary<CharacterStatsType, tk2dSprite>();
	}
	
	void OnDestroy()
	{
		foreach(tk2dSprite sprite in sprites.Values)
		{
			sprite.SortingOrder = 0;
			ObjectPool.PoolObject2(sprite.gameObject, false);
		}
		modifiers.Clear();
		sprites.Clear();;
		if(_battleController != null)
		{
			_battleController.RoundEnded -= HandleRoundEnded;
			_battleController = null;
		}
	}
	
	// =========================================================================================================================================
	// Public functions
	// =========================================================================================================================================
	public void Init(BattleController battleController)
	{
		_battleController = battleController;
		_battleController.RoundEnded += HandleRoundEnded;
	}
	
	public void AddModifier(CharacterStatsType type, float value, int rounds)
	{
		StatModifierInfo info = new StatModifierInfo();
		info.type = type;
		info.value = value;
		info.rounds = rounds;
		if(modifiers.ContainsKey(type))
		{
			modifiers[type].Add(info);
		}
		else
		{
			modifiers[type] = new List<StatModifierInfo>{info};
		}
		// Applied before RefreshGUI because the icon choice reads the resulting stat modifier.
		UpdateModifier(info);
		RefreshGUI();
	}
	
	// =========================================================================================================================================
	// Event handlers
	// =========================================================================================================================================
	void HandleRoundEnded()
	{
		// Keys are copied because entries are removed from the dictionary inside the loop.
		List<CharacterStatsType> types = new List<CharacterStatsType>(modifiers.Keys);
		int typeCount;
		int modifierCount;
		StatModifierInfo info;
		// Iterating backwards keeps RemoveAt from shifting entries not yet visited.
		for(int i = typeCount = types.Count - 1; i >= 0; i--)
		{
			for(int j = modifierCount = modifiers[types[i]].Count - 1; j >= 0; j--)
			{
				info = modifiers[types[i]][j];
				info.rounds--;
				// A modifier added with rounds 2 expires at the second round end and is then
				// reversed and removed.
				if(info.rounds == 0)
				{
					UpdateModifier(info, true);
					modifiers[types[i]].RemoveAt(j);
					if(modifiers[types[i]].Count == 0)
					{
						sprites[types[i]].SortingOrder = 0;
						ObjectPool.PoolObject2(sprites[types[i]].gameObject, false);
						modifiers.Remove (types[i]);
						sprites.Remove(types[i]);
					}
				}
			}
		}
		
		if(modifiers.Count == 0)
		{
			// Destroying only this component triggers OnDestroy, which unhooks RoundEnded.
			Destroy(this);
			return;
		}
	}
	
	// =========================================================================================================================================
	// Private functions
	// =========================================================================================================================================
	void UpdateModifier(StatModifierInfo info, bool reverse = false)
	{
		float previous = 0;
		float newValue = 0;
		// Types other than Attack and Defense leave both values 0, so nothing is changed or later
		// reversed.
		switch(info.type)
		{
			case CharacterStatsType.Attack:
				previous = _target.stats.attackModifier;
				_target.stats.attackModifier += reverse ? -info.value : info.value;
				newValue = _target.stats.attackModifier;
				break;
			case CharacterStatsType.Defense:
				previous = _target.stats.defenseModifier;
				_target.stats.defenseModifier += reverse ? -info.value : info.value;
				newValue = _target.stats.defenseModifier;
				break;
		}
		if(!reverse)
		{
			// Records the real change, e.g. attackModifier going from 1.0 to 1.25 stores 0.25,
			// which is what reversal subtracts.
			info.value = newValue - previous;
		}
	}
	
	void RefreshGUI()
	{
		tk2dSprite sprite;
		foreach(CharacterStatsType type in modifiers.Keys)
		{
			if(!sprites.ContainsKey(type))
			{
				sprite = ObjectPool.instance.GetObjectForType("GUISprite", false).GetComponent<tk2dSprite>();
				// The icon sits 6 units above the top of the character's bounds and is parented to
				// it so it follows.
				sprite.transform.position = _target.center + new Vector3(0, _target.bounds.size.y * 0.5f + 6, 0);
				sprite.transform.parent = _target.transform;
				sprite.SortingOrder = -1;
				sprite.gameObject.SetActive(true);
				sprites.Add(type, sprite);
			}
			SetSprite(type);
		}
	}
	
	void SetSprite(CharacterStatsType type)
	{
		switch(type)
		{
		case CharacterStatsType.Attack:
			// The icon compares the total modifier with 1: 0.8 shows the down icon, and 1.0 or
			// more shows the up icon.
			sprites[type].SetSprite(_target.stats.attackModifier < 1 ? "gui_attackdown_icon" : "gui_attackup_icon");
			break;
		case CharacterStatsType.Defense:
			sprites[type].SetSprite(_target.stats.defenseModifier < 1 ? "gui_defensedown_icon" : "gui_defenseup_icon");
			break;
		}
	}
}
