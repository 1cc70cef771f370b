/*
 * Battle state objects that the BattleController enters one at a time. Each Enter stores the
 * controller, does its step (often as a coroutine run on the controller) and passes control on
 * with ChangeState or CheckForBattleComplete. The preparing states move the party into formation
 * and wake both sides before StartRound. EndTurnState sets the enemyTurnComplete and
 * playerTurnComplete flags, using enemyFirst to choose who acts next, and ends the round once both
 * flags are set. The Red Boss variants wrap the select-action and end-turn states with scripted
 * dialogue once the boss falls to a hit-point threshold. Victory, Loss and Escape fade the music
 * and close the battle.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class EndRoundState : IBattleState {
	protected BattleController _controller;
	
	/// <summary>
	/// The change to StartRound is requested before OnRoundEnded is raised, so handlers of that
	/// event run after the new round has been asked for.
	/// </summary>
	public virtual void Enter (BattleController controller, params object[] args) {
		_controller = controller;
		controller.ChangeState(BattleState.StartRound);
		_controller.OnRoundEnded();
	}
	
	public virtual void Exit () {}
	
	public BattleState type { get { return BattleState.EndRound; } }
}

public class EndTurnState : IBattleState {
	protected BattleController _controller;
	
	/// <summary>
	/// Example with enemyFirst false: on the first entry neither flag is set, so playerTurnComplete
	/// becomes true, the defend banner shows and the enemy turn starts. On the next entry
	/// playerTurnComplete is already set, so the enemy is marked done and the round ends with no
	/// banner. With enemyFirst true the same happens with the roles swapped and the attack banner.
	/// </summary>
	public virtual void Enter (BattleController controller, params object[] args) {
		_controller = controller;

		AEAnimationTk2dNew flyAway = null;
		
		BattleState nextState;
		
		if(controller.enemyFirst) {
			if(controller.enemyTurnComplete) {
				controller.playerTurnComplete = true;
				nextState = BattleState.EndRound;
				controller.OnPlayerTurnEnded();
			} else {
				string text = "AttackText";
				// Every language other than English uses the localized banner prefab.
				if(Language.CurrentLanguage() != LanguageCode.EN) {
					text = "AttackText_Localized";
				}
				flyAway = ObjectPool.instance.GetObjectByComponent<AEAnimationTk2dNew>(text);
				controller.enemyTurnComplete = true;
				nextState = BattleState.SelectingAction;
				controller.OnEnemyTurnEnded();
			}
		} else {
			if(controller.playerTurnComplete) {
				controller.enemyTurnComplete = true;
				nextState = BattleState.EndRound;
				controller.OnEnemyTurnEnded();
			} else {
				string text = "DefendText";
				if(Language.CurrentLanguage() != LanguageCode.EN) {
					text = "DefendText_Localized";
				}
				flyAway = ObjectPool.instance.GetObjectByComponent<AEAnimationTk2dNew>(text);
				controller.playerTurnComplete = true;
				nextState = BattleState.WaitingForEnemyTurn;
				controller.OnPlayerTurnEnded();
			}
		}
		
		// flyAway is only set when one side hands over to the other in mid-round; at round end no
		// banner is shown.
		if(flyAway != null) {
			flyAway.transform.parent = GUICamera.instance.anchorUpperCenter;
			flyAway.transform.localPosition = new Vector3(0,-200,-125);
			// When enemies stand on the west, the banner plays in reverse, so it starts near its
			// end (0.9) instead of at 0.
			flyAway.PlayBackwards = _controller.encounter.enemySide==Direction.West;
			flyAway.gameObject.SetActive(true);
			flyAway.GoToAndPlay(flyAway.PlayBackwards ? 0.9f : 0);
		}

		// The next state is requested before OnTurnEnded is raised.
		controller.ChangeState(nextState);
		_controller.OnTurnEnded();
	}
	
	public virtual void Exit() {}
	
	public BattleState type { get { return BattleState.EndTurn; } }
}

public class EscapeState : IBattleState {
	protected BattleController _controller;
	/// <summary>
	/// Used for the music fade and for each of the two screen fades, so the whole sequence takes
	/// about twice this long.
	/// </summary>
	public float fadeTime = 1.5f;
	public virtual void Enter (BattleController controller, params object[] args) {
		_controller = controller;
		_controller.StartCoroutine(PlaySequence());
	}

	/// <summary>
	/// Fades the screen to black, takes the standing party members out of battle while the screen
	/// is dark, starts CleanUp, then fades back in.
	/// </summary>
	protected virtual IEnumerator PlaySequence () {
		
		GUICamera.instance.battleGUI.Hide();
		GFAudioManager.instance.FadeOut("battle_music", fadeTime);
		// The flasher is made clear before it is activated, so it does not show its previous
		// colour for a frame.
		GameCamera.instance.screenFlasher.sprite.color = Color.clear;	
		GameCamera.instance.screenFlasher.sprite.gameObject.SetActive(true);	
		Holoville.HOTween.Tweener fade = Holoville.HOTween.HOTween.To(GameCamera.instance.screenFlasher.sprite, fadeTime, new Holoville.HOTween.TweenParms().Prop("color", Color.black).Ease(Holoville.HOTween.EaseType.Linear));
		yield return _controller.StartCoroutine(fade.WaitForCompletion());
		int len = _controller.party.Count;
		for(int i = 0; i < len; i++) {
			// Fallen members are left as they are; only those still standing return to idle and
			// turn around.
			if(!_controller.party[i].battleChar.properties.isFallen) {
				_controller.party[i].battleChar.inBattle = false;
				_controller.party[i].battleChar.animator.defaultClip = _controller.party[i].animator.GetClipByName("idle");
				_controller.party[i].battleChar.PlayIdle(true);
				_controller.party[i].battleChar.direction.TurnAround();
			}
		}
		// CleanUp is started but not awaited, so it runs while the screen fades back in.
		_controller.StartCoroutine( _controller.CleanUp() );

		fade = Holoville.HOTween.HOTween.To(GameCamera.instance.screenFlasher.sprite, fadeTime, new Holoville.HOTween.TweenParms().Prop("color", Color.clear).Ease(Holoville.HOTween.EaseType.Linear));
		yield return _controller.StartCoroutine(fade.WaitForCompletion());
		// The flasher is switched off only once it has become fully clear again.
		GameCamera.instance.screenFlasher.sprite.gameObject.SetActive(false);
	}

	public virtual void Exit () {}
	
	public BattleState type { get { return BattleState.Escape; } }
}

public class LossState : IBattleState {
	protected BattleController _controller;

	public virtual void Enter (BattleController controller, params object[] args) {
		_controller = controller;
		_controller.StartCoroutine(PlaySequence());
	}

	/// <summary>
	/// The wait matches the 2-second music fade, so the game-over screen appears as the music ends.
	/// </summary>
	protected virtual IEnumerator PlaySequence() {
		GFAudioManager.instance.FadeOut("battle_music", 2f);
		yield return new WaitForSeconds(2);
		GUICamera.instance.gameOverScreen.Show();
	}

	public virtual void Exit () {}

	public BattleState type { get { return BattleState.Loss; } }
}


public class PreparingForAmbushState : IBattleState {
	protected BattleController _controller;
	/// <summary>
	/// The pooled ambush banner; it is returned to the pool before the enemies fade in.
	/// </summary>
	protected Animator _ambushText;
	
	/// <summary>
	/// The ambush variant of PreparingForBattleState: enemies fade in one by one before the party
	/// runs into formation.
	/// </summary>
	public virtual void Enter (BattleController controller, params object[] args) {
		_controller = controller;

		if(_controller.encounter.playBattleStartSound) {
			// The start sound goes to the SFX group here, whereas PreparingForBattleState plays it
			// in the music group.
			GFAudioManager.instance.PlayClip(_controller.defaultBattleStart,1,false,0,128,GFAudioManager.SFX_GROUP);
		}

		// listeners
		for(int j = _controller.enemies.Count, i = 0; i < j; ++i) {
			// Each enemy's death events are routed to the controller for the rest of the battle.
			_controller.enemies[i].Death += _controller.HandleEnemyDeath;
			_controller.enemies[i].DeathComplete += _controller.HandleEnemyDeathComplete;
		}
		
		_controller.StartCoroutine( MoveIntoFormation() );
	}
	
	private IEnumerator MoveIntoFormation () {
		// The banner stays up for one second before the music starts and the banner goes back to
		// the pool.
		_ambushText = ObjectPool.instance.GetObjectByComponent<Animator>("AmbushText");
		_ambushText.transform.parent = GUICamera.instance.anchorMiddleCenter;
		_ambushText.transform.localPosition = Vector3.zero;
		_ambushText.gameObject.SetActive(true);

		yield return new WaitForSeconds(1);
		if(_controller.encounter.playBattleMusic) {
			if(_controller.encounter.battleMusic != null) {
				GFAudioManager.instance.PlayClip(_controller.encounter.battleMusic, "battle_music", 1, true, 0.5f, 0, GFAudioManager.MUSIC_GROUP);
			} else {
				GFAudioManager.instance.PlayClip(_controller.defaultMusic, "battle_music", 1, true, 0.5f, 0, GFAudioManager.MUSIC_GROUP);
			}
		}
		ObjectPool.PoolObject2(_ambushText.gameObject);

		Holoville.HOTween.Sequence seq = new Holoville.HOTween.Sequence();
		// Staggers the enemies: enemy i fades in from 0.5 + 0.5i seconds over 1 second, and its
		// white tint fades 1 second later over 1.5 seconds. With three enemies the last tint fade
		// ends at 1.5 + 1 + 1.5 = 4 seconds into the sequence.
		float delay = 0.5f;

		int len = _controller.enemies.Count;
		for(int i = 0; i < len; i++) {
			BattleCharacter enemy = _controller.enemies[i];
			
			enemy.gameObject.SetActive(true);
			
			// A random start frame keeps the enemies' idle animations out of step with each other.
			enemy.animator.PlayFromFrame(enemy.animator.defaultClip.name,UnityEngine.Random.Range(0,enemy.animator.defaultClip.anim.lastFrame), true);
			
			ObjectPool.instance.GetObjectForType("Ambush_Particles",false,enemy.center);
			
			((AEAnimationControllerTk2dNew)enemy.animator).tintColor = Color.white;
			((AEAnimationControllerTk2dNew)enemy.animator).currentAnim.color = new Color(1,1,1,0);
			
			// The sprite starts fully transparent with a white tint; this tween makes it opaque,
			// and the next one fades the tint away.
			seq.Insert(delay,
				Holoville.HOTween.HOTween.To(enemy.animator.currentAnim,1,
					new Holoville.HOTween.TweenParms()
					.Prop("color",Color.white)
					.Ease(Holoville.HOTween.EaseType.EaseOutSine)
					)
				);
			
			seq.Insert(delay + 1,
				Holoville.HOTween.HOTween.To(enemy.animator,1.5f,
					new Holoville.HOTween.TweenParms()
					.Prop("tintColor",new Color(1,1,1,0))
					.Ease(Holoville.HOTween.EaseType.EaseInSine)
					)
				);
			
			delay += 0.5f;
		}
		
		seq.Play();
		
		yield return new WaitForSeconds(1);

		// The leader stops 180 units from the room centre on the side away from the enemies and 45
		// units below it; with enemies to the east the x offset is -180.
		Vector3 leaderPosition = GameController.instance.curRoom.transform.position + new Vector3(_controller.encounter.enemySide == Direction.East ? -180 : 180 , -45,0);
		// Formation offsets are mirrored on x when the enemies are to the west, so the party
		// always forms up facing them.
		Vector3 offsetModifier = Vector3.one;
		if(_controller.encounter.enemySide == Direction.West) {
			offsetModifier.x = -1;
		}
		
		// have the team run into position
		CoroutineJoin joinCoroutine = new CoroutineJoin();
		// players[0] is the leader; member i uses partyFormation.offsets[i-1], so offsets needs at
		// least party.Count - 1 entries.
		joinCoroutine.Add(_controller.players[0].movement.RunTo (leaderPosition, _controller.encounter.enemySide));
		
		len = _controller.party.Count;
		// The loop is bounded by party.Count but indexes players, so players must hold at least
		// that many entries.
		for(int i = 1; i < len; i++) {
			joinCoroutine.Add(_controller.players[i].movement.RunTo(leaderPosition + Vector3.Scale(_controller.partyFormation.offsets[i-1],offsetModifier), _controller.encounter.enemySide));
		}
		
		yield return _controller.StartCoroutine(joinCoroutine.Start(_controller));				// run until everyone has acknowledged they're done


		// The party may arrive before the enemies finish fading in; the GUI waits for both.
		while(!seq.isComplete) {
			yield return null;
		}

		GUICamera.instance.battleGUI.Init(_controller.party);
		// The ambush variant also fills in the per-round star count that the normal variant leaves
		// alone.
		GUICamera.instance.battleGUI.stevenGUI.starCountText.text = _controller.starsPerRound.ToString();
		GUICamera.instance.battleGUI.stevenGUI.starCountText.Commit();
		GUICamera.instance.battleGUI.Reveal();
		
		bool isPartyDrawingWeapons = false;
		
		// len is still party.Count here; only members not already in battle play their activate
		// animation and draw weapons.
		for(int i = 0; i < len; i++) {
			if(!_controller.players[i].inBattle) {
				_controller.players[i].PlayActivate();
				joinCoroutine.Add(_controller.players[i].WaitForCurrentSequence());
				isPartyDrawingWeapons = true;
			}
		}
		
		// Every enemy activates, and the same join object waits for all their sequences as well.
		len = _controller.enemies.Count;
		for(int i = 0; i < len; i++) {
			_controller.enemies[i].PlayActivate();
			joinCoroutine.Add(_controller.enemies[i].WaitForCurrentSequence());
		}
		
		if(isPartyDrawingWeapons) {
			GFAudioManager.instance.PlayClip("sfx_battle_team_activate",1,false,0,128,GFAudioManager.SFX_GROUP);
			// The voice line is picked at random from the encounter's list and loaded from
			// Resources under Audio/SFX/.
			if(_controller.encounter.drawWeaponVOSounds.Count > 0) {
				GFAudioManager.instance.PlayClipFromResources("Audio/SFX/"+_controller.encounter.drawWeaponVOSounds[UnityEngine.Random.Range(0,_controller.encounter.drawWeaponVOSounds.Count)],GFAudioManager.SFX_GROUP);
			}
		}
		yield return _controller.StartCoroutine(joinCoroutine.Start(_controller));
		// The first round starts only after every activation sequence has finished.
		_controller.ChangeState(BattleState.StartRound);
	}

	public virtual void Exit () {}
	
	public BattleState type { get { return BattleState.PreparingForBattle; } }
}

/// <summary>
/// Shows the battle banner while the party runs into formation, then starts the music, reveals the
/// GUI and activates both sides before StartRound.
/// </summary>
public class PreparingForBattleState : IBattleState {
	protected BattleController _controller;
	protected AfterEffectAnimation battleText;

	public virtual void Enter (BattleController controller, params object[] args) {
		_controller = controller;

		// play a sound
		if(_controller.encounter.playBattleStartSound) {
			// Here the start sound plays in the music group, unlike in the ambush variant.
			GFAudioManager.instance.PlayClip(_controller.defaultBattleStart,1,false,0,128,GFAudioManager.MUSIC_GROUP);
		}

		// listeners
		for(int j = _controller.enemies.Count, i = 0; i < j; ++i) {
			_controller.enemies[i].Death += _controller.HandleEnemyDeath;
			_controller.enemies[i].DeathComplete += _controller.HandleEnemyDeathComplete;
		}
		
		_controller.StartCoroutine( MoveIntoFormation() );
	}
	
	private IEnumerator MoveIntoFormation() {
		string battleTextPrefabName = "BattleText";
		if(Language.CurrentLanguage() != LanguageCode.EN) {
			battleTextPrefabName = "BattleText_Localized";
		}
		battleText = ObjectPool.instance.GetObjectForType(battleTextPrefabName, false, Vector3.zero, false).GetComponent<AfterEffectAnimation>();
		// The banner returns itself to the pool when its animation completes, separately from this
		// coroutine.
		battleText.OnComplete += OnBattleTextComplete;
		battleText.transform.parent = GUICamera.instance.anchorMiddleCenter;
		battleText.transform.localPosition = Vector3.zero;
		battleText.gameObject.SetActive(true);
		battleText.GoToAndPlay(0);

		Vector3 leaderPosition = GameController.instance.curRoom.transform.position + new Vector3(_controller.encounter.enemySide == Direction.East ? -180 : 180 , -45,0);
		Vector3 offsetModifier = Vector3.one;
		if(_controller.encounter.enemySide == Direction.West) {
			offsetModifier.x = -1;
		}
		
		// have the team run into position
		CoroutineJoin joinCoroutine = new CoroutineJoin();
		joinCoroutine.Add(_controller.players[0].movement.RunTo (leaderPosition, _controller.encounter.enemySide));

		int len = _controller.party.Count;
		for(int i = 1; i < len; i++) {
			joinCoroutine.Add(_controller.players[i].movement.RunTo(leaderPosition + Vector3.Scale(_controller.partyFormation.offsets[i-1],offsetModifier), _controller.encounter.enemySide));
		}
		
		yield return _controller.StartCoroutine(joinCoroutine.Start(_controller));				// run until everyone has acknowledged they're done
		
		// The music starts one second after the party has reached formation.
		yield return new WaitForSeconds(1);
		if(_controller.encounter.playBattleMusic) {
			if(_controller.encounter.battleMusic != null) {
				GFAudioManager.instance.PlayClip(_controller.encounter.battleMusic, "battle_music", 1, true, 0, 0, GFAudioManager.MUSIC_GROUP);
			} else {
				GFAudioManager.instance.PlayClip(_controller.defaultMusic, "battle_music", 1, true, 0, 0, GFAudioManager.MUSIC_GROUP);
			}
		}

		GUICamera.instance.battleGUI.Init(_controller.party);
		GUICamera.instance.battleGUI.Reveal();
		
		bool isPartyDrawingWeapons = false;
		
		for(int i = 0; i < len; i++) {
			if(!_controller.players[i].inBattle) {
				_controller.players[i].PlayActivate();
				joinCoroutine.Add(_controller.players[i].WaitForCurrentSequence());
				isPartyDrawingWeapons = true;
			}
		}
		
		len = _controller.enemies.Count;
		for(int i = 0; i < len; i++) {
			_controller.enemies[i].PlayActivate();
			joinCoroutine.Add(_controller.enemies[i].WaitForCurrentSequence());
		}
		
		if(isPartyDrawingWeapons) {
			GFAudioManager.instance.PlayClip("sfx_battle_team_activate",1,false,0,128,GFAudioManager.SFX_GROUP);
			if(_controller.encounter.drawWeaponVOSounds.Count > 0) {
				GFAudioManager.instance.PlayClipFromResources("Audio/SFX/"+_controller.encounter.drawWeaponVOSounds[UnityEngine.Random.Range(0,_controller.encounter.drawWeaponVOSounds.Count)],GFAudioManager.SFX_GROUP);
			}
		}
		yield return _controller.StartCoroutine(joinCoroutine.Start(_controller));
		_controller.ChangeState(BattleState.StartRound);
	}

	private void OnBattleTextComplete(AfterEffectAnimation anim) {
		// The handler is removed before pooling so that a reused banner no longer calls back into
		// this state.
		battleText.OnComplete -= OnBattleTextComplete;
		ObjectPool.PoolObject2(battleText.gameObject);
	} 
	
	public virtual void Exit () {}
	
	public BattleState type { get { return BattleState.PreparingForBattle; } }
}

public class RedBossEndTurnState : EndTurnState {
	
	private List<Conversation> _conversation;
	private Conversation _postConversation;
	/// <summary>
	/// Boss hit points at or below this value start the dialogue.
	/// </summary>
	private int _healthThreshold;
	/// <summary>
	/// Entry i is the answer that counts as correct for conversation i, so it needs at least as
	/// many entries as the conversation list.
	/// </summary>
	private List<string> _successChoice;
	/// <summary>
	/// When set, the last correct answer ends the boss event and the battle instead of moving to
	/// the event's next state.
	/// </summary>
	private bool _isFinal;
	
	private RedBossBC redBossBC;
	
	public RedBossEndTurnState(List<Conversation> conversation, Conversation postConversation, int healthThreshold, List<string> successChoice, bool isFinal) {
		_conversation = conversation;
		_postConversation = postConversation;
		_healthThreshold = healthThreshold;
		_successChoice = successChoice;
		_isFinal = isFinal;
	}
	
	/// <summary>
	/// The dialogue runs only when no args are passed, the player's turn is not yet complete and
	/// the boss is at or below the threshold; otherwise the normal end-turn logic runs.
	/// </summary>
	public override void Enter (BattleController controller, params object[] args) {
		_controller = controller;
		// The enemies must include a RedBossBC named exactly "Red Boss"; redBossBC is used without
		// a null check.
		redBossBC = controller.enemies.Find(obj => obj.characterName.Equals("Red Boss")) as RedBossBC;
		if(args.Length == 0 && !controller.playerTurnComplete && redBossBC.stats.hitPoints <= _healthThreshold) {
			controller.StartCoroutine(PlayConversation(controller, args));
		} else {
			base.Enter (controller, args);
		}
	}
	
	/// <summary>
	/// Plays each conversation in turn. A correct answer flashes the screen, plays the boss's hit
	/// and clears its invincibility before the next conversation. A wrong answer stops the loop and
	/// the turn ends normally.
	/// </summary>
	private IEnumerator PlayConversation(BattleController controller, object[] args) {
		GUICamera.instance.battleGUI.Hide();
		int len = _conversation.Count;
		for(int i = 0; i < len; i++) {
			yield return controller.StartCoroutine(DialogueTree.Play(_conversation[i]));
			if(DialogueTree.lastChoice.Equals(_successChoice[i])) {
				yield return new WaitForSeconds(.5f);
				GameCamera.instance.screenFlasher.FlashScreen(.75f, Color.white, true);
				// Passes true only for the last conversation when this is not the final stage.
				redBossBC.PlayDialogueCorrectHit(i == len-1 && !_isFinal);
				yield return controller.StartCoroutine(redBossBC.WaitForCurrentSequence());
				redBossBC.properties.isInvincible = false;
				if(_postConversation != null && i == len-1) {
					yield return controller.StartCoroutine(DialogueTree.Play(_postConversation));
				}
				// On the final stage the event is finished and the battle check runs; yield break
				// skips the GUI reveal and the end of turn.
				if(_isFinal && i == len-1) {
					RedBossEvent.instance.Done();
					controller.CheckForBattleComplete(BattleState.NullState);
					yield break;
				} else if(i == len-1) {
					// After the last conversation of a non-final stage, the default EndTurn state
					// is requested and the boss event moves on.
					controller.SetDefaultState(BattleState.EndTurn);
					RedBossEvent.instance.NextState();
				}
			} else {
				break;
			}
		}
		GUICamera.instance.battleGUI.Reveal();
		// base.Enter calls EndTurnState's logic directly, so the dialogue check is not run again.
		base.Enter(controller, args);
	}
	
	public new BattleState type { get { return BattleState.EndTurn; } }
}

public class RedBossSelectingActionState : SelectingActionState {
	
	private List<Conversation> _conversation;
	private Conversation _postConversation;
	private int _healthThreshold;
	private List<string> _successChoice;
	private bool _isFinal;
	
	private RedBossBC redBossBC;
	
	public RedBossSelectingActionState(List<Conversation> conversation, Conversation postConversation, int healthThreshold, List<string> successChoice, bool isFinal = false) {
		_conversation = conversation;
		_postConversation = postConversation;
		_healthThreshold = healthThreshold;
		_successChoice = successChoice;
		_isFinal = isFinal;
	}
	
	/// <summary>
	/// The dialogue starts when the boss is at or below the threshold and not yet yellow. Because
	/// the dialogue turns it yellow, the check does not fire again while it stays yellow.
	/// </summary>
	public override void Enter (BattleController controller, params object[] args) {
		_controller = controller;
		redBossBC = controller.enemies.Find(obj => obj.characterName.Equals("Red Boss")) as RedBossBC;
		if(redBossBC.stats.hitPoints <= _healthThreshold && redBossBC.color != CharacterColor.Yellow) {
			controller.StartCoroutine(PlayConversation(controller, args));
		} else {
			base.Enter (controller, args);
		}
	}
	
	private IEnumerator PlayConversation(BattleController controller, object[] args) {
		GUICamera.instance.battleGUI.Hide();
		redBossBC.PlayColorShift(CharacterColor.Yellow);
		yield return controller.StartCoroutine(redBossBC.WaitForCurrentSequence());
		// Debuffs are removed only after the colour shift has finished playing.
		redBossBC.RemoveStatusEffectsByType(StatusEffectType.Debuff);
		int len = _conversation.Count;
		for(int i = 0; i < len; i++) {
			yield return controller.StartCoroutine(DialogueTree.Play(_conversation[i]));
			if(DialogueTree.lastChoice.Equals(_successChoice[i])) {
				yield return new WaitForSeconds(.5f);
				GameCamera.instance.screenFlasher.FlashScreen(.75f, Color.white, true);
				redBossBC.PlayDialogueCorrectHit(i == len-1 && !_isFinal);
				yield return controller.StartCoroutine(redBossBC.WaitForCurrentSequence());
				redBossBC.properties.isInvincible = false;
				if(_postConversation != null && i == len-1) {
					yield return controller.StartCoroutine(DialogueTree.Play(_postConversation));
				}
				if(_isFinal && i == len-1) {
					RedBossEvent.instance.Done();
					controller.CheckForBattleComplete(BattleState.NullState);
					yield break;
				} else if(i == len-1) {
					RedBossEvent.instance.NextState();
					// After the last correct answer of a non-final stage, the player goes on to
					// select an action as usual.
					base.Enter(controller, args);
				}
			} else {
				// On a wrong answer, a Red Boss end-turn state with the same dialogue replaces
				// EndTurn, so the dialogue can come back at the end of the turn. Both turn states
				// are then reset to their defaults and the turn ends at once.
				controller.SetBattleState(BattleState.EndTurn, new RedBossEndTurnState(_conversation, _postConversation, _healthThreshold, _successChoice, _isFinal));
				controller.SetDefaultState(BattleState.SelectingAction);
				controller.SetDefaultState(BattleState.WaitingForEnemyTurn);
				_controller.ChangeState(BattleState.EndTurn, true);
				break;
			}
		}
		// Reached after a wrong answer or after the last correct answer of a non-final stage; the
		// final stage leaves through yield break instead.
		GUICamera.instance.battleGUI.Reveal();
	}
}

/// <summary>
/// Plays the action chosen in SelectingTargetsState: its effect comes from the pool, plays, and
/// goes back. Then the battle ends or the player picks again; the "Escape" action leaves the battle.
/// </summary>
public class WaitingForActionState : IBattleState {
	protected BattleController _controller;

	// Expects the acting PlayerCharacter, the IAction and the list of targets.
	public virtual void Enter (BattleController controller, params object[] args) {
		_controller = controller;
		// The casts use as, so arguments of the wrong type arrive as null.
		_controller.StartCoroutine(PlayAction(args[0] as PlayerCharacter, args[1] as IAction, args[2] as List<BattleCharacter>));
	}

	protected virtual IEnumerator PlayAction (PlayerCharacter character, IAction action, List<BattleCharacter> targets) {
		// The effect prefab is found in the pool by the name of the action's effect object.
		ActionEffect effect = ObjectPool.instance.GetObjectForType(action.effect.name, false).GetComponent<ActionEffect>();
		effect.Init(character.battleChar, targets, _controller, action);
		yield return _controller.StartCoroutine(effect.Play());
		effect.Done();
		ObjectPool.PoolObject2(effect.gameObject, false);
		// The list is SelectingTargetsState's own, filled again on its next use.
		targets.Clear();

		int uses;
		// TryGetValue leaves uses at 0 for an action not yet counted, so its first use stores 1.
		_controller.actionUseCounts.TryGetValue(action, out uses);
		_controller.actionUseCounts[action] = uses + 1;
		// An item leaves its user free to act; only one item is allowed per round (itemUsed).
		if (!(action is Item)) {
			character.SetAsUsed(true);
		}
		_controller.MarkFallenPlayers();

		// Escape is ignored once the battle is already finished; the completion check runs
		// instead.
		if (action.actionName == "Escape" && !_controller.battleFinished) {
			_controller.ChangeState(BattleState.Escape);
		} else {
			// The argument keeps SelectingActionState from starting the player's turn again.
			_controller.CheckForBattleComplete(BattleState.SelectingAction, true);
		}
	}

	public virtual void Exit () {}

	public BattleState type { get { return BattleState.WaitingForAction; } }
}

/// <summary>
/// Each standing enemy that can act picks an ability and its targets and plays the effect, one
/// after another; then the turn ends, or the battle.
/// </summary>
public class WaitingForEnemyTurnState : IBattleState {
	protected BattleController _controller;
	protected List<BattleCharacter> targets;

	public virtual void Enter (BattleController controller, params object[] args) {
		_controller = controller;
		_controller.StartCoroutine(PerformEnemyAttacks());
	}

	protected virtual IEnumerator PerformEnemyAttacks () {
		// enemyTurnStartDelay gives a pause before the first enemy acts.
		yield return new WaitForSeconds(_controller.enemyTurnStartDelay);

		// A copy, since enemies fall and others are spawned while the effects play.
		List<BattleCharacter> enemies = new List<BattleCharacter>(_controller.enemies);
		int len = enemies.Count;
		// The remaining enemies stop acting as soon as the battle is won or lost during an earlier
		// enemy's effect.
		for (int i = 0; i < len && !_controller.battleFinished && !_controller.isLost; i++) {
			BattleCharacter enemy = enemies[i];
			// Dead, paralysed and knocked-out enemies lose their action this turn.
			if (enemy.stats.isDead || enemy.properties.isParalyzed || enemy.properties.isKnockedOut) {
				continue;
			}
			AIResult result = ChooseAction(enemy);
			// null means no ability had anyone to target, so the enemy passes.
			if (result == null) {
				continue;
			}
			// The enemy's running sequence (e.g. its hit reaction) ends before its effect starts.
			yield return _controller.StartCoroutine(enemy.WaitForCurrentSequence());
			ActionEffect effect = ObjectPool.instance.GetObjectForType(result.action.effect.name, false).GetComponent<ActionEffect>();
			// The chosen targets are kept in the targets field as well as being handed to the
			// effect.
			targets = result.targets;
			effect.Init(enemy, targets, _controller, result.action);
			yield return _controller.StartCoroutine(PlayEnemyActionEffect(effect));
			// Half a second separates one enemy's effect from the next.
			yield return new WaitForSeconds(0.5f);
		}

		// EndTurn is requested here; CheckForBattleComplete receives it as the state that follows.
		_controller.CheckForBattleComplete(BattleState.EndTurn);
	}

	protected IEnumerator PlayEnemyActionEffect (ActionEffect effect) {
		yield return _controller.StartCoroutine(effect.Play());
		effect.Done();
		ObjectPool.PoolObject2(effect.gameObject, false);
		_controller.MarkFallenPlayers();
	}

	/// <summary>
	/// Tries the enemy's abilities from a random one on until one has someone to target. A single
	/// target is the enemy's biggest threat (at GameSettings' chance) or else a random one.
	/// </summary>
	protected virtual AIResult ChooseAction (BattleCharacter enemy) {
		// Example with three abilities and start 2: they are tried in the order 2, 0, 1. With no
		// abilities, Range(0, 0) gives 0, the loop does not run and null is returned.
		int count = enemy.abilities.Count;
		int start = UnityEngine.Random.Range(0, count);
		for (int i = 0; i < count; i++) {
			Ability ability = enemy.abilities[(start + i) % count];
			List<BattleCharacter> candidates = new List<BattleCharacter>();
			// Enemy abilities target the players; Ally targets the other enemies and AllyPlusSelf
			// includes the caster. FallenAlly never gets candidates, so it is always skipped. Any
			// other type targets the caster alone.
			if (ability.targetType == TargetType.Enemy) {
				AddStanding(candidates, _controller.players, null);
			} else if (ability.targetType == TargetType.Ally || ability.targetType == TargetType.AllyPlusSelf) {
				AddStanding(candidates, _controller.enemies, ability.targetType == TargetType.Ally ? enemy : null);
			} else if (ability.targetType != TargetType.FallenAlly) {
				candidates.Add(enemy);
			}
			if (candidates.Count == 0) {
				continue;
			}
			if (ability.targetCount == TargetCount.All) {
				return new AIResult(ability, candidates);
			}
			BattleCharacter target = null;
			// The biggest threat is used only if it is among the standing candidates; otherwise a
			// random candidate is picked.
			if (enemy.threatMeter != null && UnityEngine.Random.value < GameSettings.instance.threatMeterChance) {
				target = enemy.threatMeter.GetBiggestThreat();
			}
			if (target == null || !candidates.Contains(target)) {
				target = candidates[UnityEngine.Random.Range(0, candidates.Count)];
			}
			return new AIResult(ability, new List<BattleCharacter> { target });
		}
		return null;
	}

	/// <summary>
	/// Adds each character in from that is targetable and not dead, skipping except; a null except
	/// skips no one.
	/// </summary>
	private void AddStanding (List<BattleCharacter> candidates, List<BattleCharacter> from, BattleCharacter except) {
		for (int i = 0; i < from.Count; i++) {
			if (from[i] != except && from[i].properties.isTargetable && !from[i].stats.isDead) {
				candidates.Add(from[i]);
			}
		}
	}

	public virtual void Exit () {}

	public BattleState type { get { return BattleState.WaitingForEnemyTurn; } }
}

/// <summary>
/// The battle is won: the GUI and music go, each standing party member gets the starting enemies'
/// XP; then the encounter's end event plays, the party leaves battle and the battle is cleaned up.
/// Loot is gathered by the LootDrops themselves when this state is entered.
/// </summary>
public class VictoryState : IBattleState {
	protected BattleController _controller;

	public virtual void Enter (BattleController controller, params object[] args) {
		_controller = controller;
		GUICamera.instance.battleGUI.Hide();
		GFAudioManager.instance.FadeOut("battle_music", 1f);

		// XP is the sum over startingEnemies, and each standing member receives the whole sum. For
		// example, enemies worth 10 and 15 give every living member 25.
		int xp = 0;
		int len = _controller.startingEnemies.Count;
		for (int i = 0; i < len; i++) {
			xp += _controller.startingEnemies[i].xpReward;
		}

		len = _controller.party.Count;
		for (int i = 0; i < len; i++) {
			BattleCharacter battleChar = _controller.party[i].battleChar;
			if (battleChar.stats.isDead) {
				continue;
			}
			// Level-up rewards are offered by the room once its event is over.
			battleChar.level.AddXP(xp);
		}

		SequenceComplete();
	}

	/// <summary>
	/// A virtual hook that lets subclasses run their own sequence before the battle ends.
	/// </summary>
	protected virtual void SequenceComplete () {
		_controller.StartCoroutine(EndBattle());
	}

	private IEnumerator EndBattle () {
		// The end event is optional; without one the party deactivates straight away.
		if (_controller.encounter.endEvent != null) {
			yield return _controller.StartCoroutine(_controller.encounter.endEvent.Play(_controller));
		}
		// The party puts its weapons away after the end event, whose scripted turns still use the
		// battle ring.
		for (int i = 0; i < _controller.party.Count; i++) {
			BattleCharacter battleChar = _controller.party[i].battleChar;
			if (!battleChar.stats.isDead) {
				battleChar.PlayDeactivate();
			}
		}
		// The coroutine finishes only after CleanUp has completed.
		yield return _controller.StartCoroutine(_controller.CleanUp());
	}

	public virtual void Exit () {}

	public BattleState type { get { return BattleState.Victory; } }
}
