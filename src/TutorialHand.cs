/*
 * Drives an animated tutorial hand. The type picks the animation and whether the trail shows, the
 * direction rotates or mirrors the hand, and the sorting layer goes to the trail and the three
 * finger sprites. Setters reapply only on change, and OnEnable reapplies everything. FadeOut stops
 * the animator, tweens the sprites and trail to transparent and then pools the object. OnDisable
 * cancels any fade and restores opaque white sprites and the animator.
 */
using System.Collections;
using Holoville.HOTween;
using UnityEngine;

public class TutorialHand : MonoBehaviour {
	public Animator animator = null;
	public TrailRenderer trailRenderer = null;
	public TrailRendererSorter trailRendererSorter = null;
	public tk2dSprite palmSprite = null;
	public tk2dSprite indexSprite = null;
	public tk2dSprite thumbSprite = null;

	private TutorialHandType _type = TutorialHandType.Tap;
	private TutorialHandDirection _direction;
	private string _sortingLayerName = "Default";
	private IEnumerator fadeOutSequence;
	private Sequence fadeTween;

	private void OnEnable() {
		Refresh();
		RefreshSortingLayer();
	}

	private void OnDisable() {
		// Stopping both the coroutine and the tween covers a disable that happens partway through
		// a fade.
		if (fadeOutSequence != null) {
			StopCoroutine(fadeOutSequence);
			fadeOutSequence = null;
		}

		if (fadeTween != null) {
			fadeTween.Kill();
			fadeTween = null;
		}

		palmSprite.color = Color.white;
		indexSprite.color = Color.white;
		thumbSprite.color = Color.white;

		animator.enabled = true;
	}

	private void Refresh() {
		switch (_type) {
			case TutorialHandType.Drag:
				trailRenderer.gameObject.SetActive(true);
				// Drag restores an opaque white trail, because a fade leaves the trail material at
				// alpha 0.
				trailRenderer.material.color = Color.white;
				animator.Play("Drag_Intro");
				break;
			case TutorialHandType.Point:
				trailRenderer.gameObject.SetActive(false);
				animator.Play("Point_Intro");
				break;
			case TutorialHandType.Tap:
				trailRenderer.gameObject.SetActive(false);
				animator.Play("Tap_Intro");
				break;
			case TutorialHandType.Slice:
				trailRenderer.gameObject.SetActive(true);
				animator.Play("Slice_Loop");
				break;
		}

		// Resetting first means each direction starts from the default pose. A direction with no
		// case below keeps that unrotated, unmirrored pose.
		transform.localRotation = Quaternion.identity;
		transform.localScale = Vector3.one;

		switch (_direction) {
			case TutorialHandDirection.Down:
				transform.localRotation = Quaternion.Euler(0f, 0f, 90f);
				break;
			case TutorialHandDirection.Right:
				transform.localScale = new Vector3(-1f, 1f, 1f);
				break;
			case TutorialHandDirection.Up:
				transform.localRotation = Quaternion.Euler(0f, 0f, -90f);
				break;
		}
	}

	private void RefreshSortingLayer() {
		trailRendererSorter.sortingLayerName = _sortingLayerName;

		if (palmSprite.GetComponent<Renderer>() != null) {
			palmSprite.GetComponent<Renderer>().sortingLayerName = _sortingLayerName;
		}

		if (indexSprite.GetComponent<Renderer>() != null) {
			indexSprite.GetComponent<Renderer>().sortingLayerName = _sortingLayerName;
		}

		if (thumbSprite.GetComponent<Renderer>() != null) {
			thumbSprite.GetComponent<Renderer>().sortingLayerName = _sortingLayerName;
		}
	}

	public void FadeOut(float time) {
		// Ignored while inactive, because coroutines cannot start on an inactive object. Also
		// ignored while a fade is already running.
		if (!gameObject.activeSelf || fadeOutSequence != null) {
			return;
		}

		fadeOutSequence = PlayFadeOut(time);
		StartCoroutine(fadeOutSequence);
	}

	private IEnumerator PlayFadeOut(float time) {
		animator.enabled = false;

		Sequence seq = new Sequence();
		fadeTween = seq;
		seq.Insert(0f, HOTween.To(palmSprite, time, new TweenParms().Prop("color", new Color(1f, 1f, 1f, 0f)).Ease(EaseType.Linear)));
		seq.Insert(0f, HOTween.To(indexSprite, time, new TweenParms().Prop("color", new Color(1f, 1f, 1f, 0f)).Ease(EaseType.Linear)));
		seq.Insert(0f, HOTween.To(thumbSprite, time, new TweenParms().Prop("color", new Color(1f, 1f, 1f, 0f)).Ease(EaseType.Linear)));
		seq.Insert(0f, HOTween.To(trailRenderer.material, time, new TweenParms().Prop("color", new Color(1f, 1f, 1f, 0f)).Ease(EaseType.Linear)));
		seq.Play();
		// Waits for all four tweens, which all start at 0 and share the same duration.
		yield return StartCoroutine(seq.WaitForCompletion());

		// Cleared so that a later FadeOut on the reused hand is not ignored.
		fadeOutSequence = null;
		ObjectPool.PoolObject2(gameObject, false);
	}

	public TutorialHandType type {
		get { return _type; }
		set {
			// Skipping equal values avoids restarting the intro animation when the type has not
			// changed.
			if (value == _type) {
				return;
			}

			_type = value;
			Refresh();
		}
	}

	public TutorialHandDirection direction {
		get { return _direction; }
		set {
			if (value == _direction) {
				return;
			}

			_direction = value;
			Refresh();
		}
	}

	public string sortingLayerName {
		get { return _sortingLayerName; }
		set {
			if (value == _sortingLayerName) {
				return;
			}

			_sortingLayerName = value;
			RefreshSortingLayer();
		}
	}
}
