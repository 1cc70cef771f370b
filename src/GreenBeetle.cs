/*
 * Battle character with an idle and a charging state; SetState swaps clip names to the charge set
 * or back and refreshes the idle animation.
 */
using UnityEngine;
using Holoville.HOTween;

public enum GreenBeetleState { Idle, Charging }

public class GreenBeetle : BattleCharacter
{
	private GreenBeetleState _state;

	public void SetState(GreenBeetleState newState)
	{
		if(newState == _state)
			return;

		_state = newState;
		
		switch(_state)
		{
		case GreenBeetleState.Charging:
			animations.idleBattle 			= "charge_loop";
			animations.idleBattleParalyzed 	= "charge_loop";
			animations.idleHurt 			= "charge_loop";
			animations.hit 					= "hit_charge";
			animations.hitParalyzed 		= "idle_charge";
			
			UpdateIdleState();
			
			break;
		default:
			animations.idleBattle 			= "idle_battle";
			animations.idleBattleParalyzed 	= "idle_battle";
			animations.idleHurt 			= "idle_battle";
			animations.hit 					= "hit";
			animations.hitParalyzed			= "hit";
			
			UpdateIdleState();
			
			break;
		}
	}

	public override void Reset ()
	{
		base.Reset();

		// Idle is the enum default and SetState skips unchanged states, so this only acts when the
		// beetle was left charging.
		SetState(GreenBeetleState.Idle);
	}

	public GreenBeetleState state
	{
		get
		{
			return _state;
		}
	}
}
