using UnityEngine;
using System.Collections;
using Holoville.HOTween;

/// <summary>
/// Component for setting Camera position and zoom for ActionEffect in and out
/// </summary>
public class ActionEffectCamera : MonoBehaviour {
	
	// Camera position, relative to the target point (Default, Caster, Target, CasterFront, TargetFront)
	public ActionEffectCameraPosition position;

	// Offset for camera position relative to the position
	public Vector2 positionOffset = Vector2.zero;

	//  Camera zoom multiplyer factor
	public float zoomFactor = 1.1f;

	// Time to move camera position and zoom on in effect
	public float cameraInTime = 0.4f;
	// Delay during in before starting to move camera
	public float cameraInDelay;
	// Easing for camera into effect
	public EaseType cameraInEase = EaseType.EaseInOutSine;

	// Time to move camera position and zoom on out effect
	public float cameraOutTime = 0.4f;
	// Delay during out before starting to move camera
	public float cameraOutDelay;
	// Easing for camera out of effect
	public EaseType cameraOutEase = EaseType.EaseInOutSine;

	// Owner ActionEffect
	private ActionEffect _actionEffect;

	// Original position of the camera
	private Vector3 _cameraOrigin;
	// Original zoom of the camera
	private float _zoomOrigin;

	/// <summary>
	/// Cache references
	/// </summary>
	void Awake() {
		// Assumes an ActionEffect sits on the same GameObject; GetPosition dereferences it for
		// every mode except Default.
		_actionEffect = GetComponent<ActionEffect>();
	}

	/// <summary>
	/// Moves camera in
	/// </summary>
	public IEnumerator In () {
		// Wait before zooming in
		yield return new WaitForSeconds(cameraInDelay);

		// Store camera original values
		_cameraOrigin = GameCamera.instance.position;
		// Origin is captured after the delay, so Out returns the camera to where it was when the
		// zoom began, not when In was called.
		_zoomOrigin = GameCamera.instance.zoom;

		// Tween camera zoom and position
		HOTween.To(GameCamera.instance, cameraInTime, new TweenParms().Prop("zoom", zoomFactor).Ease(cameraInEase));
		// Zoom and position tween in parallel over the same time; zoomFactor is an absolute zoom
		// target, not a multiplier of the current zoom.
		HOTween.To(GameCamera.instance, cameraInTime, new TweenParms().Prop("position", GetPosition()).Ease(cameraInEase));

		// Wait for tweens to finish
		yield return new WaitForSeconds(cameraInTime);
	}
		
	/// <summary>
	/// Moves camera out
	/// </summary>
	public IEnumerator Out () {
		// Wait before zooming out
		yield return new WaitForSeconds(cameraOutDelay);
		
		// Tween camera zoom and position
		HOTween.To(GameCamera.instance, cameraOutTime, new TweenParms().Prop("zoom", _zoomOrigin).Ease(cameraOutEase));
		// Out restores values captured by In, so it must run after In; otherwise it tweens to a
		// zero position and zero zoom.
		HOTween.To(GameCamera.instance, cameraOutTime, new TweenParms().Prop("position", _cameraOrigin).Ease(cameraOutEase));
		
		// Wait for tweens to finish
		yield return new WaitForSeconds(cameraOutTime);
	}

	/// <summary>
	/// Calculates camera position for effect 
	/// </summary>
	private Vector3 GetPosition () {
		Vector3 pos = Vector3.zero;

		// Every mode except Default needs the owner ActionEffect's caster or targets to be set
		// before In runs.
		switch (position) {
			case ActionEffectCameraPosition.Default:
				pos = _cameraOrigin;
				break;
			case ActionEffectCameraPosition.Caster:
				pos = _actionEffect.caster.transform.position;
				break;
			case ActionEffectCameraPosition.Target:
				// Averages target positions, e.g. targets at x=10 and x=30 give x=20. With an
				// empty target list this divides by zero and x and y become NaN.
				int len = _actionEffect.targets.Count;
				for (int i = 0; i < len; i++) {
					pos += _actionEffect.targets[i].transform.position;
				}
				// Only x and y are averaged; z keeps the sum of the target z values.
				pos.x /= len;
				pos.y /= len;
				break;
			case ActionEffectCameraPosition.CasterFront:
				pos = _actionEffect.caster.frontPosition;
				break;
			case ActionEffectCameraPosition.TargetFront:
				len = _actionEffect.targets.Count;
				for (int i = 0; i < len; i++) {
					pos += _actionEffect.targets[i].frontPosition;
				}
				pos.x /= len;
				pos.y /= len;
				break;
		}

		// Offset is mirrored to point away from where the camera started, e.g. origin x=0, target
		// x=50, offset 10 gives 60; target x=-50 gives -60.
		pos.x += _cameraOrigin.x <= pos.x ? positionOffset.x : -positionOffset.x;
		pos.y += positionOffset.y;

		return pos;
	}
}
