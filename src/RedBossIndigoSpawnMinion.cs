/*
 * Summons a red scorpion minion. The boss plays its summon clip, and at frame 46 a pooled scorpion
 * is given the boss's parent and facing, placed at the first minion slot, and added to depth
 * sorting. It then fades in from transparent. Only after the one-second fade does it join the
 * boss's minions and the battle's enemies. Play then waits for the boss clip to finish.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;

public class RedBossIndigoSpawnMinion : ActionEffect
{
	public AudioClip attackSound;
	public float attackSoundDelay;
	
	private RedBossBC redBoss;

	public override void Init(BattleCharacter caster, List<BattleCharacter> targets, BattleController battleController, IAction action)
	{
		base.Init(caster, targets, battleController, action);
		redBoss = _caster as RedBossBC;
	}
	
	public override IEnumerator Play()
	{
		StartCoroutine(base.Play());
		
		redBoss.animator.Play("attack_indigo_enemy", false, true, false);
		
		GFAudioManager.instance.PlayClip(this.attackSound, 1, false, this.attackSoundDelay, 0x80, GFAudioManager.SFX_GROUP);
		
		AEAnimationTk2d anim = redBoss.animator.currentAnim;
		while (anim.currentFrame < 46)
		{
			yield return null;
		}
		
		// Spawn new scorpion bitflow
		BattleCharacter newScorpion = ObjectPool.instance.GetObjectByComponent<BattleCharacter>("RedScorpion", false);
		newScorpion.transform.parent = redBoss.transform.parent;
		
		// Set directions
		newScorpion.direction.direction = redBoss.direction.direction;
		
		// Set position
		newScorpion.transform.position = redBoss.minionPositions[0].position;
		
		// Set Depth
		_battleController.sortManager.sortList.Add(newScorpion.animator.GetComponent<Sortable>());
		
		// The current color with alpha 0 is the start value, because HOTween.From tweens from it
		// back to the color the scorpion already has.
		Color newColor = (newScorpion.animator as AEAnimationControllerTk2dNew).color;
		newColor.a = 0f;
		
		// Play spawn in
		newScorpion.gameObject.SetActive(true);
		Tweener tween = HOTween.From(newScorpion.animator, 1f, new TweenParms().Prop("color", newColor).Ease(EaseType.EaseInOutSine));
		yield return StartCoroutine(tween.WaitForCompletion());
		
		// Link ids and Add newScorpion to RedBoss's minions
		redBoss.AddMinion(newScorpion);
		
		// This runs after the fade, so the scorpion is not an enemy while it fades in.
		_battleController.AddEnemy(newScorpion);
		
		// Wait till animation is done completely
		
		while (anim.isPlaying)
		{
			yield return null;
		}
		
		// Done
	}

	
	protected override void Reset ()
	{
		base.Reset ();
		
	}
	
}
