/*
 * Torso part whose flipped setter mirrors the animator only when the value changes. Disabling
 * resets its rotation and facing for reuse from the pool.
 */
using UnityEngine;

public class PearlFBallTorso : MonoBehaviour {
	public AEAnimationTk2dNew animator;
	public Transform staffBase;
	public Transform projectileSpawn;
	
	private bool _flipped = false;
	public bool flipped {
		get { return _flipped; }
		set {
			if(value == _flipped) return;
			_flipped = value;
			animator.flipH = _flipped;
		}
	}
	
	void Awake() {
		if(animator == null) {
			animator = GetComponentInChildren<AEAnimationTk2dNew>();
		}
	}
	
	void OnDisable() {
		transform.localRotation = Quaternion.identity;
		flipped = false;
	}
}
