/*
 * Plays a boss tail's charge. The base Play coroutine runs alongside without being awaited, the
 * charge sound and animation start together, and the effect ends when the tail's current animation
 * sequence finishes. The caster must be an IndigoBossTailGem.
 */
using System.Collections;
using Holoville.HOTween;
using UnityEngine;

public class IndigoBossCharge : ActionEffect
{
	public AudioClip chargeSound;
	private IndigoBossTailGem _tail;

	public override void Init(BattleCharacter caster, System.Collections.Generic.List<BattleCharacter> targets, BattleController battleController, IAction action)
	{
		base.Init(caster, targets, battleController, action);
		
		_tail = _caster as IndigoBossTailGem;
	}
	
	public override IEnumerator Play()
	{
		StartCoroutine(base.Play());
		
		GFAudioManager.instance.PlayClip(chargeSound, 1f, false, 0f, 128, GFAudioManager.SFX_GROUP);
		
		_tail.PlayCharge();
		
		yield return StartCoroutine(_tail.WaitForCurrentSequence());
	}
}
