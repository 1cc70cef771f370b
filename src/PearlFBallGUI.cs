/*
 * A drag-to-rotate dial. Show plays the intro, and only after it finishes hooks the UI item's
 * press and release events, so touches during the intro are ignored. While pressed, Update turns
 * the object by how far the pointer's angle around it has changed since the press, then clamps it
 * to a band centred on zero. Hide unhooks the events, forces a release, plays the outro and
 * deactivates the object. OnDisable resets rotation and flip so the next Show starts level.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PearlFBallGUI : MonoBehaviour {
	public AEAnimationControllerTk2dNew animator;
	public tk2dUIItem uiItem;
	/// <summary>
	/// Full width in degrees of the allowed swing, split evenly either side of zero; 60 allows -30
	/// to 30.
	/// </summary>
	public float angleRange = 60;
	public Transform diamondOrange;
	
	float baseAngle;
	Vector3 downPosition;
	float downAngle;
	bool _isDown;
	bool _flipped;
	
	// =========================================================================================================================================
	// Event handlers
	// =========================================================================================================================================
	void Awake()
	{
		if(animator == null)
		{
			animator = GetComponentInChildren<AEAnimationControllerTk2dNew>();
		}
		if(uiItem == null)
		{
			uiItem = GetComponentInChildren<tk2dUIItem>();
		}
	}
	
	void OnDisable()
	{
		transform.localRotation = Quaternion.identity;
		flipped = false;
	}
	
	void Update()
	{
		// While paused the dial stays frozen, but the press state is kept, so dragging resumes
		// when unpaused.
		if(PauseManager.instance.isPaused) return;
		if(_isDown)
		{
			Vector3 down = GameCamera.instance.camera.ScreenToWorldPoint(Input.mousePosition);
			down.z = 0;
			float angle = Mathf.Atan2(down.y - transform.position.y, down.x - transform.position.x);
			// The rotation is relative to the press rather than the absolute pointer angle, so the
			// dial does not jump on touch. For example, baseAngle 10 and a pointer that has swept
			// 0.2 rad since the press gives 10 + 11.46 ≈ 21.5 degrees.
			transform.localRotation = Quaternion.Euler(0, 0, baseAngle + (angle - downAngle) * Mathf.Rad2Deg);
			
			Vector3 euler = transform.localRotation.eulerAngles;
			float halfRange = angleRange * 0.5f;
			// eulerAngles.z comes back in 0..360, so a tilt of -20 reads as 340 and the forbidden
			// band is (halfRange, 360 - halfRange). With range 60, 45 snaps to 30, and 200 snaps
			// to 330 because it is nearer to 330 (130) than to 30 (170).
			if(euler.z > halfRange && euler.z < 360 - halfRange)
			{
				if(Mathf.Abs(euler.z - halfRange) < Mathf.Abs(euler.z - (360 - halfRange)))
				{
					euler.z = halfRange;
				}
				else
				{
					euler.z = 360 - halfRange;
				}
				transform.localRotation = Quaternion.Euler(euler);
			}
		}
	}
	
	// =========================================================================================================================================
	// Public functions
	// =========================================================================================================================================
	public IEnumerator Show()
	{
		gameObject.SetActive(true);
		animator.Play("intro", true, true);
		AEAnimationTk2d anim = animator.currentAnim;
		while(anim.isPlaying)
		{
			yield return null;
		}
		animator.Play("idle", true, true);
		
		uiItem.OnDown += HandleOnDown;
		uiItem.OnRelease += HandleOnRelease;
	}
	
	public IEnumerator Hide()
	{
		uiItem.OnDown -= HandleOnDown;
		uiItem.OnRelease -= HandleOnRelease;
		// Called directly because the release event was just unhooked, so a drag in progress would
		// otherwise never end.
		HandleOnRelease();
		
		animator.Play("outro", true, true);
		AEAnimationTk2d anim = animator.currentAnim;
		while(anim.isPlaying)
		{
			yield return null;
		}
		
		gameObject.SetActive(false);
	}
	
	// =========================================================================================================================================
	// Private functions
	// =========================================================================================================================================
	void HandleOnDown()
	{
		// Stores the current rotation and the pointer's angle around the pivot, in radians, as the
		// reference that Update measures against.
		baseAngle = transform.localRotation.eulerAngles.z;
		downPosition = GameCamera.instance.camera.ScreenToWorldPoint(Input.mousePosition);
		downPosition.z = 0;
		downAngle = Mathf.Atan2(downPosition.y - transform.position.y, downPosition.x - transform.position.x);
		_isDown = true;
	}
	
	void HandleOnRelease()
	{
		_isDown = false;
	}
	
	// =========================================================================================================================================
	// Getters & Setters
	// =========================================================================================================================================
	public bool isDown
	{
		get{ return _isDown; }
	}
	
	public bool flipped
	{
		get{ return _flipped; }
		set
		{
			// Only real changes are pushed to the animator's horizontal flip.
			if(value == _flipped) return;
			
			_flipped = value;
			animator.flipH = _flipped;
		}
	}
}
