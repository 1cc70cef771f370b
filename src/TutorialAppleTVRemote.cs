/*
 * Plays a tutorial animation of a remote gesture that ignores time scale. Show plays an intro clip
 * only if the object was inactive, then a coroutine waits for the intro to end and plays the
 * gesture clip from frame 0. Hide returns the object to the pool, either at once or after a 0.25 s
 * fade to transparent.
 */
using System;
using UnityEngine;
using System.Collections;
using Holoville.HOTween;
using Holoville.HOTween.Plugins;

public class TutorialAppleTVRemote : MonoBehaviour
{
	public AEAnimationControllerTk2dNew animator;

	Tweener fadeTween;

	private void Awake()
	{
		animator.useUnscaledTime = true;
	}

	public void Show(TutorialAppleTVRemoteType type)
	{
		// Stops a fade started by Hide and restores full opacity so the prompt is visible again.
		if (fadeTween != null)
		{
			fadeTween.Kill();
			animator.color = Color.white;
		}

		if (!gameObject.activeSelf)
		{
			gameObject.SetActive(true);

			if (type == TutorialAppleTVRemoteType.SwipeUp)
			{
				animator.Play("swipeup_intro", true, false, false);
			}
			else
			{
				animator.Play("intro", true, false, false);
			}
		}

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

	IEnumerator WaitForIntro(TutorialAppleTVRemoteType type)
	{
		// An already-active object skipped the intro, so this exits at once and restarts the
		// gesture.
		while ((animator.currentClip.name.Equals("intro") 
				|| animator.currentClip.name.Equals("swipeup_intro")) 
				&& animator.currentAnim.isPlaying)
		{
			yield return null;
		}

		// The clip name is the lowercased enum name, e.g. SwipeUp plays "swipeup".
		animator.PlayFromFrame(type.ToString().ToLower(), 0, true);
	}
}
