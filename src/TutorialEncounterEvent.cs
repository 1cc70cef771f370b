/*
 * Runs a scripted first battle. It plays an opening conversation, gives the battle controller the
 * first of five per-phase state tables, and swaps in the next table each time the controller
 * enters a waiting state. Non-first party members stop following during the fight, and exploration
 * music is stopped and restarted around it. Critical damage is turned off while the tutorial is
 * not saved as complete, and Finish records completion only on victory.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TutorialEncounterEvent : EncounterEvent
{
	public List<Conversation> conversations;
	public Ability garnetAbility;
	public Ability amethystAbility;
	public Ability scorpionAbility;
	
	/// <summary>
	/// Advanced by each read of NextConversation and reset to zero by Prepare.
	/// </summary>
	[HideInInspector]
	public int conversationIndex;

	public Transform whiteArrow1;
	public Transform whiteArrow2;

	/// <summary>
	/// Each table maps battle states to the handlers for one tutorial phase; battleStateIndex
	/// points at the next table to hand to the controller.
	/// </summary>
	private List<Dictionary<BattleState, IBattleState>> battleStates;
	private int battleStateIndex;
	
	/// <summary>
	/// Set in Awake, so if several instances exist the last one woken is returned.
	/// </summary>
	private static TutorialEncounterEvent _instance;

	private void Awake()
	{
		_instance = this;
		
		// Built in Awake rather than in a field initializer because the handlers take the
		// serialized ability fields as constructor arguments.
		battleStates = new List<Dictionary<BattleState, IBattleState>>() {
			new Dictionary<BattleState, IBattleState>() {
				{ BattleState.SelectingAction, new TutorialSelectingActionState(Character.Garnet, "Short Punch", garnetAbility) },
				{ BattleState.SelectingTargets, new TutorialSelectingTargetsStateOne() },
				{ BattleState.WaitingForEnemyTurn, new TutorialWaitingForEnemyTurnState(scorpionAbility) },
				{ BattleState.Victory, new TutorialVictoryState() }
			},
			new Dictionary<BattleState, IBattleState>() {
				{ BattleState.SelectingAction, new TutorialSelectingActionStateTwo(Character.Amethyst, "Whip It Good", amethystAbility) },
				{ BattleState.SelectingTargets, new SelectingTargetsState() }
			},
			new Dictionary<BattleState, IBattleState>() {
				{ BattleState.SelectingAction, new TutorialSelectingActionStateThree() }
			},
			new Dictionary<BattleState, IBattleState>() {
				{ BattleState.SelectingAction, new TutorialSelectingActionStateFour(Character.Steven, "Encourage") },
				{ BattleState.SelectingTargets, new TutorialSelectingTargetsState(Character.Pearl) }
			},
			new Dictionary<BattleState, IBattleState>() {
				{ BattleState.SelectingAction, new TutorialSelectingActionStateFive() },
				{ BattleState.SelectingTargets, new SelectingTargetsState() },
				{ BattleState.WaitingForEnemyTurn, new WaitingForEnemyTurnState() }
			}
		};

		battleStateIndex = 0;
	}

	public override void Prepare()
	{
		base.Prepare();
		
		// Both counters go back to zero so a repeated run starts again from the first conversation
		// and the first state table.
		conversationIndex = 0;
		battleStateIndex = 0;

		whiteArrow1.gameObject.SetActive(false);
		whiteArrow2.gameObject.SetActive(false);
	}

	public override IEnumerator Enter()
	{
		yield return StartCoroutine(DialogueTree.Play(NextConversation));
		
		GFAudioManager.instance.StopById("exploreMusic");

		int len = _gameController.party.Count;
		// Starts at 1, so the first party member's follow component is left as it is.
		for (int i = 1; i < len; i++) {
			_gameController.party[i].follow.enabled = false;
		}
		
		// Table 0 goes to Init and the index moves to 1, so HandleEnterState continues with the
		// second table.
		_gameController.battleController.Init(_gameController.party, encounter, _gameController, battleStates[battleStateIndex]);
		battleStateIndex++;
		
		_gameController.battleController.EnterState += HandleEnterState;
		
		if (SaveUtility.GetInt("TutorialEncounterCompleted", 0) == 0) {
			BattleHelper.useCriticalDamage = false;
		}
		
		yield return StartCoroutine(_gameController.battleController.BeginBattle());

		// The handler may already have removed itself after the last table; removing an absent
		// delegate from an event does nothing.
		_gameController.battleController.EnterState -= HandleEnterState;
		
		// Restored whether or not it was turned off above.
		BattleHelper.useCriticalDamage = true;
		
		GFAudioManager.instance.PlayClip(_gameController.explorationMusic, "exploreMusic", 1f, true, 0f, 0, GFAudioManager.MUSIC_GROUP);

		for (int i = 1; i < len; i++) {
			_gameController.party[i].battleChar.movement.CancelRunTo();
			_gameController.party[i].follow.enabled = true;
		}
		
		whiteArrow1.gameObject.SetActive(true);
		whiteArrow2.gameObject.SetActive(true);
		
		yield break;
	}

	private void HandleEnterState(BattleState type)
	{
		// Trace: after Init the index is 1, and each WaitingForAction or WaitingForEnemyTurn state
		// installs table 1, 2, 3, then 4, leaving the index at 5. The fifth such state finds the
		// index equal to Count and unsubscribes. The last installed table stays in effect.
		if (type == BattleState.WaitingForAction || type == BattleState.WaitingForEnemyTurn) {
			if (battleStateIndex < battleStates.Count) {
				_gameController.battleController.SetBattleState(battleStates[battleStateIndex]);
				battleStateIndex++;
			}
			else {
				_gameController.battleController.EnterState -= HandleEnterState;
			}
		}
	}

	public override void Finish()
	{
		if (_gameController.battleController.battleResult == BattleResult.Victory) {
			if (SaveUtility.GetInt("TutorialEncounterCompleted", 0) == 0) {
				SaveUtility.SetInt("TutorialEncounterCompleted", 1, false);
			}
			
			base.Finish();
		}
	}

	/// <summary>
	/// Each get returns the current conversation and advances the index, so reading it past the
	/// list's end throws ArgumentOutOfRangeException.
	/// </summary>
	public Conversation NextConversation {
		get {
			Conversation conversation = conversations[conversationIndex];
			conversationIndex++;
			
			return conversation;
		}
	}
	
	public static TutorialEncounterEvent instance {
		get { return _instance; }
	}
}
