// Stands in for 2D Toolkit's tk2dUIScrollableArea (horizontal): Value (0..1) slides the content across the visible length.
using System;
using UnityEngine;

public class tk2dUIScrollableArea : MonoBehaviour {
	public GameObject contentContainer;
	public tk2dUIItem backgroundUIItem;
	[SerializeField] float _visibleAreaLength = 320f;
	[SerializeField] float _contentLength;
	float _value;
	public event Action<tk2dUIScrollableArea> OnScroll;

	public float VisibleAreaLength { get { return _visibleAreaLength; } }

	public float ContentLength {
		get { return _contentLength; }
		set {
			_contentLength = value;
			PlaceContent();
		}
	}

	public float Value {
		get { return _value; }
		set {
			value = Mathf.Clamp01(value);
			if (value == _value) {
				return;
			}
			_value = value;
			PlaceContent();
			if (OnScroll != null) OnScroll(this);
		}
	}

	void PlaceContent() {
		Vector3 p = contentContainer.transform.localPosition;
		// Only the x axis moves here, while the toolkit's area can also scroll vertically.
		p.x = -_value * Mathf.Max(0f, _contentLength - _visibleAreaLength);
		contentContainer.transform.localPosition = p;
	}
}
