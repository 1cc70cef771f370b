/*
 * Each calculated stat is a base value times a modifier held in one array indexed by
 * CharacterStatsType. Hit points are stored apart: they are filled on first read and clamped
 * whenever set, and every set raises Updated. A change to any modifier re-sets the hit points
 * through the same setter. Colour bonuses are kept as sums per colour and read back as 1 plus that
 * sum.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// These values index _modifiers, so their order must match that array.
/// </summary>
public enum CharacterStatsType { HitPoints, Attack, Defense, Luck }

/// <summary>
/// A fighter's hit points and stats. Each calculated stat is its base value times its modifier
/// (1 is neutral; modifiers never go below 0); colour bonuses are multipliers of 1 plus what was
/// added for that colour.
/// </summary>
public class CharacterStats : MonoBehaviour {
	public int baseHitPoints = 10;
	public float baseAttack = 1;
	public float baseDefense;
	public float baseLuck;

	public event Action Updated;

	/// <summary>
	/// -1 means not yet set; the first read of hitPoints fills it with calculatedHitPoints.
	/// </summary>
	private int _hitPoints = -1;
	/// <summary>
	/// One modifier per CharacterStatsType, indexed by the enum value cast to int.
	/// </summary>
	private float[] _modifiers = { 1, 1, 1, 1 };
	private Dictionary<CharacterColor, float> _colorAttackBonus = new Dictionary<CharacterColor, float>();
	private Dictionary<CharacterColor, float> _colorDefenseBonus = new Dictionary<CharacterColor, float>();
	private Dictionary<CharacterColor, float> _colorLuckBonus = new Dictionary<CharacterColor, float>();

	/// <summary>
	/// Back to full hit points; modifiers and bonuses are kept.
	/// </summary>
	public void Reset() {
		hitPoints = calculatedHitPoints;
	}

	public float GetBaseValueByType(CharacterStatsType type) {
		switch(type) {
		case CharacterStatsType.HitPoints: return baseHitPoints;
		case CharacterStatsType.Attack: return baseAttack;
		case CharacterStatsType.Defense: return baseDefense;
		default: return baseLuck;
		}
	}

	public void AddToStatModifier(CharacterStatsType type, float value) {
		// Example: modifier 1 plus -1.5 gives Max(0, -0.5), so it becomes 0.
		_modifiers[(int)type] = Mathf.Max(0, _modifiers[(int)type] + value);
		// A lower hit point maximum also lowers the current hit points.
		hitPoints = hitPoints;
	}

	public float GetColorAttackBonus(CharacterColor color) { return GetBonus(_colorAttackBonus, color); }
	public float GetColorDefenseBonus(CharacterColor color) { return GetBonus(_colorDefenseBonus, color); }
	public float GetColorLuckBonus(CharacterColor color) { return GetBonus(_colorLuckBonus, color); }
	public void AddToColorAttackBonus(CharacterColor color, float value) { AddBonus(_colorAttackBonus, color, value); }
	public void AddToColorDefenseBonus(CharacterColor color, float value) { AddBonus(_colorDefenseBonus, color, value); }
	public void AddToColorLuckBonus(CharacterColor color, float value) { AddBonus(_colorLuckBonus, color, value); }

	private float GetBonus(Dictionary<CharacterColor, float> bonuses, CharacterColor color) {
		float bonus;
		bonuses.TryGetValue(color, out bonus);
		// A colour with nothing added reads 0 here, so its multiplier is a neutral 1.
		return 1 + bonus;
	}

	private void AddBonus(Dictionary<CharacterColor, float> bonuses, CharacterColor color, float value) {
		float bonus;
		bonuses.TryGetValue(color, out bonus);
		// Adds to the colour's sum: adding 0.2 twice to red makes GetColorAttackBonus(Red) return
		// 1.4.
		bonuses[color] = bonus + value;
	}

	/// <summary>
	/// Clamped to 0..calculatedHitPoints; starts full.
	/// </summary>
	public int hitPoints {
		get {
			if(_hitPoints < 0) {
				_hitPoints = calculatedHitPoints;
			}
			return _hitPoints;
		}
		set {
			// Also caps values above the maximum, so a modifier change re-clamps the hit points
			// through this setter.
			_hitPoints = Mathf.Clamp(value, 0, calculatedHitPoints);
			if(Updated != null) {
				Updated();
			}
		}
	}

	/// <summary>
	/// Rounded to the nearest integer: base 10 with modifier 0.84 gives 8.4, so 8.
	/// </summary>
	public int calculatedHitPoints { get { return Mathf.RoundToInt(baseHitPoints * _modifiers[(int)CharacterStatsType.HitPoints]); } }
	public float calculatedAttack { get { return baseAttack * attackModifier; } }
	public float calculatedDefense { get { return baseDefense * defenseModifier; } }
	/// <summary>
	/// The luck modifier has no property of its own; it changes only through AddToStatModifier.
	/// </summary>
	public float calculatedLuck { get { return baseLuck * _modifiers[(int)CharacterStatsType.Luck]; } }
	/// <summary>
	/// A maximum of 0 (for example, a hit point modifier of 0) returns 0 instead of dividing by
	/// zero.
	/// </summary>
	public float hitPointsPercent { get { return calculatedHitPoints > 0 ? (float)hitPoints / calculatedHitPoints : 0; } }
	public bool isDead { get { return hitPoints <= 0; } }

	public float attackModifier {
		get { return _modifiers[(int)CharacterStatsType.Attack]; }
		// Turns the wanted value into a difference: from 1, setting 1.5 adds 0.5. Negative results
		// become 0.
		set { AddToStatModifier(CharacterStatsType.Attack, value - attackModifier); }
	}

	public float defenseModifier {
		get { return _modifiers[(int)CharacterStatsType.Defense]; }
		set { AddToStatModifier(CharacterStatsType.Defense, value - defenseModifier); }
	}
}
