/*
 * Runs the player's action-selection phase of a battle turn. Enter subscribes to the end turn
 * button, the star count and the PlayerActionSelector events, and places a cursor over each party
 * member able to act. The handlers track the selected character; once an affordable action is
 * chosen, they move the battle to SelectingTargets with that character and action. Exit undoes
 * every subscription and returns the cursors to the object pool. When no party member is left
 * unused, Enter ends the turn at once.
 */
using UnityEngine;
using System.Collections.Generic;

public class SelectingActionState : IBattleState
{
	protected BattleController _controller;
	protected PlayerCharacter selectedCharacter;
	protected IAction selectedAction;
	protected List<TargetCursor> cursors = new List<TargetCursor>();

	public SelectingActionState ()
	{
	}

	#region IBattleState implementation

	virtual public void Enter (BattleController controller, params object[] args)
	{
		_controller = controller;
		// An empty args array marks a fresh player turn. States that return here, such as
		// SelectingTargetsState passing true, skip OnPlayerTurnStarted.
		if (args.Length <= 0) {
			_controller.OnPlayerTurnStarted();
		}
		selectedCharacter = null;

		GUICamera.instance.battleGUI.endTurnButton.gameObject.SetActive(true);
		GUICamera.instance.battleGUI.endTurnButton.uiItem.OnClick += OnEndTurnHandler;
		_controller.StarCountUpdated += HandleStarCountUpdated;
		// Called once directly so the button matches the current count before any update event
		// fires.
		HandleStarCountUpdated(_controller.starCount);

		// If every party member has usedThisRound set, the turn ends without showing the selector.
		bool hasAnyPlayersLeft = false;
		int len = _controller.party.Count;
		for (int i = 0; i < len; i++) {
			if (!_controller.party[i].usedThisRound) {
				hasAnyPlayersLeft = true;
				break;
			}
		}

		if (hasAnyPlayersLeft) {

			{
				PlayerCharacter playerCharacter;
				TargetCursor cursor;
				for (int i = 0; i < len; i++) {
					playerCharacter = _controller.party[i];
					// Knocked-out and paralysed members get no cursor, while dead members get a
					// disabled cursor.
					if (playerCharacter.battleChar.properties.isKnockedOut || playerCharacter.battleChar.properties.isParalyzed) {
						continue;
					}
					cursor = ObjectPool.instance.GetObjectForType("TargetCursor", false, Vector3.zero, true).GetComponent<TargetCursor>();
					cursor.transform.position = playerCharacter.battleChar.top;
					cursor.transform.parent = playerCharacter.transform;
					
					cursors.Add(cursor);

					if (playerCharacter.battleChar.stats.isDead) {
						cursor.isEnabled = false;
					}
				}
			}
			

			len = _controller.enemies.Count;
			for (int j = 0; j < len; j++) {
				if (_controller.enemies[j].healthBar != null) {
					// Enemy health bars respond to taps only while this state is active; Exit sets
					// this back to false.
					_controller.enemies[j].healthBar.tapToShow = true;
				}
			}

			PlayerActionSelector.CharacterSelected += OnCharacterSelected;
			PlayerActionSelector.ActionSelected += OnActionSelectedHandler;
			PlayerActionSelector.Closed += OnDeselectHandler;
			PlayerActionSelector.isEnabled = true;
		} else {
			OnEndTurnHandler();
		}
	}

	void HandleStarCountUpdated (int starCount)
	{
		// With no stars left the button uses its hot state, otherwise its cold state.
		GUICamera.instance.battleGUI.endTurnButton.state = (starCount == 0) ? EndTurnButtonState.ActiveHot : EndTurnButtonState.ActiveCold;
	}

	/// <summary>
	/// Rebuilds the cursors so that only the character under the focused button has one. Every
	/// existing cursor is reset and pooled. A new cursor is then placed unless the button is null
	/// or its character is missing, knocked out or paralysed.
	/// </summary>
	virtual protected void HandleOnButtonSelectedActive (tk2dUIAppleTVButton button)
	{
		int len = cursors.Count;
		for (int i = 0; i < len; i++) {
			cursors[i].isEnabled = true;
			cursors[i].transform.rotation = Quaternion.identity;
			// isEnabled and rotation are reset before pooling so that a reused cursor starts
			// enabled and unrotated.
			ObjectPool.PoolObject2(cursors[i].gameObject, false);
		}

		cursors.Clear();

		if (button == null) {
			return;
		}

		PlayerCharacter playerCharacter = button.GetComponentInParent<PlayerCharacter>();
		if (playerCharacter == null || playerCharacter.battleChar.properties.isKnockedOut || playerCharacter.battleChar.properties.isParalyzed) {
			return;
		}
		TargetCursor cursor = ObjectPool.instance.GetObjectForType("TargetCursor", false, Vector3.zero, true).GetComponent<TargetCursor>();
		cursor.transform.position = playerCharacter.battleChar.top;
		cursor.transform.parent = playerCharacter.transform;
		
		cursors.Add(cursor);
		
		if (playerCharacter.battleChar.stats.isDead) {
			cursor.isEnabled = false;
		}
	}
	
	/// <summary>
	/// Closing the selector clears the selection and shows again the cursors that
	/// OnCharacterSelected hid. Nothing happens if no character was selected.
	/// </summary>
	virtual protected void OnDeselectHandler ()
	{
		if (selectedCharacter != null) {
			selectedCharacter = null;
			
			int len = cursors.Count;
			for (int i = 0; i < len; i++) {
				cursors[i].gameObject.SetActive(true);
			}
		}
	}
	
	virtual protected void OnCharacterSelected (PlayerCharacter character)
	{
		selectedCharacter = character;
		// Knocked-out or paralysed characters, and those who have acted this round, cannot act:
		// the selector is closed and the choice dropped.
		if (!selectedCharacter.usedThisRound && !selectedCharacter.battleChar.properties.isKnockedOut && !selectedCharacter.battleChar.properties.isParalyzed) {
			GFAudioManager.instance.PlayClip(_controller.defaultCharacterSelect, 1.0f, false, 0.0f, 128,  GFAudioManager.SFX_GROUP);
			int len = cursors.Count;
			for (int i = 0; i < len; i++) {
				// Cursors stay hidden while the action menu for the selected character is open.
				cursors[i].gameObject.SetActive(false);
			}
		} else {
			PlayerActionSelector.ForceClose();
			selectedCharacter = null;
		}
	}

	virtual protected void OnActionSelectedHandler(PlayerCharacter playerCharacter, IAction action)
	{
		// An unaffordable action, or one without an effect, is ignored and the selector stays
		// open. Example: an action costing 3 with 2 stars available returns here.
		if (_controller.starCount < playerCharacter.battleChar.GetAbilityStarCost(action) || action.effect == null) {
			return;
		}
		
		selectedCharacter = playerCharacter;
		selectedAction = action;
		// SelectingTargetsState.Enter reads the character from args[0] and the action from
		// args[1].
		_controller.ChangeState(BattleState.SelectingTargets, selectedCharacter, selectedAction);
	}

	virtual protected void OnEndTurnHandler ()
	{
		PlayerActionSelector.ForceClose();
		
		// Each party member's used flag is reset to false before the end turn state is entered.
		int len = _controller.party.Count;
		for (int i = 0; i < len; i++) {
			_controller.party[i].SetAsUsed(false);
		}
		_controller.ChangeState(BattleState.EndTurn);
	}

	virtual public void Exit ()
	{
		// Exit mirrors Enter, removing every subscription made there so that these handlers do not
		// fire in later states.
		PlayerActionSelector.isEnabled = false;

		int len = cursors.Count;
		for (int i = 0; i < len; i++) {
			cursors[i].isEnabled = true;
			cursors[i].transform.rotation = Quaternion.identity;
			ObjectPool.PoolObject2(cursors[i].gameObject, false);
		}
		cursors.Clear();
		
		len = _controller.enemies.Count;
		for (int j = 0; j < len; j++) {
			if (_controller.enemies[j].healthBar != null) {
				_controller.enemies[j].healthBar.tapToShow = false;
			}
		}
		
		PlayerActionSelector.CharacterSelected -= OnCharacterSelected;
		PlayerActionSelector.ActionSelected -= OnActionSelectedHandler;
		PlayerActionSelector.Closed -= OnDeselectHandler;

		_controller.StarCountUpdated -= HandleStarCountUpdated;
		GUICamera.instance.battleGUI.endTurnButton.gameObject.SetActive(false);
		GUICamera.instance.battleGUI.endTurnButton.uiItem.OnClick -= OnEndTurnHandler;
	}
	#endregion

	public BattleState type {
		get {
			return BattleState.SelectingAction;
		}
	}
}
