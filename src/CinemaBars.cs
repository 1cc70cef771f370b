using Holoville.HOTween;
using UnityEngine;

/// <summary>
/// Black bars that slide in at the top and bottom of the screen for cut scenes.
/// </summary>
public class CinemaBars : MonoBehaviour {
	public Transform topBar;
	public Transform bottomBar;
	public float barHeight = 40f;
	public float duration = 0.5f;

	private float _hiddenY;

	void Awake() {
		_hiddenY = topBar.localPosition.y;
	}

	public void Show() {
		gameObject.SetActive(true);
		Slide(barHeight);
	}

	public void Hide() {
		Slide(0f);
	}

	private void Slide(float inset) {
		HOTween.To(topBar, duration, new TweenParms().Prop("localPosition", new Vector3(topBar.localPosition.x, _hiddenY - inset, 0f)).Ease(EaseType.EaseOutSine));
		HOTween.To(bottomBar, duration, new TweenParms().Prop("localPosition", new Vector3(bottomBar.localPosition.x, -_hiddenY + inset, 0f)).Ease(EaseType.EaseOutSine));
	}
}
