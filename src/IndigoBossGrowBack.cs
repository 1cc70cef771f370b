/*
 * Decides whether the boss body regrows a fallen tail, and plays it. Each dead tail advances its
 * fall counter. Regrowth happens when all three tails are dead or when any dead tail's counter has
 * reached zero. At most one tail, the dead one with the lowest counter, regrows per play; every
 * other tail, living or dead, plays a hold animation.
 */
using System.Collections;
using Holoville.HOTween;
using UnityEngine;
using System.Collections.Generic;

public class IndigoBossGrowBack : ActionEffect
{
	public AudioClip growSound;
	private IndigoBossBody _body;
	private List<IndigoBossTailGem> _tails;

	public override void Init(BattleCharacter caster, System.Collections.Generic.List<BattleCharacter> targets, BattleController battleController, IAction action)
	{
		base.Init(caster, targets, battleController, action);
		
		_body = _caster as IndigoBossBody;
		
		_tails = new List<IndigoBossTailGem>();
		_tails.Add(_body.tail1);
		_tails.Add(_body.tail2);
		_tails.Add(_body.tail3);
	}
	
	public override IEnumerator Play()
	{
		StartCoroutine(base.Play());

		List<IndigoBossTailGem> tailsReady = new List<IndigoBossTailGem>();
		
		IndigoBossTailGem nextTail = null;
		int numTailsFallen = 0;
		int len = _tails.Count;
		for (int a = 0; a < len; a++)
		{
			if (_tails[a].stats.isDead)
			{
				numTailsFallen++;
				
				_tails[a].UpdateFalls();
				
				if (_tails[a].fallCounter == 0)
				{
					tailsReady.Add(_tails[a]);
				}
				
				// Strict less-than keeps the first tail in list order on ties. For example, with
				// all three dead and counters 3, 2, 2, the second tail is picked and regrows,
				// because all have fallen even though its counter is not zero.
				if (nextTail == null)
				{
					nextTail = _tails[a];
				}
				else if (_tails[a].fallCounter < nextTail.fallCounter)
				{
					nextTail = _tails[a];
				}
			}
		}

		if (numTailsFallen == len || tailsReady.Count > 0)
		{
			GFAudioManager.instance.PlayClip(growSound, 1f, false, 0f, 128, GFAudioManager.SFX_GROUP);
			
			_body.animator.Play("growBack");
			
			for (int a = 0; a < len; a++)
			{
				if (_tails[a] == nextTail)
				{
					GrowBackTail(nextTail);
				}
				else
				{
					_tails[a].PlayGrowBackHold();
				}
			}

			AEAnimationTk2d anim = _body.animator.currentAnim;
			while (anim.isPlaying) yield return null;
			
			// When nothing regrows, the coroutine ends at once without this wait.
			yield return new WaitForSeconds(0.5f);
		}
	}
	
	private void GrowBackTail(IndigoBossTailGem tail)
	{
		tail.Reset();
		tail.PlayGrowBack();
		_battleController.AddEnemy(tail);
	}
}
