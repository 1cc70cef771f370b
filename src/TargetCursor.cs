/*
 * Shows a target arrow that bobs toward bounceOffset in an endless yoyo tween while enabled.
 * Setting isEnabled to false swaps in the grey sprite and stops the bob, and OnDisable kills the
 * tween and recenters the sprite.
 */
using UnityEngine;
using Holoville.HOTween;

public class TargetCursor:MonoBehaviour
{
	static private string ENABLED_SPRITE = "gui_select_arrow";
	static private string DISABLED_SPRITE = "gui_select_arrow_grey";
	
	public tk2dSprite sprite;
	
	public Vector3 bounceOffset = new Vector3(0f,6f,0f);
	public float bounceTime = 0.3f;
	
	private Tweener tween;
	
	private bool _isEnabled = true;
	
	void Awake()
	{
		if(sprite == null) sprite = GetComponentInChildren<tk2dSprite>();
	}
	
	void OnEnable()
	{
		if(_isEnabled && tween == null) tween = HOTween.To(sprite.transform,bounceTime,new TweenParms().Prop("localPosition",bounceOffset).Loops(-1,LoopType.Yoyo).Ease(EaseType.EaseOutSine));
	}
	
	void OnDisable()
	{
		if(tween != null)
		{
			tween.Kill();
			tween = null;
		}
		sprite.transform.localPosition = Vector3.zero;
	}
	
	public bool isEnabled
	{
		get { return _isEnabled; }
		set
		{
			if(value == _isEnabled) return;
			
			_isEnabled = value;
			
			sprite.SetSprite(_isEnabled ? ENABLED_SPRITE : DISABLED_SPRITE);
			
			// Calls the lifecycle methods directly to start or stop the bob while the object stays
			// active. The null check in OnEnable avoids creating a second tween.
			if(_isEnabled) OnEnable();
			else OnDisable();
		}
	}
}
