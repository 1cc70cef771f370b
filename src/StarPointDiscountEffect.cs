/*
 * In battle, sets a discount for the next action; out of battle it only plays the base animation
 * and closes the backpack.
 */
using UnityEngine;
using System.Collections;
using Holoville.HOTween;

public class StarPointDiscountEffect :ItemActionEffect
{
	public int discountAmount = 0;
	
	public override IEnumerator Play()
	{
		yield return StartCoroutine(base.Play());
		
		if(_battleController == null)
		{
			yield return StartCoroutine(PlayOutOfBattle());
		}
		else
		{
			yield return StartCoroutine(PlayInBattle());
		}

		yield return StartCoroutine(CloseBackpack());
	}
	
	private IEnumerator PlayInBattle()
	{
		itemSprite.gameObject.SetActive(false);

		// A discountAmount of 0 sets the negated maximum star count instead.
		_battleController.nextActionDiscount = discountAmount == 0 ? (-(_battleController.maxStarCount)) : discountAmount;

		yield break;
	}
	
	private IEnumerator PlayOutOfBattle()
	{
		yield break;
	}	
}
