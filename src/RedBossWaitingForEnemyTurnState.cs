/*
 * Replaces the enemy turn in the Red Boss fight with a scripted dialogue once the boss's hit
 * points fall to a threshold. Enter finds the boss, and PerformEnemyAttacks chooses between the
 * dialogue and the normal attacks. PlayConversation plays each conversation in order and compares
 * the player's last choice with the matching success choice. A wrong choice installs a
 * RedBossEndTurnState built from the same settings and lets the enemies attack.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class RedBossWaitingForEnemyTurnState : WaitingForEnemyTurnState
{
	private RedBossBC redBossBC;

	private List<Conversation> _conversation;
	private Conversation _postConversation;
	private int _healthThreshold;
	private List<string> _successChoice;
	private bool _isFinal;

	public RedBossWaitingForEnemyTurnState (List<Conversation> conversation, Conversation postConversation, int healthThreshold, List<string> successChoice, bool isFinal = false)
	{
		_conversation = conversation;
		_postConversation = postConversation;
		_healthThreshold = healthThreshold;
		_successChoice = successChoice;
		_isFinal = isFinal;
	}

	public override void Enter (BattleController controller, params object[] args)
	{
		// The boss is looked up by its character name before base.Enter, so redBossBC is set
		// before any later step reads it. The cast gives null if the match is not a RedBossBC.
		redBossBC = controller.enemies.Find(obj => obj.characterName.Equals("Red Boss")) as RedBossBC;
		base.Enter (controller, args);
	}

	protected override IEnumerator PerformEnemyAttacks()
	{
		// Example: with a threshold of 50 and the boss at 40 hit points and not yet Yellow, the
		// dialogue plays. At 60 hit points, or once the boss is Yellow, the normal attacks run.
		if (redBossBC.stats.hitPoints <= _healthThreshold && redBossBC.color != CharacterColor.Yellow) {
			_controller.StartCoroutine(PlayConversation());
		} else {
			_controller.StartCoroutine(base.PerformEnemyAttacks());
		}

		yield break;
	}

	private IEnumerator PlayConversation()
	{
		GUICamera.instance.battleGUI.Hide();
		redBossBC.PlayColorShift(CharacterColor.Yellow);
		yield return _controller.StartCoroutine(redBossBC.WaitForCurrentSequence());
		redBossBC.RemoveStatusEffectsByType(StatusEffectType.Debuff);

		int len = _conversation.Count;
		// _successChoice is indexed in step with _conversation, so it needs at least as many
		// entries. Example with three conversations: correct choices at 0 and 1 continue, and a
		// wrong choice at 2 stops the loop there.
		for (int i = 0; i < len; i++) {
			yield return _controller.StartCoroutine(DialogueTree.Play(_conversation[i]));

			if (DialogueTree.lastChoice.Equals(_successChoice[i])) {
				yield return new WaitForSeconds(0.5f);
				GameCamera.instance.screenFlasher.FlashScreen(0.75f, Color.white,true);
				// The flag is true only on the last conversation of an encounter that is not
				// final.
				redBossBC.PlayDialogueCorrectHit(i == len - 1 && !_isFinal);
				yield return _controller.StartCoroutine(redBossBC.WaitForCurrentSequence());
				redBossBC.properties.isInvincible = false;

				if (_postConversation != null && i == len - 1) {
					yield return _controller.StartCoroutine(DialogueTree.Play(_postConversation));
				}

				// The final encounter ends the battle here and returns before Reveal, so the
				// battle GUI stays hidden.
				if (_isFinal && i == len - 1) {
					RedBossEvent.instance.Done();
					_controller.CheckForBattleComplete(BattleState.NullState);
					yield break;
				}

				if (i == len - 1) {
					RedBossEvent.instance.NextState();
					_controller.StartCoroutine(base.PerformEnemyAttacks());
				}
			} else {
				// On the first wrong choice the end-turn state receives the same settings, and the
				// loop stops.
				_controller.SetBattleState(BattleState.EndTurn, new RedBossEndTurnState(_conversation, _postConversation, _healthThreshold, _successChoice, _isFinal));
				_controller.SetDefaultState(BattleState.SelectingAction);
				_controller.SetDefaultState(BattleState.WaitingForEnemyTurn);
				_controller.StartCoroutine(base.PerformEnemyAttacks());
				break;
			}
		}

		GUICamera.instance.battleGUI.Reveal();
	}
}
