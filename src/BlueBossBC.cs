/*
 * Battle character for a boss with two mouth states. SetState swaps the idle, hurt, hit and death
 * clip names, refreshes the idle animation and shifts the defense modifier by defenseBonus. Reset
 * empties the fish list and forces the closed state.
 */
using UnityEngine;
using System.Collections.Generic;
using Holoville.HOTween;
using Glow;

public enum BlueBossState { MouthClosed, MouthOpen }

public class BlueBossBC : BattleCharacter
{
	public List<Transform> fishPositions;

	private BlueBossState _state;
	public float defenseBonus = 1.0f;
	private List<BlueBossProjectile> _fishList = new List<BlueBossProjectile>();

	public void SetState(BlueBossState newState, bool force = false)
	{
		// _state starts as MouthClosed, the enum's first value, so an unforced request for the
		// current state changes nothing; force re-applies it.
		if(!force && _state == newState)
			return;
		
		_state = newState;

		switch(_state)
		{
		case BlueBossState.MouthClosed:
			animations.idleBattle = "idle_battle";
			animations.idleHurt = "idle_hurt";
			animations.hit = "hit";
			animations.death = "death";
			UpdateIdleState();

			// Closing adds defenseBonus and opening subtracts it, so one close followed by one
			// open leaves the modifier where it began.
			stats.defenseModifier += defenseBonus;

			break;
		case BlueBossState.MouthOpen:
			animations.idleBattle = "idle_battle_mouthOpen";
			animations.idleHurt = "idle_hurt_mouthOpen";
			animations.hit = "hit_mouthOpen";
			animations.death = "death_mouthOpen";
			UpdateIdleState();

			stats.defenseModifier -= defenseBonus;

			break;
		}
	}

	public void AddFish(BlueBossProjectile fish)
	{
		_fishList.Add(fish);
	}

	public override void Reset ()
	{
		base.Reset();

		_fishList.Clear();
		SetState(BlueBossState.MouthClosed, true);
	}

	public List<BlueBossProjectile> fishList
	{
		get
		{
			return _fishList;
		}
	}

	public BlueBossState state
	{
		get
		{
			return _state;
		}
	}
}
