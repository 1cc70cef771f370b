/*
 * Sizes an experience bar's fill to the level's progress times the backing width, and hides the
 * fill at max level. Assigning level moves the Updated subscription from the old level to the new
 * one and refreshes at once. Changing width resizes the backing and refreshes as well.
 */
using UnityEngine;
using Holoville.HOTween;

public class XPBar : MonoBehaviour {

	public tk2dSlicedSpriteHelper backing;
	public tk2dSlicedSpriteHelper fill;
	public AudioClip fillSound;
	
	private float _width;
	private CharacterLevel _level;
	
	void Awake() {
		_width = backing.slicedSprite.dimensions.x;
	}
	
	void Start() {
		if (_level != null) {
			HandleOnStatsChange();
		}
	}
	
	void OnEnable() {
		if (_level != null) {
			HandleOnStatsChange();
		}
	}
	
	private void HandleOnStatsChange() {
		if (_level == null) {
			return;
		}
		
		if (_level.isMaxLevel) {
			fill.gameObject.SetActive(false);
		} else {
			fill.gameObject.SetActive(true);
			// For example, width 200 and progress 0.35 give a fill 70 wide.
			fill.Width = _width * _level.progress;
		}
	}
	
	public float width {
		get {
			return _width;
		}
		set {
			if (value == _width) {
				return;
			}
			
			_width = value;
			backing.Width = _width;
			HandleOnStatsChange();
		}
	}
	
	public CharacterLevel level {
		get {
			return _level;
		}
		set {
			if (value == _level) {
				return;
			}
			
			if (_level != null) {
				_level.Updated -= HandleOnStatsChange;
			}
			
			_level = value;
			
			if (_level != null) {
				_level.Updated += HandleOnStatsChange;
				HandleOnStatsChange();
			}
		}
	}
}
