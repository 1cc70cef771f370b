using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Holoville.HOTween;

//*****************************************************************
// Class BlueBossOpenMouth:
// attack for Blue Boss to open its mouth
//*****************************************************************
public class BlueBossOpenMouth : ActionEffect
{
	public AudioClip openSound;														// play sound when opening its mouth
	public float openSoundDelay;													// how long to wait before playing the sound

	private BlueBossBC blueBossBC;													// blue boss instance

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

		// The mouth-open state is set before the animation, so state reads during the clip already
		// see an open mouth.
		blueBossBC.SetState(BlueBossState.MouthOpen);
		_caster.animator.Play("mouthOpen");

		GFAudioManager.instance.PlayClip(openSound, 1f, false, openSoundDelay);

		AEAnimationTk2d anim = _caster.animator.currentAnim;
		while (anim.isPlaying)
		{
			yield return null;
		}
	}
}
