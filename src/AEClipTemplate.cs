/*
 * Serializable settings for one named clip: which animation it plays, how it wraps, and whether it
 * is the default.
 */
using UnityEngine;

public enum AEWrapMode
{
    Once,
    Loop,
    ClampForever
}

[System.Serializable]
public class AEClipTemplate {
	
	public string			name = string.Empty;
	
	public AfterEffectAnimation	anim;
	
	public AEWrapMode		wrapMode;
	
	public bool				defaultClip;
	
	public bool				IsEditMode = false;
}
