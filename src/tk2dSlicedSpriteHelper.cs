/*
 * Sets a sliced sprite's width: above minWidth it resizes the dimensions, and below it the
 * dimensions stay at minWidth and the x scale shrinks instead.
 */
using UnityEngine;
public class tk2dSlicedSpriteHelper : MonoBehaviour {
	public tk2dSlicedSprite slicedSprite;
	public float minWidth;
	float _width;
	void Awake(){
		if(slicedSprite == null){
			slicedSprite = GetComponent<tk2dSlicedSprite>();
		}
		// The cached width starts at the sprite's own width.
		_width = slicedSprite.dimensions.x;
	}
	public float Width{
		get{
			return _width;
		}
		set{
			if(value == _width){
				return;
			}
			_width = value;
			Vector2 dim = slicedSprite.dimensions;
			Vector3 scale = slicedSprite.scale;
			// For example, minWidth 40 and Width 20 give dimensions.x 40 and scale.x 0.5.
			if(_width < minWidth){
				dim.x = minWidth;
				slicedSprite.dimensions = dim;
				scale.x = _width / minWidth;
				slicedSprite.scale = scale;
			}
			else{
				scale.x = 1;
				slicedSprite.scale = scale;
				dim.x = _width;
				slicedSprite.dimensions = dim;
			}
		}
	}
}
