/*
 * Runs the scripted ending of the Orange boss fight as one long coroutine that the battle
 * controller drives. Play finds the boss and sends a pooled meteor at it. The meteor's Hit event
 * calls HandleMeteorHit, which drops the living gems to 1 HP. Play then alternates dialogue with
 * heals, grants an alexandrite reward and runs an interactive tutorial. In that tutorial, static
 * PlayerActionSelector events fill _selectedCharacter and _selectedAction while the coroutine
 * polls them. The chosen action's effect is then played on the boss, followed by the death
 * sequence. Play sets _controller, orangeBoss and steven, and every helper relies on them, so Play
 * must start first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;
using UnityEngine;

/// <summary>
/// Plays the post-battle event for the Orange boss fight.
/// </summary>
public class OrangeBossEndEvent : BattleEvent
{
	// The first section of dialogue.
	public Conversation part1;
	// The second section of dialogue.
	public Conversation part2;
	// The third section of dialogue.
	public Conversation part3;
	// The heal sound.
	public AudioClip healClip;

	private BattleController _controller;
	// The player character (Steven).
	private PlayerCharacter steven;
	// The boss who was defeated.
	private BattleCharacter orangeBoss;
	// Whether the boss has been hit by the meteor.
	private bool isMeteorHit;

	// The last selected character.
	private PlayerCharacter _selectedCharacter;
	// The last selected action.
	private IAction _selectedAction;
	// The list of instantiated target cursor.
	private List<TargetCursor> cursors = new List<TargetCursor>();

	/// <summary>
	/// Plays the Orange boss end battle event.
	/// </summary>
	/// <param name="controller">Controller.</param>
	public override IEnumerator Play(BattleController controller)
	{
		_controller = controller;

		// The boss is matched by exact GameObject name. Everything after the first wait assumes a
		// match was found.
		int len = controller.startingEnemies.Count;
		for (int i = 0; i < len; i++)
		{
			if (controller.startingEnemies[i].name.Equals("OrangeBoss"))
			{
				orangeBoss = controller.startingEnemies[i];
				break;
			}
		}

		steven = GameController.instance.leader;

		yield return new WaitForSeconds(2f);

		// Speed up the boss's idle and flicker it red.
		orangeBoss.animator.returnToDefault = false;
		orangeBoss.animator.Play("idle_battle", false, true, false);
		// Doubles the idle playback speed for the agitated look.
		orangeBoss.animator.currentAnim.timeScale = 2f;

		// Kills any tween already driving the animator so the new looping tint has sole control of
		// tintColor. The tint starts clear and yoyos to red at alpha 0.25 every 0.5 s, forever (-1
		// loops).
		HOTween.Kill(orangeBoss.animator);
		(orangeBoss.animator as AEAnimationControllerTk2dNew).tintColor = Color.clear;
		HOTween.To(orangeBoss.animator, 0.5f, new TweenParms()
		           .Prop("tintColor", new Color(1f, 0f, 0f, 0.25f))
		           .Ease(EaseType.EaseInOutSine)
		           .Loops(-1, LoopType.Yoyo)
		           );

		yield return new WaitForSeconds(0.5f);

		// Starts the intro at frame 130. The shake waits for frame 200, and the idle waits for the
		// clip to end.
		orangeBoss.animator.PlayFromFrame("intro", 130, true);	// Play the intro until the end

		AEAnimationTk2d anim = orangeBoss.animator.currentAnim;
		while (anim.currentFrame < 200)
		{
			yield return null;
		}
		
		// Screen shake
		GameCamera.instance.screenShaker.StartShaking(new Vector3(10f, 10f, 0f), true);
		GameCamera.instance.screenShaker.intensityDecay = 0.98f;

		while (anim.isPlaying)
		{
			yield return null;
		}

		orangeBoss.animator.Play("idle_battle", false, true, false);

		// Show the meteor
		isMeteorHit = false;
		// isMeteorHit is cleared before the meteor is spawned. Hit is subscribed before the object
		// is activated so an early hit cannot be missed. Equal min and max scale pin the meteor's
		// size at 3.
		OrangeBossMeteor meteor;
		// Get the OrangeBossMeteor object from the pool.
		meteor = ObjectPool.instance.GetObjectByComponent<OrangeBossMeteor>("OrangeBossMeteor", false);
		// The meteor's character is Garnet's battle character, not the boss.
		meteor.character = controller.GetPlayerCharacter(Character.Garnet).battleChar;
		meteor.minScale = 3f;
		meteor.maxScale = 3f;
		meteor.speed = 1000f;
		meteor.Hit += HandleMeteorHit;
		meteor.gameObject.SetActive(true);
		
		while (!isMeteorHit)
		{
			yield return null;
		}

		yield return new WaitForSeconds(2.5f);

		// Play the post-fight dialogue from Part 1
		yield return _controller.StartCoroutine(DialogueTree.Play(part1));

		// Heal the player characters
		steven.animator.Play("heal", true, true, false);
		anim = steven.animator.currentAnim;
		// The heal sound and the healing wait for frame 18 of the leader's heal animation so they
		// line up with its gesture.
		while (anim.currentFrame < 18)
		{
			yield return null;
		}
		// Heal sound
		GFAudioManager.instance.PlayClip(healClip, 1f, false, 0f, 128, GFAudioManager.SFX_GROUP);
		CoroutineJoin join = new CoroutineJoin();
		len = _controller.players.Count;
		// Player loops start at index 1 and skip players[0]. Each gem is cast to GemBC and revived
		// or healed in parallel through CoroutineJoin. Play waits for all of them before letting
		// the heal animation finish.
		for (int i = 1; i < len; i++)
		{
			join.Add(ReviveAndHeal(_controller.players[i] as GemBC));
		}
		yield return _controller.StartCoroutine(join.Start(_controller));

		while (anim.isPlaying)
		{
			yield return null;
		}

		// Play the post-fight dialogue from Part 2
		yield return _controller.StartCoroutine(DialogueTree.Play(part2));

		// Fully heal the players.
		steven.animator.Play("heal", true, true, false);
		anim = steven.animator.currentAnim;
		while (anim.currentFrame < 18)
		{
			yield return null;
		}
		// Heal sound
		GFAudioManager.instance.PlayClip(healClip, 1f, false, 0f, 128, GFAudioManager.SFX_GROUP);
		len = _controller.players.Count;
		for (int i = 1; i < len; i++)
		{
			// Passes -1 instead of an amount to each gem from index 1.
			_controller.players[i].Heal(-1);
		}
		while (anim.isPlaying)
		{
			yield return null;
		}

		// Play the post-fight dialogue from Part 3
		yield return _controller.StartCoroutine(DialogueTree.Play(part3));

		// Unlock the alexandrites.
		len = _controller.players.Count;
		for (int i = 1; i < len; i++)
		{
			// Looks up the "alexandrite" misc reward in each gem's own level table and adds it to
			// that gem's level.
			_controller.players[i].level.AddMiscReward(_controller.players[i].level.levelTable.GetMiscReward("alexandrite"));
		}

		// Play the alexandrite tutorial
		yield return _controller.StartCoroutine(PlayAlexandriteTutorial());

		// Play the alexandrite fusion action effect
		ActionEffect effect = ObjectPool.instance.GetObjectByComponent<ActionEffect>(_selectedAction.effect.name, false);
		// If no pooled effect is found, the error is logged and the event goes straight to the
		// death sequence.
		if (effect == null)
		{
			Debug.LogError("Unable to retrieve ActionEffect object");
		}
		else
		{
			effect.gameObject.SetActive(true);
			yield return _controller.StartCoroutine(PlayPlayerActionEffect(effect, _controller.players[1], new List<BattleCharacter>{orangeBoss}, _selectedAction));
		}

		// Play the death sequence.
		yield return _controller.StartCoroutine(PlayDeathSequence());
	}

	// Handles the meteor hit.
	private void HandleMeteorHit(BattleCharacter character)
	{
		// Sets each living gem from index 1 to exactly 1 HP by dealing its current HP minus one
		// (40 HP takes 39 damage). It also clears status effects and returns the gem to idle.
		// Fallen gems are left alone. The flag is set last, which releases Play's wait loop.
		GameCamera.instance.screenFlasher.FlashScreen(2f, true);

		// Heavy screen shake
		GameCamera.instance.screenShaker.StartShaking(new Vector3(8f, 8f, 0f), true);
		GameCamera.instance.screenShaker.intensityDecay = 0.95f;

		// All living gems go to 1 HP and lose their status effects.
		int len = _controller.players.Count;
		for (int i = 1; i < len; i++)
		{
			if (!_controller.players[i].stats.isDead)
			{
				_controller.players[i].DoDamage(new DamageResult(_controller.players[i].stats.hitPoints - 1, false), false);
				_controller.players[i].PlayIdle(true);
				_controller.players[i].RemoveAllStatusEffects();
			}
		}

		isMeteorHit = true;
	}

	// Heals and revives the specified gem.
	private IEnumerator ReviveAndHeal(GemBC gem)
	{
		if (gem.properties.isFallen)
		{
			bool isRevived = false;
			// The anonymous handler flips the captured local flag. It then clears the revive
			// listeners so the handler cannot fire again on a later revive.
			gem.ReviveComplete += delegate(GemBC obj) {
				isRevived = true;
				obj.RemoveReviveCompleteListeners();
			};
			gem.PlayRevive();

			while (!isRevived)
			{
				yield return null;
			}

			gem.properties.isFallen = false;
			gem.properties.isTargetable = true;
		}

		// Every gem, fallen or not, gets half its calculated HP rounded down (45 gives 22) on top
		// of its current HP.
		gem.Heal(Mathf.FloorToInt(gem.stats.calculatedHitPoints * 0.5f));
		gem.animator.PlayDefault(true);
	}
	
	// Plays the action effect on the specified character with the specified targets.
	protected virtual IEnumerator PlayPlayerActionEffect(ActionEffect effect, BattleCharacter caster, List<BattleCharacter> targets, IAction action)
	{
		effect.Init(caster, targets, _controller, action);
		// Hides damage numbers while the effect plays and restores them afterwards. The effect is
		// then returned to the pool.
		BattleHelper.showDamagePoints = false;
		
		yield return _controller.StartCoroutine(effect.Play());
		
		BattleHelper.showDamagePoints = true;
		effect.Done();
		ObjectPool.PoolObject2(effect.gameObject, false);
	}

	// Plays the Alexandrite tutorial.
	private IEnumerator PlayAlexandriteTutorial()
	{
		// Locks the battle UI so the player can only tap a gem and then choose Alexandrite Fusion.
		// The boss health bar stays hidden until PlayDeathSequence re-enables it.
		GameCamera.instance.screenTouch.enabled = false;
		PlayerActionSelector.canDeselect = false;
		ActionSelector.ignoreStarCost = true;
		orangeBoss.healthBar.healthBar.isEnabled = false;
		steven.battleChar.uiItemEnabled = false;
		GUILabelManager.instance.ShowLabel(Language.Get("TAP_ONE_GEM", "TUTORIALS"),
		                                   TextAnchor.LowerCenter,
		                                   new Vector3(0, 10f, 0),
		                                   -1f,
		                                   false,
		                                   "UI",
		                                   "GUI"
		                                   );
		// Show target cursors
		cursors = new List<TargetCursor>();
		int len = _controller.players.Count;
		for (int i = 1; i < len; i++)
		{
			BattleCharacter character = _controller.players[i];

			// Display an arrow above each character
			TargetCursor cursor = ObjectPool.instance.GetObjectForType("TargetCursor", false, Vector3.zero, true).GetComponent<TargetCursor>();
			cursor.transform.position = character.top;
			cursor.transform.parent = character.transform;
			
			cursors.Add(cursor);
		}
		// Both static handlers are subscribed before the selector is enabled so the first tap is
		// caught.
		PlayerActionSelector.ActionSelected += HandleActionSelected;
		PlayerActionSelector.CharacterSelected += HandleCharacterSelected;
		PlayerActionSelector.isEnabled = true;

		while (_selectedCharacter == null)
		{
			yield return null;
		}

		// The button is found by display name. Its star cost is hidden, and its use count is reset
		// to 0 so the action can be chosen.
		ActionButton button = PlayerActionSelector.GetActionButtonByName("Alexandrite Fusion");
		button.starCost.gameObject.SetActive(false);
		BattleController.instance.actionUseCounts[button.action] = 0;

		// Remove target cursors
		len = cursors.Count;
		for (int i = 0; i < len; i++)
		{
			ObjectPool.PoolObject2(cursors[i].gameObject, false);
		}
		cursors.Clear();

		GUILabelManager.instance.ShowLabel(Language.Get("TAP_TO_FUSE", "TUTORIALS"),
		                                   TextAnchor.LowerCenter,
		                                   new Vector3(0, 10f, 0),
		                                   -1f,
		                                   true,
		                                   "UI",
		                                   "GUI"
		                                   );
		GUILabelManager.instance.ShowGameHand(TutorialHandType.Point,
		                                      new Vector3(70f, 0f, 0f),
		                                      button.transform,
		                                      TutorialHandDirection.Left,
		                                      1f,
		                                      "Tutorial"
		                                      );
		// Polls until HandleActionSelected stores the fusion action. Afterwards, the flags changed
		// at the start of the tutorial are restored.
		while (_selectedAction == null)
		{
			yield return null;
		}

		PlayerActionSelector.canDeselect = true;
		PlayerActionSelector.ForceClose();
		PlayerActionSelector.isEnabled = false;
		GUILabelManager.instance.RemoveLabel(TextAnchor.LowerCenter);
		GUILabelManager.instance.RemoveGameHand();
		GameCamera.instance.screenTouch.enabled = true;
		ActionSelector.ignoreStarCost = false;
	}
	
	// Handles the action selected by the player.
	private void HandleActionSelected(PlayerCharacter character, IAction action)
	{
		// Any other action is ignored and the handler stays subscribed. It unsubscribes only after
		// a match.
		if (action.actionName.Equals("Alexandrite Fusion"))
		{
			PlayerActionSelector.ActionSelected -= HandleActionSelected;
			_selectedAction = action;
		}
	}
	
	// Handles the character selected by the player.
	private void HandleCharacterSelected(PlayerCharacter character)
	{
		// Unsubscribes on the first selection so later taps cannot overwrite _selectedCharacter.
		// It then disables the UI items of all players, including index 0, until the end of
		// PlayDeathSequence.
		PlayerActionSelector.CharacterSelected -= HandleCharacterSelected;
		_selectedCharacter = character;
		
		// Deselect all characters.
		int len = _controller.players.Count;
		for (int i = 0; i < len; i++)
		{
			_controller.players[i].uiItemEnabled = false;
		}
	}

	// Plays the death sequence after the Alexandrite tutorial.
	private IEnumerator PlayDeathSequence()
	{
		// Freezes the boss, flashes twice, then has the leader raise the prism. The hold clip is
		// queued behind the intro, so the wait ends once the intro finishes.
		orangeBoss.animator.currentAnim.Stop(false);
		yield return new WaitForSeconds(1f);

		GameCamera.instance.screenFlasher.FlashScreen(.25f, true);

		yield return new WaitForSeconds(.25f);
		
		GameCamera.instance.screenFlasher.FlashScreen(.25f, true);
		
		yield return new WaitForSeconds(.5f);
		
		// Display the prism
		steven.animator.Play("itemCollect_intro", true, true, false);
		steven.animator.AddToQueue("itemCollect_hold", true, true);
		AEAnimationTk2d anim = steven.animator.currentAnim;
		
		while (anim.isPlaying)
		{
			yield return null;
		}
		
		// Item collect prism
		tk2dSprite prismSprite = ObjectPool.instance.GetObjectByComponent<tk2dSprite>("GameSpriteSprite", false);
		// The prism sprite is placed 56 units above the leader on the Effects sorting layer.
		prismSprite.transform.position = steven.transform.position + new Vector3(0f, 56f, 0f);
		prismSprite.SetSprite("item_prism");
		prismSprite.GetComponent<Renderer>().sortingLayerName = "Effects";
		prismSprite.gameObject.SetActive(true);
		
		// Screen shake
		GameCamera.instance.screenShaker.StartShaking(new Vector3(0.1f, 0.1f, 0f), true);
		// Grows the shake from 0.1 to 2 over one second while the boss dies.
		HOTween.To(GameCamera.instance.screenShaker, 1f, new TweenParms()
		           .Prop("positionIntensity", new Vector3(2f, 2f, 0f))
		           );
		
		orangeBoss.PlayDeath();
		BossDeathParticles deathParticles = ObjectPool
			.instance.GetObjectByComponent<BossDeathParticles>(orangeBoss.effects.deathParticlePrefab.name, false);
		deathParticles.transform.position = orangeBoss.center;
		deathParticles.gameObject.SetActive(true);
		// The particles are given the prism's object, and the coroutine later waits for the
		// particle object to deactivate itself.
		_controller.StartCoroutine(deathParticles.Play(prismSprite.gameObject, 0.05f, 6f));
		
		anim = orangeBoss.animator.currentAnim;
		
		while (anim.isPlaying)
		{
			yield return null;
		}
		
		orangeBoss.healthBar.healthBar.isEnabled = true;
		
		// Heavy screen shake
		GameCamera.instance.screenShaker.StartShaking(new Vector3(6f, 6f, 0f), true);
		HOTween.To(GameCamera.instance.screenShaker, 1f, new TweenParms()
		           .Prop("positionIntensity", new Vector3(1f, 1f, 0f))
		           );
		
		while (deathParticles.gameObject.activeSelf)
		{
			yield return null;
		}
		
		GameCamera.instance.screenShaker.StopShake();
		
		yield return new WaitForSeconds(.5f);
		
		// Remove the prism sprite.
		ObjectPool.PoolObject2(prismSprite.gameObject, false);
		
		// Steven's outro animation
		steven.animator.Play("itemCollect_outro", true, true, false);
		
		anim = steven.animator.currentAnim;
		
		while (anim.isPlaying)
		{
			yield return null;
		}
		
		steven.animator.PlayDefault(true);

		// Re-enables every player's UI item, which HandleCharacterSelected had disabled.
		int len = _controller.players.Count;
		for (int i = 0; i < len; i++)
		{
			_controller.players[i].uiItemEnabled = true;
		}
	}
}
