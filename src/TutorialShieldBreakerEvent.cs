/*
 * Runs an encounter with two scripted state tables, fed to the battle controller in turn. The
 * tables are used the first time Garnet has Shield Breaker and the tutorial is not saved as
 * complete; otherwise a normal battle starts. Prepare makes this decision once, and Enter and
 * Finish reuse it, so Prepare must run before them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TutorialShieldBreakerEvent : EncounterEvent
{
	public Conversation conversation;
	
	private List<Dictionary<BattleState, IBattleState>> battleStates;
	private int battleStateIndex;
	
	private bool runTutorial;
	
	private void Awake()
	{
		battleStates = new List<Dictionary<BattleState, IBattleState>>() {
			new Dictionary<BattleState, IBattleState>() {
				{ BattleState.SelectingAction, new Tutorial_ShieldBreaker_SelectingActionState_1(conversation) },
				{ BattleState.SelectingTargets, new Tutorial_ShieldBreaker_SelectingTargetsState_1() }
			},
			new Dictionary<BattleState, IBattleState>() {
				{ BattleState.SelectingAction, new Tutorial_ShieldBreaker_SelectingActionState_2() },
				{ BattleState.SelectingTargets, new SelectingTargetsState() }
			}
		};
		
		battleStateIndex = 0;
	}
	
	public override void Prepare()
	{
		// The save check comes first, so the party search only runs while the tutorial is
		// unfinished.
		runTutorial = SaveUtility.GetInt("TutorialShieldBreakerCompleted", 0) == 0 && _gameController.party.Find(obj => { return obj.character == Character.Garnet; }).battleChar.GetAbilityByName("Shield Breaker") != null;
		
		base.Prepare();
		battleStateIndex = 0;
	}
	
	public override IEnumerator Enter()
	{
		GFAudioManager.instance.StopById("exploreMusic");
		
		int len = _gameController.party.Count;
		for (int i = 1; i < len; i++) {
			_gameController.party[i].follow.enabled = false;
		}
		
		if (runTutorial) {
			// Table 0 is used from the start; HandleEnterState installs table 1 on the first
			// waiting state.
			_gameController.battleController.Init(_gameController.party, encounter, _gameController, battleStates[battleStateIndex]);
			battleStateIndex++;
			
			_gameController.battleController.EnterState += HandleEnterState;
		}
		else {
			_gameController.battleController.Init(_gameController.party, encounter, _gameController);
		}

		yield return StartCoroutine(_gameController.battleController.BeginBattle());

		if (runTutorial) {
			// Only removed when it was added, in the tutorial branch.
			_gameController.battleController.EnterState -= HandleEnterState;
		}
		
		GFAudioManager.instance.PlayClip(_gameController.explorationMusic, "exploreMusic", 1f, true, 0f, 0, GFAudioManager.MUSIC_GROUP);
		
		for (int i = 1; i < len; i++) {
			_gameController.party[i].battleChar.movement.CancelRunTo();
			_gameController.party[i].follow.enabled = true;
		}
		
		yield break;
	}
		
	private void HandleEnterState(BattleState type)
	{
		// With two tables, the first waiting state installs the second table and the next one
		// unsubscribes, leaving that table in place.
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
			if (runTutorial && SaveUtility.GetInt("TutorialShieldBreakerCompleted", 0) == 0) {
				SaveUtility.SetInt("TutorialShieldBreakerCompleted", 1, true);
			}
			
			base.Finish();
		}
		else {
			// After a loss this static flag is cleared, so the next attempt starts with it false.
			Tutorial_ShieldBreaker_SelectingActionState_2.seenDefenseDownMessage = false;
		}
	}
}
