/*
 * Drops one meteor per target, in turn. For each target the attackMeteor clip restarts, and at
 * frame 16 the camera shakes and a pooled OrangeBossMeteor aimed at that target is activated. Each
 * meteor reports back through two handlers: HandleBonusCheck opens the tap window, and
 * HandleMeteorHit deals damage and lowers defense on unblocked hits. Play ends when the last
 * meteor deactivates.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class OrangeBossMeteorAttack : ActionEffect
{
	public AudioClip attackSound;

	public float attackSoundDelay;

	public float damageModifier = 1f;

	public int numTurns = 3;

	private TapStar tapStar;

	public OrangeBossMeteorAttack()
		: base()
	{
	}

	public override void Init(BattleCharacter caster, List<BattleCharacter> targets, BattleController battleController, IAction action)
	{
		base.Init(caster, targets, battleController, action);
		tapStar = ObjectPool.instance.GetObjectByComponent<TapStar>("Gui_Star_Tap");
	}

	public override IEnumerator Play()
	{
		_caster.animator.returnToDefault = false;
		// The key orangeBossStomp lets this sound be faded out by name after the loop.
		GFAudioManager.instance.PlayClip(attackSound, "orangeBossStomp", 1f, false, attackSoundDelay, 128, GFAudioManager.SFX_GROUP);
		int count = _targets.Count;
		OrangeBossMeteor meteor = null;
		for (int i = 0; i < count; i++)
		{
			meteor = ObjectPool.instance.GetObjectByComponent<OrangeBossMeteor>("OrangeBossMeteor", false);
			meteor.character = _targets[i];
			meteor.Hit += HandleMeteorHit;
			meteor.BonusCheck += HandleBonusCheck;
			// Star sound timing is 16 frames until launch plus flight time. At 1/30 s per frame,
			// with a 300-unit start distance at speed 600, that is 0.53 + 0.5 = 1.03 s.
			float timeToHit = 16f * _caster.animator.GetClipByName("attackMeteor").anim.frameDuration;
			timeToHit += meteor.startDistance / meteor.speed;
			GFAudioManager.instance.PlayClip(GameSettings.instance.starAppearSound, 1f, false, timeToHit + GameSettings.instance.starAppearStartOffset, 128, GFAudioManager.SFX_GROUP);
			_caster.animator.PlayFromFrame("attackMeteor", 0, true);
			AEAnimationTk2d anim = _caster.animator.currentAnim;
			while (anim.currentFrame < 16)
			{
				yield return null;
			}
			GameCamera.instance.screenShaker.Shake(0.25f, new Vector3(0f, 3f, 0f), true, 1f);
			meteor.gameObject.SetActive(true);
			while (anim.isPlaying)
			{
				yield return null;
			}
		}
		// With fewer than three targets the stomp sound is faded out early.
		if (count < 3)
		{
			GFAudioManager.instance.FadeOut("orangeBossStomp", 0.3f);
		}
		_caster.animator.returnToDefault = true;
		_caster.animator.PlayDefault(true);
		// Only the last meteor created is awaited.
		while (meteor.gameObject.activeSelf)
		{
			yield return null;
		}
	}

	private void HandleBonusCheck(BattleCharacter character, float overflow)
	{
		StartBonusCheck(ActionEffect.DEFENSE_TIME - overflow, true);
		if (checkForBonusTap)
		{
			tapStar.Show(character, ActionEffect.DEFENSE_TIME - overflow, this, TapStarType.Defensive);
		}
	}

	private void HandleMeteorHit(BattleCharacter character)
	{
		HitTarget(_caster, character, damageModifier);
		if (!lastHitBlocked)
		{
			// DefenseDown is added for numTurns, and only when the hit was not blocked.
			character.AddStatusEffect(typeof(DefenseDown), numTurns, string.Empty);
		}
	}

	protected override void Reset()
	{
		base.Reset();
	}
}
