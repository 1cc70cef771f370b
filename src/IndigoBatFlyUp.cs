/*
 * Plays a flying caster's take-off. The base Play coroutine is started alongside without being
 * awaited, the fly-up animation and sound start together, and the effect ends when the caster's
 * current animation sequence finishes. Init must run first so the caster is held as FlyingBC.
 */
using System.Collections;
using Holoville.HOTween;
using UnityEngine;

public class IndigoBatFlyUp : ActionEffect
{
	public AudioClip flyUpSound;
	private FlyingBC flyingBC;
	
	public override void Init(BattleCharacter caster, System.Collections.Generic.List<BattleCharacter> targets, BattleController battleController, IAction action)
	{
		base.Init(caster, targets, battleController, action);
		
		flyingBC = _caster as FlyingBC;
	}
	
	public override IEnumerator Play()
	{
		StartCoroutine(base.Play());
		flyingBC.PlayFlyUp();
		GFAudioManager.instance.PlayClip(flyUpSound, 1f, false, 0f, 128, GFAudioManager.SFX_GROUP);
		yield return StartCoroutine(flyingBC.WaitForCurrentSequence());
	}
}
