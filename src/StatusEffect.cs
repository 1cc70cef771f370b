using UnityEngine;
using System;

public enum StatusEffectType { Buff, Debuff }

/// <summary>
/// An effect held by a BattleCharacter for a number of rounds (-1: until the battle ends). The
/// character creates it from its type (BattleCharacter.AddStatusEffect), calls Apply when it is
/// added and Remove when it ends, and counts it down at each round end.
/// </summary>
public class StatusEffect {
	public event Action<StatusEffect> IconUpdated;
	public event Action<int> RoundsUpdated;

	protected BattleCharacter _character;
	protected int _rounds;
	private int _roundDamage;
	private string _iconSpriteName;

	public void Init(BattleCharacter character, int rounds, string iconSprite) {
		_character = character;
		_rounds = rounds;
		iconSpriteName = string.IsNullOrEmpty(iconSprite) ? defaultIconSpriteName : iconSprite;
	}

	public virtual void Apply() {}

	public virtual void Remove() {}

	/// <summary>
	/// Deals the round's damage, if any, and counts one round down; true once no rounds are left.
	/// </summary>
	public bool Tick() {
		if(_roundDamage > 0 && !_character.stats.isDead) {
			_character.DoDamage(new DamageResult(_roundDamage, false), false);
			if(_character.stats.isDead) {
				_character.MarkAsDead();
			}
		}
		if(_rounds > 0) {
			_rounds--;
			if(RoundsUpdated != null) {
				RoundsUpdated(_rounds);
			}
		}
		return _rounds == 0;
	}

	/// <summary>
	/// Damage at each round end while the effect lasts: amount hit points, or amount percent of the
	/// holder's full hit points (as GameSettings gives them for poison and burn).
	/// </summary>
	protected void DamageEachRound(int amount, bool isPercent) {
		_roundDamage = isPercent ? Mathf.CeilToInt(_character.stats.calculatedHitPoints * amount * 0.01f) : amount;
	}

	public virtual StatusEffectType type { get { return StatusEffectType.Debuff; } }

	/// <summary>
	/// False for effects that only start something else when added.
	/// </summary>
	public virtual bool lasting { get { return true; } }

	/// <summary>
	/// The holder skips its turns while a held effect says so.
	/// </summary>
	public virtual bool paralyzes { get { return false; } }
	public virtual bool knocksOut { get { return false; } }

	protected virtual string defaultIconSpriteName { get { return string.Empty; } }

	public int rounds { get { return _rounds; } }

	public string iconSpriteName {
		get { return _iconSpriteName; }
		set {
			_iconSpriteName = value;
			if(IconUpdated != null) {
				IconUpdated(this);
			}
		}
	}
}
