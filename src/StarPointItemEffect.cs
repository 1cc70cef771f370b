/*
 * Builds a UI sprite for the item, flies it to the star icon and adds starPoints; it needs a
 * battle controller.
 */
using UnityEngine;
using System.Collections;
using Holoville.HOTween;

public class StarPointItemEffect :ItemActionEffect
{
	public int starPoints = 1;

	public override IEnumerator Play()
	{
		// Creates its own sprite instead of calling base.Play, and never closes the backpack.
		itemSprite = ObjectPool.instance.GetObjectForType("GameSpriteSprite", false, transform.position, true).GetComponent<tk2dSprite>();
		itemSprite.GetComponent<Renderer>().sortingLayerName = "UI";
		itemSprite.SetSprite(_item.spriteName);
		itemSprite.gameObject.layer = 9;
		
		Tweener tween = HOTween.To(itemSprite.transform, 0.5f,
			new TweenParms()
			.Prop("position", GUICamera.instance.battleGUI.stevenGUI.starSprite.transform.position)
			.Ease(EaseType.EaseInSine) 
		);

		yield return StartCoroutine(tween.WaitForCompletion());

		itemSprite.gameObject.SetActive(false);

		_battleController.AddStars(starPoints);
	}
}
