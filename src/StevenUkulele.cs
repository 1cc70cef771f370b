using UnityEngine;
using System.Collections;

/// <summary>
/// Steven plays a song on his ukulele; at castFrame of the clip the song works on the targets
/// (ApplySong, given by each song).
/// </summary>
public abstract class StevenUkulele : ActionEffect {
	public int castFrame = 20;
	public AudioClip songSound;
	public float songSoundDelay;

	public override IEnumerator Play() {
		StartCoroutine(base.Play());

		_caster.animator.Play("ukulele", false, true, false);
		AEAnimationTk2d anim = _caster.animator.currentAnim;
		GFAudioManager.instance.PlayClip(songSound, 1f, false, songSoundDelay, 128, GFAudioManager.SFX_GROUP);

		while(anim.isPlaying && anim.currentFrame < castFrame) {
			yield return null;
		}
		ApplySong();

		while(anim.isPlaying) {
			yield return null;
		}
	}

	protected abstract void ApplySong();
}
