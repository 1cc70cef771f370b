using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Holoville.HOTween;

//*****************************************************************
// Class BlueBossSuckUp:
// attack for Blue Boss to suck up its fish
//*****************************************************************
public class BlueBossSuckUp : ActionEffect
{
	public AudioClip suckSound;													// play sound when sucking up its fish
	public float suckSoundDelay;												// how long to wait before playing the sound

	private BlueBossBC blueBossBC;												// blue boss instance

	//=================================================================
	// Function Init(BattleCharacter caster, List<BattleCharacter> targets, BattleController battleController, Action action):
	// initialize the effect
	//=================================================================
	public override void Init(BattleCharacter caster, List<BattleCharacter> targets, BattleController battleController, IAction action)
	{
		base.Init(caster, targets, battleController, action);
		blueBossBC = _caster as BlueBossBC;
	}

	//=================================================================
	// Function Play():
	// play the effect
	//=================================================================
	public override IEnumerator Play()
	{
		StartCoroutine(base.Play());

		// returnToDefault is off so the boss holds the suck-up pose until the mouth-close
		// animation restarts it.
		_caster.animator.returnToDefault = false;
		_caster.animator.Play("suckUp");

		GFAudioManager.instance.PlayClip(suckSound, 1f, false, suckSoundDelay);

		int len = blueBossBC.fishList.Count;
		// len is read once. Fish are not removed until the caster's animation finishes, so the
		// list is stable during this loop.
		for (int a = 0; a < len; a++)
		{
			blueBossBC.fishList[a].animator.Play("suckUp", true);
			ObjectPool.instance.GetObjectForType("BlueBoss_FishSuckup_ParticleSystem", false, blueBossBC.fishList[a].transform.position, true);
		}

		AEAnimationTk2d anim = _caster.animator.currentAnim;
		while (anim.isPlaying)
		{
			yield return null;
		}

		// start remove all fish
		while (blueBossBC.fishList.Count > 0)
		{
			// Removal works from the end of the list, so each RemoveAt is cheap and indices stay
			// valid. Each fish's sortable is also taken out of the sort list.
			_battleController.sortManager.sortList.Remove(blueBossBC.fishList[blueBossBC.fishList.Count - 1].sortable);
			ObjectPool.PoolObject2(blueBossBC.fishList[blueBossBC.fishList.Count - 1].gameObject, false);
			blueBossBC.fishList.RemoveAt(blueBossBC.fishList.Count - 1);
		}

		// close mouth
		blueBossBC.SetState(BlueBossState.MouthClosed);
		_caster.animator.returnToDefault = true;
		_caster.animator.Play("mouthClose");

		anim = _caster.animator.currentAnim;
		while (anim.isPlaying)
		{
			yield return null;
		}
	}
}
