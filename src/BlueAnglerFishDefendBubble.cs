/*
 * Sends a bubble shield from the caster to an ally. Init takes the first target and fetches a
 * pooled bubble display whose pool key is looked up from the target's characterName. Play runs the
 * caster's "defendBubble" clip, places the bubble on the caster and plays its intro. At intro
 * frame 30 it tweens the bubble over 19 frames to an offset beside the target. After the intro
 * ends, it attaches a BlueAnglerFishBubble component to the target and hands it the display.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Holoville.HOTween;

//*****************************************************************
// Class BlueAnglerFishDefendBubble:
// bubble defense for the boss fish
//*****************************************************************
public class BlueAnglerFishDefendBubble : ActionEffect
{
	/// <summary>
	/// Maps a characterName to the pool key of its bubble display. A target whose name is absent
	/// makes the indexer in Init throw KeyNotFoundException.
	/// </summary>
	public static Dictionary<string, string> shieldedAllies = new Dictionary<string, string>() {
		{"Blue Angler Fish", "BlueAnglerFishBubbleDisplay"},
		{"Blue Jelly Fish", "BlueJellyFishBubbleDisplay"},
		{"Blue Puffer Fish", "BluePufferFishBubbleDisplay"},
		{"Blue Star Fish", "BlueStarFishBubbleDisplay"},
	};

	private BattleCharacter target;
	private BlueAnglerFishBubbleDisplay bubble;

	//=================================================================
	// Function Init(BattleCharacter caster, List<BattleCharacter> targets, BattleController battleController, Action action):
	// initialize the effect
	//=================================================================
	public override void Init(BattleCharacter caster, List<BattleCharacter> targets, BattleController battleController, IAction action)
	{
		base.Init(caster, targets, battleController, action);
		target = _targets[0];
		bubble = ObjectPool.instance.GetObjectByComponent<BlueAnglerFishBubbleDisplay>(shieldedAllies[target.characterName]);
	}

	//=================================================================
	// Function Play():
	// play the effect
	//=================================================================
	public override IEnumerator Play()
	{
		// The base coroutine runs alongside this one and is not awaited.
		StartCoroutine(base.Play());
		_caster.animator.Play("defendBubble");

		bubble.caster = _caster;
		bubble.transform.position = _caster.transform.position;
		// Makes the bubble face the same way as the caster.
		bubble.direction.direction = _caster.direction.direction;
		bubble.gameObject.SetActive(true);
		bubble.animator.Play("intro", true);
		// Linking the sortables makes the bubble sort together with the caster while it starts out
		// on the caster.
		_caster.sortable.AddLinkedSortable(bubble.sortable);

		AEAnimationTk2d anim = bubble.animator.currentAnim;

		while (anim.currentFrame < 30)
		{
			yield return null;
		}

		// From frame 30 the bubble takes the target's sorting order, just before it flies there.
		bubble.animator.sortingOrder = target.animator.sortingOrder;

		// The x offset is mirrored by the target's facing. For example, an offset.x of 10 with
		// directionVector.x of -1 places the bubble 10 units to the negative x side.
		Tweener tween = HOTween.To(bubble.transform, 19 * anim.frameDuration, new TweenParms().Prop("position",
			target.transform.position + new Vector3(bubble.offset.x * target.direction.directionVector.x, bubble.offset.y, 0)).Ease(EaseType.EaseInOutSine));

		yield return StartCoroutine(tween.WaitForCompletion());

		while (anim.isPlaying)
		{
			yield return null;
		}

		// This runs only after both the tween and the intro clip have finished. The new component
		// is initialized with the display that was moved.
		BlueAnglerFishBubble fishBubble = target.gameObject.AddComponent<BlueAnglerFishBubble>();
		fishBubble.Init(bubble);
	}

	//=================================================================
	// Function Reset():
	// reset variables, do not use constructor since it is recycled
	//=================================================================
	protected override void Reset()
	{
		base.Reset();
	}
}
