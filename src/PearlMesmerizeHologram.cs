/*
 * Hologram that mirrors its animator and moves it to x = 89 or -89 when flipped changes. It looks
 * up its animator and sortable if they are unset, and resets flipped on disable.
 */
using UnityEngine;

public class PearlMesmerizeHologram : MonoBehaviour {
	public AEAnimationTk2dNew animator;
	public Sortable sortable;
	
	private bool _flipped = false;
	public bool flipped {
		get { return _flipped; }
		set {
			if(value == _flipped) return;
			_flipped = value;
			animator.flipH = _flipped;
			animator.transform.localPosition = _flipped ? new Vector3(89,-10,0) : new Vector3(-89,-10,0);
		}
	}
	
	void Awake() {
		if(animator == null) {
			animator = GetComponentInChildren<AEAnimationTk2dNew>();
		}
		if(sortable == null) {
			sortable = GetComponentInChildren<Sortable>();
		}
	}
	
	void OnDisable() {
		flipped = false;
	}
}
