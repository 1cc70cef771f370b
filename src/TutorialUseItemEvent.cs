/*
 * Runs an encounter with a tutorial that applies while the item tutorial is unsaved and the active
 * inventory holds a Star Fruit. In that case one scripted state table is used and the last enemy
 * to die gets a Cookie Cat as extra loot. After the battle, the player is walked through selecting
 * a character, opening items and using that Cookie Cat. The walk-through is a chain of one-shot
 * handlers: each unsubscribes itself and subscribes the next, while Enter waits on tutorialDone.
 * When the tutorial does not run, extra loot drops are turned off.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TutorialUseItemEvent : EncounterEvent
{
	public Conversation conversation;

	private List<Dictionary<BattleState, IBattleState>> battleStates;
	private int battleStateIndex;

	private bool runTutorial;

	/// <summary>
	/// Set only by HandleActionEffectCompleted, the last link of the chain, and cleared in Prepare.
	/// </summary>
	private bool tutorialDone;
	
	private void Awake()
	{
		battleStates = new List<Dictionary<BattleState, IBattleState>>() {
			new Dictionary<BattleState, IBattleState>() {
				{ BattleState.SelectingAction, new Tutorial_UseItem_SelectingActionState_1(conversation, "Star Fruit") }
			}
		};
		
		battleStateIndex = 0;
	}

	public override void Prepare()
	{
		runTutorial = SaveUtility.GetInt("TutorialUseItemCompleted", 0) == 0 && PlayerGameState.instance.activeInventory.HasItem("Star Fruit");
		
		tutorialDone = false;
		battleStateIndex = 0;

		if (!runTutorial) {
			encounter.additionalLootDropsEnabled = false;
		}
		
		base.Prepare();
	}
	
	public override IEnumerator Enter()
	{
		GFAudioManager.instance.StopById("exploreMusic");
		
		int len = _gameController.party.Count;
		for (int i = 1; i < len; i++) {
			_gameController.party[i].follow.enabled = false;
		}

		if (runTutorial) {
			_gameController.battleController.Init(_gameController.party, encounter, _gameController, battleStates[battleStateIndex]);
			battleStateIndex++;

			_gameController.battleController.EnterState += HandleEnterState;

			// len is reused here for the enemy count.
			len = _gameController.battleController.enemies.Count;
			for (int i = 0; i < len; i++) {
				// Each enemy's Death event is hooked so the final death can receive the extra
				// drop.
				_gameController.battleController.enemies[i].Death += HandleDeath;
			}
		}
		else {
			_gameController.battleController.Init(_gameController.party, encounter, _gameController);
		}

		yield return StartCoroutine(_gameController.battleController.BeginBattle());

		if (runTutorial) {
			_gameController.battleController.EnterState -= HandleEnterState;
		}

		// Runs in both branches; removing a handler that was never added does nothing.
		len = _gameController.battleController.enemies.Count;
		for (int i = 0; i < len; i++) {
			_gameController.battleController.enemies[i].Death -= HandleDeath;
		}

		GFAudioManager.instance.PlayClip(_gameController.explorationMusic, "exploreMusic", 1f, true, 0f, 0, GFAudioManager.MUSIC_GROUP);

		// len still holds an enemy count, so it is re-read from the party before the follow loop.
		len = _gameController.party.Count;
		for (int i = 1; i < len; i++) {
			_gameController.party[i].battleChar.movement.CancelRunTo();
			_gameController.party[i].follow.enabled = true;
		}

		if (runTutorial) {
			GUILabelManager.instance.ShowLabel(Language.Get("TUTORIAL_BACKPACK_4", "TUTORIALS"), TextAnchor.LowerCenter, new Vector3(0f, 10f, 0f));
			GUILabelManager.instance.ShowGameHand(TutorialHandType.Tap, new Vector3(7f, 57f, 0f), _gameController.leader.transform, TutorialHandDirection.Left);

			// Start of the chain: character selection clears the first hint, and opening items
			// leads on to HandleItemsOpened.
			PlayerActionSelector.CharacterSelected += HandleCharacterSelected;
			PlayerActionSelector.ItemsOpened += HandleItemsOpened;
			PlayerActionSelector.isEnabled = true;
			PlayerActionSelector.canDeselect = false;

			// Enter does not return until HandleActionEffectCompleted has run.
			while (!tutorialDone) {
				yield return null;
			}
		}
	}

	private void HandleDeath(BattleCharacter character)
	{
		character.Death -= HandleDeath;
		
		// The dying enemy counts as the last one if the list is empty or holds only this enemy.
		// This works whether or not the list was updated before Death fired. Example with two
		// enemies: the first death sees a count of 2 and adds nothing; the second sees itself
		// alone, or an empty list, and gets a Cookie Cat paired with the value 100.
		if (_gameController.battleController.enemies.Count == 0 || (_gameController.battleController.enemies.Count == 1 && _gameController.battleController.enemies[0] == character)) {
			character.lootDropper.SetAdditionalItems(new List<Item>() { ItemDatabase.instance.GetItemByName("Cookie Cat") }, new List<int>() { 100 });
		}
	}

	private void HandleCharacterSelected(PlayerCharacter character)
	{
		PlayerActionSelector.CharacterSelected -= HandleCharacterSelected;
		
		GUILabelManager.instance.RemoveLabel(Language.Get("TUTORIAL_BACKPACK_4", "TUTORIALS"));
		GUILabelManager.instance.RemoveGameHand();
	}

	private void HandleItemsOpened()
	{
		PlayerActionSelector.ItemsOpened -= HandleItemsOpened;
		
		// Every button except Cookie Cat is disabled. The items button's UI is also switched off,
		// so the player can only pick that item.
		ActionButton button = PlayerActionSelector.GetActionButtonByName("Cookie Cat");
		PlayerActionSelector.EnableAllButtons(false, new List<ActionButton>() { button });
		PlayerActionSelector.GetItemsButton().uiItem.enabled = false;
		
		PlayerActionSelector.ActionSelected += HandleActionSelected;
		
		GUILabelManager.instance.ShowLabel(Language.Get("TUTORIAL_BACKPACK_3", "TUTORIALS"), TextAnchor.LowerCenter, new Vector3(0f, 10f, 0f));
		GUILabelManager.instance.ShowGameHand(TutorialHandType.Tap, new Vector3(7f, 57f, 0f), button.transform, TutorialHandDirection.Left);
	}

	private void HandleActionSelected(PlayerCharacter character, IAction action)
	{
		PlayerActionSelector.ActionSelected -= HandleActionSelected;
		
		GUILabelManager.instance.RemoveLabel(Language.Get("TUTORIAL_BACKPACK_3", "TUTORIALS"));
		GUILabelManager.instance.RemoveGameHand();
		
		// Restores deselection, which was blocked for the walk-through, before the selector is
		// disabled and closed.
		PlayerActionSelector.canDeselect = true;
		
		PlayerActionSelector.isEnabled = false;
		PlayerActionSelector.ForceClose();
		
		_gameController.HandleOutsideActionSelected(character, action, false);
		
		// The Started handler removes the backpack label, and the Completed handler ends the wait
		// in Enter.
		_gameController.ActionEffectStarted += HandleActionEffectStarted;
		_gameController.ActionEffectCompleted += HandleActionEffectCompleted;
		
		GUILabelManager.instance.ShowLabel(Language.Get("TUTORIAL_BACKPACK_5", "TUTORIALS"), TextAnchor.LowerCenter, new Vector3(0f, 10f, 0f));
	}

	private void HandleActionEffectStarted()
	{
		_gameController.ActionEffectStarted -= HandleActionEffectStarted;
		
		GUILabelManager.instance.RemoveLabel(Language.Get("TUTORIAL_BACKPACK_5", "TUTORIALS"));
	}

	private void HandleActionEffectCompleted()
	{
		_gameController.ActionEffectCompleted -= HandleActionEffectCompleted;
		
		tutorialDone = true;
	}

	private void HandleEnterState(BattleState type)
	{
		if (type == BattleState.WaitingForAction || type == BattleState.WaitingForEnemyTurn) {
			if (battleStateIndex < battleStates.Count) {
				_gameController.battleController.SetBattleState(battleStates[battleStateIndex]);
				battleStateIndex++;
			}
			else {
				// With one table, the first waiting state finds the index already at Count,
				// restores the default states and unsubscribes. The tutorial table therefore
				// covers only the first action selection.
				_gameController.battleController.SetDefaultBattleStates();
				_gameController.battleController.EnterState -= HandleEnterState;
			}
		}
	}
	
	public override void Finish()
	{
		if (_gameController.battleController.battleResult == BattleResult.Victory) {
			if (runTutorial && SaveUtility.GetInt("TutorialUseItemCompleted", 0) == 0) {
				SaveUtility.SetInt("TutorialUseItemCompleted", 1, true);
			}
			
			base.Finish();
		}
	}
}
