using UnityEngine;

/// <summary>
/// One hit of a combo attack: its clip, sounds, the frame that hits, the tap window that chains the
/// next hit, its damage modifier and the camera shake.
/// </summary>
[System.Serializable]
public class TimedAttack {
	public string animationName;
	public AudioClip animationSound;
	public int animationSoundFrame = 0;
	public int hitFrame = 2;
	public AudioClip hitSound;
	public float bonusTime = 1f;
	public float damageModifier = 0f;
	public float shakeTime = 0f;
	public Vector3 shakeIntensity = Vector3.zero;
}
