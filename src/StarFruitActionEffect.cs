/*
 * Flies the fruit sprite onto the star icon, adds numStars to the battle, pauses one second, then
 * closes the backpack.
 */
using System.Collections;
using UnityEngine;
using Holoville.HOTween;

public class StarFruitActionEffect : ItemActionEffect
{
	public int numStars = 2;

	public override IEnumerator Play()
	{
		yield return StartCoroutine(base.Play());
		
		var starSprite = GUICamera.instance.battleGUI.stevenGUI.starSprite;
		
		// One above the star icon so the fruit draws over it while flying.
		itemSprite.SortingOrder = starSprite.SortingOrder + 1;

		Tweener tween = HOTween.To(itemSprite.transform, 0.25f, 
			new TweenParms()
			.Prop("position", starSprite.transform.position)
			.Ease(EaseType.EaseInCirc) 
		);
		while(!tween.isComplete)
		{
			yield return null;
		}

		itemSprite.gameObject.SetActive(false);

		_battleController.AddStars(numStars);

		yield return new WaitForSeconds(1.0f);

		yield return StartCoroutine(CloseBackpack());
	}
}
