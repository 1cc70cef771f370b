/*
 * A spinning arrow over a pie chart that picks 1, 2 or 3 turns. Spin is a coroutine that
 * accelerates the arrow to maxSpeed, then stops it on a mouse press when the game is not paused.
 * Unless instantStop is set, it plays a one-turn eased spin-out. It then tests which slice the
 * arrow's angle falls in to set numTurns, flashes that slice, and plays the outro. upgradeLevel
 * chooses which pie graphic and which pair of slice ranges are used, and Refresh keeps the two pie
 * objects' visibility in step with it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PearlMesmerizeGUI : MonoBehaviour
{
	public Animator animator;
	public Transform arrow;
	public float startSpeed = 1;
	public float maxSpeed = 300;
	/// <summary>
	/// A per-frame multiplier on speed: from startSpeed 1 with 1.1, speed reaches 300 after about
	/// 60 frames.
	/// </summary>
	public float acceleration = 1.1f;
	public float deceleration = 0.98f;
	public float stopTime = 0.25f;
	public float startAngle;
	public int flashCount = 4;
	public float flashInterval = 0.05f;
	public SpinDirection spinDirection;
	public Transform pieUpgrade0;
	public Transform pieUpgrade1;
	public Transform flash1;
	public Transform flash2Upgrade0;
	public Transform flash2Upgrade1;
	public Transform flash3Upgrade0;
	public Transform flash3Upgrade1;
	public bool instantStop;
	/// <summary>
	/// Slice bounds in degrees. IsWithinAngles needs end &lt;= angle &lt;= start after both are
	/// folded into 0..360, so start must be the larger folded value.
	/// </summary>
	public float pie2StartAngle0, pie2EndAngle0;
	public float pie2StartAngle1, pie2EndAngle1;
	public float pie3StartAngle0, pie3EndAngle0;
	public float pie3StartAngle1, pie3EndAngle1;
	public AudioClip startSound;
	public AudioClip stopSound;
	
	int _upgradeLevel = 0;
	int _numTurns = 1;
	
	// =========================================================================================================================================
	// Event handlers
	// =========================================================================================================================================
	void Awake()
	{
		if(animator == null)
		{
			animator = GetComponent<Animator>();
		}
		
		Refresh();
	}
	
	void OnEnable()
	{
		arrow.transform.localRotation = Quaternion.Euler(0, 0, startAngle);
	}
	
	void OnDisable()
	{
		arrow.transform.localRotation = Quaternion.identity;
	}
	
	void Refresh()
	{
		if(_upgradeLevel >= 1)
		{
			pieUpgrade0.gameObject.SetActive(false);
			pieUpgrade1.gameObject.SetActive(true);
		}
		else
		{
			pieUpgrade0.gameObject.SetActive(true);
			pieUpgrade1.gameObject.SetActive(false);
		}
	}
	
	// =========================================================================================================================================
	// Public functions
	// =========================================================================================================================================
	public void Show()
	{
		gameObject.SetActive(true);
	}
	
	public void Hide()
	{
		animator.Play("Outro");
	}
	
	public IEnumerator Spin()
	{
		float speed = startSpeed;
		GFAudioManager.instance.PlayClip(startSound, 1, false, 0, 128, GFAudioManager.SFX_GROUP);
		while(true)
		{
			Vector3 newEuler = arrow.transform.localRotation.eulerAngles;
			float angle = newEuler.z;
			// speed is in degrees per second.
			float rotation = speed * Time.deltaTime;
			float direction = spinDirection == SpinDirection.CounterClockwise ? -1 : 1;
			newEuler.z = angle + (rotation * direction);
			arrow.transform.localRotation = Quaternion.Euler(newEuler);
			// A stop press is only checked once speed sits exactly at maxSpeed, which Mathf.Min
			// guarantees. Clicks while still accelerating are ignored.
			if(speed < maxSpeed)
			{
				speed = Mathf.Min(speed * acceleration, maxSpeed);
			}
			else if(speed > maxSpeed)
			{
				speed = maxSpeed;
			}
			else if(!PauseManager.instance.isPaused && Input.GetMouseButton(0))
			{
				break;
			}
			
			yield return null;
		}
		
		GFAudioManager.instance.PlayClip(stopSound, 1, false, 0, 128, GFAudioManager.SFX_GROUP);
		
		if(!instantStop)
		{
			Vector3 startAngles = arrow.transform.eulerAngles;
			float time = 0;
			while(time < stopTime)
			{
				// value runs from 0 to 360 along a sine ease-out, so the arrow makes one extra
				// full turn that slows into its stop point. Snapping to startAngles afterwards
				// lands it exactly where the press stopped it.
				float value = 360 * Mathf.Sin(time / stopTime * Mathf.PI / 2);
				arrow.transform.localRotation = Quaternion.Euler(startAngles + new Vector3(0, 0, spinDirection == SpinDirection.CounterClockwise ? -value : value));
				time += Time.deltaTime;
				yield return null;
			}
			arrow.transform.localRotation = Quaternion.Euler(startAngles);
		}
		
		// If the arrow lands in neither slice 2 nor slice 3, the result stays at 1 turn with the
		// default flash.
		_numTurns = 1;
		Transform flash = flash1;
		if(_upgradeLevel >= 1)
		{
			if(IsWithinAngles(arrow.transform.localEulerAngles.z, pie2StartAngle1, pie2EndAngle1))
			{
				_numTurns = 2;
				flash = flash2Upgrade1;
			}
			else if(IsWithinAngles(arrow.transform.localEulerAngles.z, pie3StartAngle1, pie3EndAngle1))
			{
				_numTurns = 3;
				flash = flash3Upgrade1;
			}
		}
		else
		{
			if(IsWithinAngles(arrow.transform.localEulerAngles.z, pie2StartAngle0, pie2EndAngle0))
			{
				_numTurns = 2;
				flash = flash2Upgrade0;
			}
			else if(IsWithinAngles(arrow.transform.localEulerAngles.z, pie3StartAngle0, pie3EndAngle0))
			{
				_numTurns = 3;
				flash = flash3Upgrade0;
			}
		}
		// Each cycle spends flashInterval on and flashInterval off: 4 cycles at 0.05 s take 0.4 s.
		int count = flashCount;
		while(count > 0)
		{
			flash.gameObject.SetActive(true);
			yield return new WaitForSeconds(flashInterval);
			flash.gameObject.SetActive(false);
			yield return new WaitForSeconds(flashInterval);
			count--;
		}
		
		yield return new WaitForSeconds(0.5f);
		// Hide only plays the Outro animation; the object is not deactivated here.
		Hide();
		yield return new WaitForSeconds(0.5f);
	}
	
	// =========================================================================================================================================
	// Private functions
	// =========================================================================================================================================
	bool IsWithinAngles(float angle, float start, float end)
	{
		// Passing the bounds through a quaternion folds them into 0..360, so -30 becomes about
		// 330. The arrow angle is rounded to a whole degree before the inclusive test, for example
		// start 90, end 45 and angle 60.4 rounds to 60 and returns true. The test does not wrap
		// across 0.
		float realStart = Quaternion.Euler(0, 0, start).eulerAngles.z;
		float realEnd = Quaternion.Euler(0, 0, end).eulerAngles.z;
		int normalized = Mathf.RoundToInt(angle);
		if(normalized >= realEnd && normalized <= realStart)
		{
			return true;
		}
		return false;
	}

	// =========================================================================================================================================
	// Getters & Setters
	// =========================================================================================================================================
	public int upgradeLevel
	{
		get{ return _upgradeLevel; }
		set
		{
			// Refresh runs only when the level actually changes.
			if(value == _upgradeLevel) return;
			
			_upgradeLevel = value;
			Refresh();
		}
	}

	public int numTurns
	{
		get{ return _numTurns; }
	}
}
