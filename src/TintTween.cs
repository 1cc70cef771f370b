/*
 * Holds the from and to colors and a duration (0.75 by default) for a tint, plus its running
 * tween.
 */
using UnityEngine;
using Holoville.HOTween;

public class TintTween {
	public Color from;
	public Color to;
	public float time = 0.75f;
	
	public Tweener tween;
    
    public TintTween(Color newFrom, Color newTo, float newTime = 0.75f){
        from = newFrom;
        to = newTo;
        time = newTime;
    }
}
