/*
 * Battle character that can puff up. PuffedUp swaps clip names to the puff set, uses the puffed
 * hurt sound and attaches a ReflectDamage component. Default restores the plain clips and hurt
 * sound and destroys that component.
 */
using UnityEngine;
using Holoville.HOTween;

public enum BluePufferFishState { Default, PuffedUp }

public class BluePufferFishBC : BattleCharacter 
{
	public AudioClip hurtSound;
	public AudioClip hurtPuffedSound;
	private ReflectDamage reflectDamage;
	private BluePufferFishState _state;

	public void SetState(BluePufferFishState newState)
	{
		// _state starts as Default, so an early SetState(Default) returns here without touching
		// clips, sounds or components.
		if(newState == _state)
			return;

		_state = newState;

		switch(_state)
		{
		case BluePufferFishState.PuffedUp:
			
			animations.idleBattle = "idle_battle_puff";
			animations.idleBattleParalyzed = "idle_battle_puff";
			animations.idleHurt = "idle_hurt_puff";
			animations.hit = "hit_puff";
			animations.hitParalyzed = "hit_puff";
			animations.death 	= "death_puff";
			
			UpdateIdleState();

			// The hurt sound list is replaced only when a clip is assigned; otherwise the previous
			// sounds stay in place.
			if(hurtPuffedSound != null)
			{
				sounds.hurtSounds.Clear();
				sounds.hurtSounds.Add(hurtPuffedSound);
			}

			reflectDamage = gameObject.AddComponent<ReflectDamage>();

			break;
		default:

			animations.idleBattle = "idle_battle";
			animations.idleBattleParalyzed = "idle_battle";
			animations.idleHurt = "idle_hurt";
			animations.hit = "hit";
			animations.hitParalyzed = "hit";
			animations.death = "death";
			UpdateIdleState();

			if(hurtSound != null)
			{
				sounds.hurtSounds.Clear();
				sounds.hurtSounds.Add(hurtSound);
			}

			if (reflectDamage != null)
			{
				Destroy (reflectDamage);
			}

			break;
		}
	}

	public BluePufferFishState state
	{
		get
		{
			return _state;
		}
	}
}
