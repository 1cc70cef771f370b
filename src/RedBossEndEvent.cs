/*
 * Plays the ending of the Red boss fight. It finds the boss by name, stops its animation, fades
 * the music and flashes the screen twice. The boss's death then plays while a white overlay fades
 * in over the same length and sound effects fade out. After a full-screen movie, it finishes the
 * active level, unlocks the listed levels and loads scene index 1.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;
using UnityEngine;

/// <summary>
/// Plays the post-battle event for the Red boss fight.
/// </summary>
public class RedBossEndEvent : BattleEvent
{
	public List<string> unlockLevels;

	/// <summary>
	/// The battle controller.
	/// </summary>
	private BattleController _controller;

	/// <summary>
	/// The player character (Steven).
	/// </summary>
	private PlayerCharacter _steven;

	/// <summary>
	/// The boss who was defeated.
	/// </summary>
	private BattleCharacter _redBoss;
	
	/// <summary>
	/// The video manager.
	/// </summary>
	private MediaPlayerCtrl videoManager;
	/// <summary>
	/// Whether the ending screen video has ended.
	/// </summary>
	private bool videoDone;

	/// <summary>
	/// Plays the Red Boss battle's end event.
	/// </summary>
	public override IEnumerator Play(BattleController controller)
	{
		_controller = controller;

		_steven = GameController.instance.leader;

		_redBoss = _controller.startingEnemies.Find(delegate(BattleCharacter obj) {
			return obj.name.Equals("RedBoss");
		});

		_redBoss.animator.currentAnim.Stop(false);

		GFAudioManager.instance.FadeOut("battle_music", 1.5f);

		yield return new WaitForSeconds(1f);

		GameCamera.instance.screenFlasher.FlashScreen(.25f, Color.white, true);

		yield return new WaitForSeconds(.25f);
		
		GameCamera.instance.screenFlasher.FlashScreen(.25f, Color.white, true);

		yield return new WaitForSeconds(.5f);

		_redBoss.PlayDeath();

		AEAnimationTk2d anim = _redBoss.animator.currentAnim;
		GameCamera.instance.screenFlasher.sprite.color = new Color(1f, 1f, 1f, 0f);
		GameCamera.instance.screenFlasher.sprite.gameObject.SetActive(true);
		GameCamera.instance.screenFlasher.sprite.GetComponent<Renderer>().sortingLayerName = "Tutorial";
		// The overlay's fade lasts as long as the death clip, lastFrame times frameDuration (60
		// frames at 0.05 s gives 3 s). The sound-effect fade ends 0.05 s sooner.
		Tweener tween = HOTween.To(GameCamera.instance.screenFlasher.sprite,
		                   anim.lastFrame * anim.frameDuration, new TweenParms()
		                   .Prop("color", Color.white)
		                   .Ease(EaseType.EaseInSine)
		                   );
		GFAudioManager.instance.FadeOutGroup(GFAudioManager.SFX_GROUP, tween.duration - 0.05f);

		while (anim.currentFrame < anim.lastFrame)
		{
			yield return null;
		}
		
		// Pausing is disabled while the movie plays and for 0.3 s afterwards.
		PauseManager.instance.isEnabled = false;

		Handheld.PlayFullScreenMovie("Videos/SU_ATL_Outro_Animatic.mp4", Color.white, FullScreenMovieControlMode.Hidden, FullScreenMovieScalingMode.AspectFill);

		// Forces the overlay to finish at full white before it is switched to black.
		if (!tween.isComplete)
		{
			tween.Complete();
		}

		GameCamera.instance.screenFlasher.sprite.color = Color.black;
		yield return new WaitForSeconds(.3f);
		PauseManager.instance.isEnabled = true;

		// Restores the sound-effect group volume that the fade lowered, before the level is saved.
		GFAudioManager.instance.SetGroupVolume(GFAudioManager.SFX_GROUP, 1f);
		PlayerGameState.instance.FinishLevel(PlayerGameState.instance.activeLevel, true);
		// Unlock game levels
		int len = unlockLevels.Count;
		for (int i = 0; i < len; i++)
		{
			PlayerGameState.instance.UnlockLevel(unlockLevels[i], true);
		}
		TitleScreenController.addRedLight = true;
		// Loading build index 1 ends this scene, so nothing runs after this call.
		Application.LoadLevel(1);
	}
	
	private void HandleOnVideoEnd()
	{
		videoManager.OnEnd -= HandleOnVideoEnd;
		videoDone = true;
	}
}
