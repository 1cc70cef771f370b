/*
 * Stretches a sliced tongue sprite to a given length and keeps the tip sprite 2 units past its
 * end. For example, a length of 30 puts the tip at local x 32. Start syncs the length with the
 * sprite's authored width.
 */
using UnityEngine;

public class ChameleonTongue : MonoBehaviour {

	public tk2dSlicedSprite tongue;
	public tk2dSprite tip;
	Transform tipTransform;

	float _length = 0f;

	void Awake() {
		if (tongue == null) {
			tongue = GetComponentInChildren<tk2dSlicedSprite>();
		}
		if (tip == null) {
			tip = GetComponentInChildren<tk2dSprite>();
		}
		tipTransform = tip.transform;
	}

	void Start() {
		length = tongue.dimensions.x;
	}

	public float length {
		get {
			return _length;
		}
		set {
			if (value == _length) {
				return;
			}
			_length = value;
			Vector2 dims = tongue.dimensions;
			dims.x = _length;
			tongue.dimensions = dims;
			Vector3 tipPos = tipTransform.localPosition;
			tipPos.x = _length + 2;
			tipTransform.localPosition = tipPos;
		}
	}
}
