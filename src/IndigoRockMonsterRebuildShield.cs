/*
 * Rebuilds the caster's shield. It starts the base Play without waiting for it, triggers the
 * ShieldedBC rebuild sequence and its sound, and finishes when that sequence does. Init's cast
 * expects the caster to be a ShieldedBC.
 */
using System.Collections;
using UnityEngine;

public class IndigoRockMonsterRebuildShield : ActionEffect
{
	public AudioClip rebuildSound;

	private ShieldedBC shieldedBC;

	public IndigoRockMonsterRebuildShield()
		: base()
	{
	}

	public override void Init(BattleCharacter caster, System.Collections.Generic.List<BattleCharacter> targets, BattleController battleController, IAction action)
	{
		base.Init(caster, targets, battleController, action);
		shieldedBC = _caster as ShieldedBC;
	}

	public override IEnumerator Play()
	{
		StartCoroutine(base.Play());
		shieldedBC.PlayShieldRebuild();
		GFAudioManager.instance.PlayClip(rebuildSound, 1f, false, 0f, 128, GFAudioManager.SFX_GROUP);
		yield return StartCoroutine(shieldedBC.WaitForCurrentSequence());
	}
}
