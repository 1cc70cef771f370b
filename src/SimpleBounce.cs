/*
 * Bobs the object endlessly between its local position and bounceOffset, ignoring time scale;
 * disabling kills the tween and puts it back at the local origin.
 */
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Plugins;

public class SimpleBounce : MonoBehaviour
{
	public Vector3 bounceOffset = new Vector3(0, 6, 0);
	public float bounceTime = 0.3f;

	private Tweener _tween;

	private void OnEnable()
	{
		var parms = new TweenParms().Prop("localPosition", bounceOffset)
			.Loops(-1, LoopType.Yoyo).Ease(EaseType.EaseOutSine).UpdateType(UpdateType.TimeScaleIndependentUpdate);

		_tween = HOTween.To(transform, bounceTime, parms);
	}

	private void OnDisable()
	{
		if (_tween != null)
		{
			_tween.Kill();
			_tween = null;
		}
		// The tween starts from wherever the object sits, so this zero becomes the next bounce's
		// start.
		transform.localPosition = Vector3.zero;
	}
}
