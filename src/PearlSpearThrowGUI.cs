/*
 * An aim-and-pull control for a thrown spear. Show plays the intro, records the rest distance to
 * the diamond and the starting angle, and attaches a helping-hand hint. A press starts a drag.
 * Update then rotates the control like a dial, clamped to ±angleRange/2, and stores the signed
 * angle from the start as angleDiff. It also stretches and squashes mainGUI as the pointer is
 * pulled past the diamond. Release ends aiming by disabling the UI item, so callers read isAiming
 * and angleDiff. Pressing during the intro skips it and starts the drag once it ends.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PearlSpearThrowGUI : MonoBehaviour {
	public Animation mainAnimation;
	public AEAnimationControllerTk2dNew arrowAnimator;
	public AEAnimationTk2dNew diamondAnimation;
	public tk2dUIItem uiItem;
	
	public Transform mainGUI;
	public Transform arrowsGUI;
	public Transform diamondGUI;
	
	public float animationSpeed = 1;
	public float angleRange = 60;
	public float maxPullDistance = 40;
	public float minSquashScale = 0.65f;
	
	float _baseAngle;
	Vector3 _downPosition;
	Vector3 _downOffset;
	float _downAngle;
	float _diamondDist;
	float _angleDiff;
	bool _isDown;
	bool _isAiming = true;
	float _startAngle;
	bool _flipped;
	Camera gameCamera;
	Transform helpingHand;
	bool introCanceled;
	Transform _cachedTransform;
	
	// =========================================================================================================================================
	// Event handlers
	// =========================================================================================================================================
	void OnEnable()
	{
		uiItem.OnDown += HandleOnDown;
 		uiItem.OnRelease += HandleOnRelease;
	}
	
	void OnDisable()
	{
		uiItem.OnDown -= HandleOnDown;
		uiItem.OnRelease -= HandleOnRelease;
	}
	
	void Start()
	{
		foreach(AnimationState state in mainAnimation)
		{
			state.speed = animationSpeed;
		}
		
		// Falls back to the main camera when no GameCamera exists.
		gameCamera = GameCamera.instance == null ? Camera.main : GameCamera.instance.GetComponent<Camera>();
	}
	
	void Update()
	{
		if(PauseManager.instance.isPaused) return;
		if(_isDown)
		{
			Vector3 down = gameCamera.ScreenToWorldPoint(Input.mousePosition);
			down.z = 0;
			float angle = Mathf.Atan2(down.y - cachedTransform.position.y, down.x - cachedTransform.position.x);
			cachedTransform.localRotation = Quaternion.Euler(0, 0, _baseAngle + (angle - _downAngle) * Mathf.Rad2Deg);
			
			Vector3 euler = cachedTransform.localRotation.eulerAngles;
			float halfRange = angleRange * 0.5f;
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
				cachedTransform.localRotation = Quaternion.Euler(euler);
			}
			
			// DeltaAngle gives the shortest signed difference in -180..180, e.g. 10 against a
			// start of 22.5 gives 12.5. Flipped mirrors the sign to -12.5 so both facings report
			// the same aim.
			_angleDiff = Mathf.DeltaAngle(euler.z, _startAngle) * (_flipped ? -1 : 1);
			
			float dist = Vector2.Distance(new Vector2(down.x, down.y), new Vector2(mainGUI.position.x, mainGUI.position.y));
			Vector3 newScale = Vector3.one;
			// Stretching starts once the pointer is farther than the diamond. For example, with
			// _diamondDist 50, maxPullDistance 40 and dist 70, p is 0.5, x scale is 1.4 and y
			// scale is 1 - 0.35 × 0.5 = 0.825. From dist 90 on, the scale caps at 1.8 by 0.65.
			if(dist > _diamondDist)
			{
				float p = Mathf.Min((dist - _diamondDist) / maxPullDistance, 1);
				newScale.x = Mathf.Min(dist / _diamondDist, (_diamondDist + maxPullDistance) / _diamondDist);
				newScale.y = 1 - (1 - minSquashScale) * p;
			}
			mainGUI.localScale = newScale;
		}
	}
	
	// =========================================================================================================================================
	// Public functions
	// =========================================================================================================================================
	public IEnumerator Show(float initialAngle = 22.5f)
	{
		// Calling Show while already active does nothing, so the intro cannot restart.
		if(gameObject.activeSelf) yield break;
		
		introCanceled = false;
		gameObject.SetActive(true);
		uiItem.enabled = true;
		// The initial tilt is mirrored when the control is flipped.
		cachedTransform.localRotation = Quaternion.Euler(0, 0, _flipped ? -initialAngle : initialAngle);
		Vector3 newPosition = arrowAnimator.transform.position;
		newPosition.z = 200;
		arrowAnimator.transform.position = newPosition;
		
		mainAnimation.Play();
		while(mainAnimation.isPlaying)
		{
			yield return null;
		}
		
		// Measured after the intro so the final layout is used; Update treats this distance as the
		// unstretched length.
		_diamondDist = Vector2.Distance(new Vector2(diamondGUI.position.x, diamondGUI.position.y), new Vector2(cachedTransform.position.x, cachedTransform.position.y));
		_angleDiff = 0;
		
		_isAiming = true;
		
		_startAngle = cachedTransform.rotation.eulerAngles.z;
		
		// If a press came during the intro, start the drag from the current pointer instead of
		// showing the hint.
		if(introCanceled)
		{
			HandleOnDown();
		}
		else
		{
			helpingHand = ObjectPool.instance.GetObjectForType("PearlSpearThrowGUIHand", false, Vector3.zero, true).transform;
			helpingHand.transform.rotation = mainGUI.rotation;
			helpingHand.transform.parent = mainGUI;
			helpingHand.transform.localPosition = new Vector3(-50, -5, 0);
			helpingHand.transform.GetChild(0).GetComponent<Animation>().Play("HelpingHand_PearlSpearThrow");
		}
	}
	
	// =========================================================================================================================================
	// Private functions
	// =========================================================================================================================================
	void HandleOnDown()
	{
		if(mainAnimation.isPlaying)
		{
			// A press during the intro jumps that clip to its end and remembers the press for Show
			// to act on.
			mainAnimation["PearlSpearThrowGUI_enable"].normalizedTime = 1;
			introCanceled = true;
			return;
		}
		
		// On the first real press, the hint's rotation is reset and it is returned to the pool.
		if(helpingHand != null)
		{
			helpingHand.transform.rotation = Quaternion.identity;
			ObjectPool.PoolObject2(helpingHand.gameObject, false);
			helpingHand = null;
		}
		_baseAngle = cachedTransform.localRotation.eulerAngles.z;
		_downPosition = gameCamera.ScreenToWorldPoint(Input.mousePosition);
		_downPosition.z = 0;
		_downAngle = Mathf.Atan2(_downPosition.y - cachedTransform.position.y, _downPosition.x - cachedTransform.position.x);
		_downOffset = diamondGUI.InverseTransformPoint(_downPosition);
		_downOffset.z = 0;
		if(_flipped)
		{
			_downOffset.x = -_downOffset.x;
		}
		
		_isDown = true;
	}
	
	void HandleOnRelease()
	{
		// Only a release that follows a real press counts, and disabling uiItem blocks further
		// presses until the next Show.
		if(_isDown)
		{
			uiItem.enabled = false;
			_isDown = false;
			_isAiming = false;
		}
	}
	
	// =========================================================================================================================================
	// Getters & Setters
	// =========================================================================================================================================
	public Transform cachedTransform
	{
		// Looks up transform once and reuses it afterwards.
		get
		{
			if(_cachedTransform == null)
			{
				_cachedTransform = transform;
			}
			return _cachedTransform;
		}
	}
	
	public bool flipped
	{
		get{ return _flipped; }
		set
		{
			if(value == _flipped) return;
			
			_flipped = value;
			// Mirrors mainGUI by turning it 180 degrees about y, and negates the z-index factor of
			// both animations so their depth order follows the mirror.
			Vector3 euler = mainGUI.localRotation.eulerAngles;
			euler.y = _flipped ? 180 : 0;
			mainGUI.localRotation = Quaternion.Euler(euler);
			float zIndexFactor = (_flipped ? -1 : 1);
			diamondAnimation.zIndexFactor = zIndexFactor;
			arrowAnimator.zIndexFactor = zIndexFactor;
		}
	}
	
	public float angleDiff
	{
		get{ return _angleDiff; }
	}
	
	public bool isAiming
	{
		get{ return _isAiming; }
	}
}
