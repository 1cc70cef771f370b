/*
 * Resolves the targets of a chosen action, then charges its cost and hands the battle to
 * WaitingForAction. Enter takes the acting character and the action from args. Actions that hit
 * all targets collect their list at once. Single-target actions place cursors and wait, either for
 * a tap routed to OnTargetEnemyHandler or for a background tap that returns to SelectingAction.
 * TargetsSelected spends the item or the stars only after the targets are fixed, and Exit pools
 * the cursors and removes every tap subscription.
 */
using System.Collections.Generic;
using UnityEngine;

public class SelectingTargetsState : IBattleState
{
	protected BattleController _controller;
	protected PlayerCharacter selectedCharacter;
	protected IAction selectedAction;
	protected List<TargetCursor> cursors = new List<TargetCursor>();
	/// <summary>
	/// Filled in Enter for all-target actions or by a tap for single targets, then passed on to
	/// WaitingForAction.
	/// </summary>
	protected List<BattleCharacter> targets = new List<BattleCharacter>();

	public SelectingTargetsState ()
	{
	}
	
	#region IBattleState implementation

	virtual public void Enter (BattleController controller, params object[] args)
	{
		_controller = controller;
		selectedCharacter = args[0] as PlayerCharacter;
		selectedAction = args[1] as IAction;
		
		// AllyPlusSelf takes every player with no filter, and Ally takes only targetable players.
		// FallenAlly takes targetable dead players. Any other type takes the targetable enemies
		// that the action's position flags can reach.
		if (selectedAction.targetCount == TargetCount.All) {
			if (selectedAction.targetType == TargetType.AllyPlusSelf) {
				targets.AddRange(_controller.players);
			} else if (selectedAction.targetType == TargetType.Ally) {
				int len = _controller.players.Count;
				for (int i = 0; i < len; i++) {
					if (_controller.players[i].properties.isTargetable) {
						targets.Add(_controller.players[i]);
					}
				}
			} else if (selectedAction.targetType == TargetType.FallenAlly) {
				int len = _controller.players.Count;
				for (int i = 0; i < len; i++) {
					if (_controller.players[i].properties.isTargetable && _controller.players[i].stats.isDead) {
						targets.Add(_controller.players[i]);
					}
				}
			} else {
				foreach(BattleCharacter enemy in _controller.enemies) {
					if (!enemy.properties.isTargetable) {
						continue;
					} else if (enemy.properties.isFlying && (selectedAction.targetPositionNew & TargetPositionNew.Flying) == 0) {
						continue;
					} else if (enemy.properties.isUnderground && (selectedAction.targetPositionNew & TargetPositionNew.Underground) == 0) {
						continue;
					} else if (enemy.properties.isStealthed && (selectedAction.targetPositionNew & TargetPositionNew.Stealthed) == 0) {
						continue;
					}
					targets.Add(enemy);
				}
			}
			
			// When no targets qualified, return to action selection without spending stars or the item.
			if (targets.Count == 0) {
				// Passing true tells SelectingActionState.Enter not to start the player turn
				// again.
				_controller.ChangeState(BattleState.SelectingAction, true);
				return;
			}
			TargetsSelected();
		} else {
			if (selectedAction.targetType == TargetType.Enemy) {
				int len = _controller.enemies.Count;
				BattleCharacter enemy;
				TargetCursor cursor;
				for (int i = 0; i < len; i++) {
					enemy = _controller.enemies[i];
					if (!enemy.properties.isTargetable) {
						continue;
					}
					cursor = ObjectPool.instance.GetObjectForType("TargetCursor", false, Vector3.zero, true).GetComponent<TargetCursor>();
					cursor.transform.position = enemy.top;
					cursor.transform.parent = enemy.transform;
					
					cursors.Add(cursor);
					
					// Enemies out of reach still get a cursor, but a disabled one. They keep the
					// tap subscription so that OnTargetEnemyHandler can show why they cannot be
					// chosen.
					if (enemy.properties.isFlying && (selectedAction.targetPositionNew & TargetPositionNew.Flying) == 0) {
						cursor.isEnabled = false;
					} else if (enemy.properties.isUnderground && (selectedAction.targetPositionNew & TargetPositionNew.Underground) == 0) {
						cursor.isEnabled = false;
					} else if (enemy.properties.isStealthed && (selectedAction.targetPositionNew & TargetPositionNew.Stealthed) == 0) {
						cursor.isEnabled = false;
					}
					
					enemy.uiItem.OnDownUIItem += OnTargetEnemyHandler;

					if (enemy.healthBar != null) {
						enemy.healthBar.Show(0.0f);
					}
				}
			} else if (selectedAction.targetType == TargetType.Ally) {
				int len = _controller.party.Count;
				BattleCharacter battleChar;
				TargetCursor cursor;
				for (int i = 0; i < len; i++) {
					battleChar = _controller.party[i].battleChar;
					// An Ally action cannot target the acting character. Dead allies show a
					// disabled cursor and take no taps.
					if (!battleChar.properties.isTargetable || battleChar == selectedCharacter.battleChar) {
						continue;
					}
					cursor = ObjectPool.instance.GetObjectForType("TargetCursor", false, Vector3.zero, true).GetComponent<TargetCursor>();
					cursor.transform.position = battleChar.top;
					cursor.transform.parent = battleChar.transform;
					
					cursors.Add(cursor);
					
					if (battleChar.stats.isDead) {
						cursor.isEnabled = false;
					} else {
						battleChar.uiItem.OnDownUIItem += OnTargetEnemyHandler;
					}
				}
			} else if (selectedAction.targetType == TargetType.FallenAlly) {
				int len = _controller.party.Count;
				BattleCharacter player;
				TargetCursor cursor;
				for (int i = 0; i < len; i++) {
					player = _controller.party[i].battleChar;
					if ((!player.properties.isTargetable && !player.properties.isFallen) || player == selectedCharacter.battleChar) {
						continue;
					}
					cursor = ObjectPool.instance.GetObjectForType("TargetCursor", false, Vector3.zero, true).GetComponent<TargetCursor>();
					cursor.transform.position = player.top;
					cursor.transform.parent = player.transform;
					
					cursors.Add(cursor);
					
					// For FallenAlly actions only dead party members accept taps; living ones show
					// a disabled cursor.
					if (player.stats.isDead) {
						player.uiItem.OnDownUIItem += OnTargetEnemyHandler;
					} else {
						cursor.isEnabled = false;
					}
				}
			} else {
				// Any other target type targets the acting character directly, without waiting for
				// input.
				targets.Add(selectedCharacter.battleChar);
				TargetsSelected();
				return;
			}
			// A tap anywhere else cancels the selection through OnDeselectTargetHandler. This is
			// subscribed only in the single-target branches that wait for input.
			GameCamera.instance.screenTouch.OnDown += OnDeselectTargetHandler;
		}
	}
	
	/// <summary>
	/// Handles taps on enemies and on party members alike. The position checks reject a target the
	/// action cannot reach and show a short label instead of selecting it.
	/// </summary>
	virtual protected void OnTargetEnemyHandler (tk2dUIItem obj)
	{
		BattleCharacter enemy = obj.GetComponentInParent<BattleCharacter>();
		if (enemy != null) {
			
			if (enemy.properties.isFlying && (selectedAction.targetPositionNew & TargetPositionNew.Flying) == 0) {
				GUILabelManager.instance.ShowLabel(Language.Get("TOO_HIGH", "TUTORIALS"), TextAnchor.LowerCenter, new Vector3(0.0f, 10.0f, 0.0f), 2.0f, true, "UI", "GUI");
				return;
			} else if (enemy.properties.isUnderground && (selectedAction.targetPositionNew & TargetPositionNew.Underground) == 0) {
				GUILabelManager.instance.ShowLabel(Language.Get("CANT_SEE_TARGET", "TUTORIALS"), TextAnchor.LowerCenter, new Vector3(0.0f, 10.0f, 0.0f), 2.0f, true, "UI", "GUI");
				return;
			} else if (enemy.properties.isStealthed && (selectedAction.targetPositionNew & TargetPositionNew.Stealthed) == 0) {
				GUILabelManager.instance.ShowLabel(Language.Get("CANT_SEE_TARGET", "TUTORIALS"), TextAnchor.LowerCenter, new Vector3(0.0f, 10.0f, 0.0f), 2.0f, true, "UI", "GUI");
				return;
			}
			
			targets.Add(enemy);
			TargetsSelected();
		}
	}
	
	virtual protected void TargetsSelected ()
	{
		// Items are removed one at a time from the active inventory and counted. Abilities cost
		// their star price and clear the next-action discount. In both cases the cost is paid only
		// here, after the targets are fixed.
		if (selectedAction is Item) {
			PlayerGameState.instance.activeInventory.RemoveItem(selectedAction as Item, 1, true);
			_controller.itemUsed = true;
			GameController.instance.numItemsUsed++;
		} else {
			_controller.RemoveStars(selectedCharacter.battleChar.GetAbilityStarCost(selectedAction));
			_controller.nextActionDiscount = 0;
		}
		_controller.ChangeState(BattleState.WaitingForAction, selectedCharacter, selectedAction, targets);
	}

	/// <summary>
	/// Ignored while the game is paused. Otherwise the gathered targets are dropped and the player
	/// returns to action selection without paying anything.
	/// </summary>
	virtual protected void OnDeselectTargetHandler ()
	{
		if (PauseManager.instance.isPaused) {
			return;
		}
		targets.Clear();
		_controller.ChangeState(BattleState.SelectingAction, true);
	}

	/// <summary>
	/// Each cursor is re-enabled and unrotated before it goes back to the pool.
	/// </summary>
	protected void RemoveCursors() {
		int len = cursors.Count;
		for (int i = 0; i < len; i++) {
			cursors[i].isEnabled = true;
			cursors[i].transform.rotation = Quaternion.identity;
			ObjectPool.PoolObject2(cursors[i].gameObject, false);
		}
		cursors.Clear();
	}

	virtual public void Exit ()
	{
		RemoveCursors();

		// Every enemy and party member is unsubscribed, including ones never subscribed. Removing
		// a handler that a delegate does not hold leaves the delegate unchanged.
		BattleCharacter enemy;
		int len = _controller.enemies.Count;
		for (int i = 0; i < len; i++) {
			enemy = _controller.enemies[i];
			enemy.uiItem.OnDownUIItem -= OnTargetEnemyHandler;
			if (enemy.healthBar != null) {
				enemy.healthBar.Hide();
			}
		}
		len = _controller.party.Count;
		for (int i = 0; i < len; i++) {
			BattleCharacter battleChar;
			battleChar = _controller.party[i].battleChar;
			battleChar.uiItem.OnDownUIItem -= OnTargetEnemyHandler;
		}
		GameCamera.instance.screenTouch.OnDown -= OnDeselectTargetHandler;
	}
	#endregion

	public BattleState type {
		get {
			return BattleState.SelectingTargets;
		}
	}
}
