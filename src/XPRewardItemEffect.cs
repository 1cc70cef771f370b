/*
 * Grants experience to a gem. Out of battle the sprite flies to the target, a pooled GemGUI panel
 * slides in, XP is added and each level gained plays a pooled level-up effect with a tint fade on
 * the character, then the panel slides out and is pooled. In battle nothing extra happens. Either
 * way the backpack closes next, and a popup follows when the level passes the last rewarded level.
 * Init must run before Play.
 */
using UnityEngine;
using System.Collections;
using Holoville.HOTween;
using System.Collections.Generic;
using I2.Loc;

public class XPRewardItemEffect :ItemActionEffect
{
	public int xpAmount = -1;
	private BattleCharacter _target;
	private GemGUI _gemGUI;

	public override void Init(BattleCharacter caster, List<BattleCharacter> targets, BattleController battleController, IAction action)
	{
		base.Init(caster, targets, battleController, action);
		// Only the first target receives XP, so the list must not be empty.
		_target = targets[0];
	}
	
	public override IEnumerator Play()
	{
		yield return StartCoroutine(base.Play());

		// In battle nothing runs here, leaving only base.Play and the backpack closing.
		yield return StartCoroutine(_battleController == null ? PlayOutOfBattle() : PlayInBattle());		
		
		yield return StartCoroutine(CloseBackpack());
		
		// Checked after the backpack closes; the popup is awaited and then returned to the pool.
		if(_target.level.data.lastRewardLevel < _target.level.level)
		{
			var popup = ObjectPool.instance.GetObjectByComponent<LevelUpPopup>("LevelUp_Menu", false);
			popup.transform.parent = GUICamera.instance.anchorMiddleCenter;
			popup.transform.localPosition = new Vector3(0, 0, -150);
			yield return StartCoroutine(popup.Show(_target.GetComponent<PlayerCharacter>()));		
			ObjectPool.PoolObject2(popup.gameObject, false);
		}
	}
	
	private IEnumerator PlayInBattle()
	{
		yield break;
	}
	
	private IEnumerator PlayOutOfBattle()
	{
		Tweener tween = HOTween.To(itemSprite.transform, 0.5f,
			new TweenParms()
			.Prop("position", _target.center)
			.Ease(EaseType.EaseInSine)
		);

		yield return StartCoroutine(tween.WaitForCompletion());

		itemSprite.gameObject.SetActive(false);

		// The target is cast to GemBC for its voice lines, so it must be one.
		List<string> sounds = (_target as GemBC).givenItemSounds;
		GFAudioManager.instance.PlayClipFromResources("Audio/SFX/" + (sounds[Random.Range(0, sounds.Count)]), GFAudioManager.SFX_GROUP, "");

		_gemGUI = ObjectPool.instance.GetObjectByComponent<GemGUI>("GemGUI", false);
		_gemGUI.playerCharacter = _target.GetComponent<PlayerCharacter>();

		if(_gemGUI != null)
		{
			_gemGUI.transform.parent = GUICamera.instance.anchorUpperCenter;
			_gemGUI.transform.localPosition = new Vector3(0, -25, 0);
			_gemGUI.gameObject.SetActive(true);
			
			Sequence seq = new Sequence();
			// From with a relative offset: the panel starts 60 units above (0, -25, 0) and eases
			// down into place.
			seq.Insert(0, HOTween.From(_gemGUI.transform, 0.35f, 
				new TweenParms()
				.Prop("localPosition", new Vector3(0, 60, 0), true)
				.Ease(EaseType.EaseOutBack)
			));
			seq.Play();

			yield return StartCoroutine(seq.WaitForCompletion());
			
			// Subscribed only around AddXP so level-ups from other sources skip this effect;
			// several levels in one call start several effects at once.
			_target.level.Leveled += HandleLeveled;
			if(xpAmount == -1)
			{
				// -1 adds the difference between xpToNextLevel and xp.
				_target.level.AddXP(_target.level.xpToNextLevel - _target.level.xp);
			}
			else
			{
				_target.level.AddXP(xpAmount);
			}
			_target.level.Leveled -= HandleLeveled;

			yield return new WaitForSeconds(1.5f);
			
			seq = new Sequence();
			// Slides back up the same 60 units before the panel is cleared and pooled.
			seq.Insert(0, HOTween.To(_gemGUI.transform, 0.35f, 
				new TweenParms()
				.Prop("localPosition", new Vector3(0, 60, 0), true) 
				.Ease(EaseType.EaseInBack)
			));
			seq.Play();
			
			yield return StartCoroutine(seq.WaitForCompletion());
			
			_gemGUI.playerCharacter = null;
			ObjectPool.PoolObject2(_gemGUI.gameObject, false);
		}
	}
	
	protected void HandleLeveled(BattleCharacter battleCharacter, int level)
	{
		StartCoroutine(PlayLevelUpEffect(battleCharacter));
	}
	
	private IEnumerator PlayLevelUpEffect(BattleCharacter battleCharacter)
	{
		var levelUpFx = ObjectPool.instance.GetObjectByComponent<LevelUpFX>("Character_LevelUp", false);
		
		levelUpFx.transform.position = battleCharacter.transform.position;
		// One behind the character so the glow draws beneath it.
		levelUpFx.baseGlow.SortingOrder = battleCharacter.animator.sortingOrder - 1;
		levelUpFx.aeAnimation.SortingOrder = battleCharacter.animator.sortingOrder - 1;
		levelUpFx.aeAnimation.gameObject.SetActive(true);
		levelUpFx.gameObject.SetActive(true);
		
		levelUpFx.animator.Play("CharacterLevelUp");
		levelUpFx.aeAnimation.GoToAndPlay(0);
		
		// Stops an earlier level-up sound still playing, so only one plays under that id.
		if(GFAudioManager.instance.IsPlaying("levelUpSound"))
		{
			GFAudioManager.instance.StopById("levelUpSound");
		}
		
		GFAudioManager.instance.PlayClip(levelUpFx.levelUpSound, "levelUpSound", 1, false, 0, 128, GFAudioManager.SFX_GROUP);
		
		// Waits for frame 3 so the tint starts in step with the effect animation.
		while(levelUpFx.aeAnimation.currentFrame < 3)
		{
			yield return null;
		}
		
		((battleCharacter.animator as AEAnimationControllerTk2dNew) as AEAnimationControllerTk2dNew).tintColor = new Color(25/255.0f, 220/255.0f, 255/255.0f, 0);
		// The tint fades in over 7 frame durations, holds until frame 40, then fades out over 10.
		float duration = levelUpFx.aeAnimation.frameDuration * 7;
		HOTween.To(((battleCharacter.animator as AEAnimationControllerTk2dNew) as AEAnimationControllerTk2dNew), duration, 
			new TweenParms()
			.Prop("tintColor", new Color(25/255.0f, 220/255.0f, 255/255.0f, 1))
			.Ease(EaseType.Linear)
		);

		while(levelUpFx.aeAnimation.currentFrame < 40)
		{
			yield return null;
		}
		
		duration = levelUpFx.aeAnimation.frameDuration * 10;
		Tweener tween = HOTween.To(((battleCharacter.animator as AEAnimationControllerTk2dNew) as AEAnimationControllerTk2dNew), duration, 
			new TweenParms()
			.Prop("tintColor", new Color(25/255.0f, 220/255.0f, 255/255.0f, 0))
			.Ease(EaseType.Linear)
		);
		
		// Once the fade-out ends, the character's original material is restored.
		yield return StartCoroutine(tween.WaitForCompletion());
		
		((battleCharacter.animator as AEAnimationControllerTk2dNew) as AEAnimationControllerTk2dNew).UseOriginalMaterial();
		
		while(levelUpFx.animator.isPlaying || levelUpFx.aeAnimation.isPlaying)
		{
			yield return null;
		}
		
		ObjectPool.PoolObject2(levelUpFx.gameObject, false);
	}
}
