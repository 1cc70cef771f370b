/*
 * Shows a controller tutorial on one of two animators: buttons for PressA, the stick for every
 * other type. Show hides both, makes the chosen one the current animator and always plays its
 * intro. A coroutine then plays the looping clip that animNames gives for the type. Hide returns
 * the object to the pool, either at once or after a 0.25 s fade of the current animator that
 * ignores time scale.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;
using Holoville.HOTween.Plugins;

public class TutorialMFiController : MonoBehaviour
{
	/// <summary>
	/// A type with no entry here makes WaitForIntro throw KeyNotFoundException when it looks up the
	/// clip.
	/// </summary>
	static Dictionary<TutorialMFiControllerType, string> animNames = new Dictionary<TutorialMFiControllerType, string>()
	{
		{TutorialMFiControllerType.PressA, "press_A"},
		{TutorialMFiControllerType.StickUp, "up"},
		{TutorialMFiControllerType.StickRight, "right"},
		{TutorialMFiControllerType.StickDown, "down"},
		{TutorialMFiControllerType.StickSwing, "swing"},
	};

	public AEAnimationControllerTk2dNew buttonsAnimator;
	public AEAnimationControllerTk2dNew stickAnimator;

	/// <summary>
	/// Sets the layer on both animators, so either one sorts the same once Show picks it.
	/// </summary>
	public string sortingLayer
	{
		set
		{
			buttonsAnimator.sortingLayer = value;
			stickAnimator.sortingLayer = value;
		}
	}

	/// <summary>
	/// This is the animator that Show chose last. Hide and the fade tween act on it.
	/// </summary>
	AEAnimationControllerTk2dNew animator;
	Tweener fadeTween;

	private void Awake()
	{
		buttonsAnimator.useUnscaledTime = true;
		stickAnimator.useUnscaledTime = true;
	}

	public void Show(TutorialMFiControllerType type)
	{
		if (fadeTween != null)
		{
			fadeTween.Kill();
			animator.color = Color.white;
		}

		buttonsAnimator.gameObject.SetActive(false);
		stickAnimator.gameObject.SetActive(false);

		if (!gameObject.activeSelf)
		{
			gameObject.SetActive(true);
		}

		// For example, StickSwing selects stickAnimator, and after its intro ends the "swing" clip
		// plays.
		animator = type == TutorialMFiControllerType.PressA ? buttonsAnimator : stickAnimator;
		animator.gameObject.SetActive(true);

		animator.Play("intro", true, false, false);

		StartCoroutine(WaitForIntro(type));
	}

	public void Hide(bool fade = false)
	{
		if (!gameObject.activeSelf)
			return;

		if (fade)
		{
			fadeTween = HOTween.To(animator, 0.25f, new TweenParms()
			                       .Prop("color", new Color(1, 1, 1, 0))
			                       .UpdateType(UpdateType.TimeScaleIndependentUpdate)
			                       .OnComplete(() => {

				fadeTween = null;
				animator.color = Color.white;
				ObjectPool.PoolObject2(gameObject, false);
			}));
		}
		else
		{
			ObjectPool.PoolObject2(gameObject, false);
		}
	}

	IEnumerator WaitForIntro(TutorialMFiControllerType type)
	{
		// Contains matches any clip name with "intro" in it.
		while (animator.currentClip.name.Contains("intro") && animator.currentAnim.isPlaying)
		{
			yield return null;
		}

		animator.PlayFromFrame(animNames[type], 0, true);
	}
}
