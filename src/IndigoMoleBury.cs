/*
 * Buries the caster. The base Play coroutine runs alongside without being awaited, the bury sound
 * is scheduled after burySoundDelay seconds, and the effect ends when the caster's bury sequence
 * finishes. Init must run first so the caster is held as BuriedBC.
 */
using System.Collections;
using Holoville.HOTween;
using UnityEngine;

public class IndigoMoleBury : ActionEffect
{
	public AudioClip burySound;
	public float burySoundDelay;
	private BuriedBC _buriedBC;
	
	public override void Init(BattleCharacter caster, System.Collections.Generic.List<BattleCharacter> targets, BattleController battleController, IAction action)
	{
		base.Init(caster, targets, battleController, action);
		
		_buriedBC = _caster as BuriedBC;
	}
	
	public override IEnumerator Play()
	{
		StartCoroutine(base.Play());
		
		GFAudioManager.instance.PlayClip(burySound, 1f, false, burySoundDelay, 128, GFAudioManager.SFX_GROUP);
		
		_buriedBC.PlayBury();
		yield return StartCoroutine(_buriedBC.WaitForCurrentSequence());
	}
}
