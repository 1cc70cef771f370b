/*
 * Runs a room battle against predefined enemies. Prepare spawns each enemy from the pool and sets
 * its facing, level, health bar, scale, XP and loot from the definition and the game difficulty.
 * Each enemy is then added to the encounter and the room's sort list. Enter stops the exploration
 * music, pauses party following, runs the battle, and then restores both. Init turns off escape in
 * gauntlet levels, Finish completes the base event only on victory, and OnDestroy cleans up the
 * room list and the enemy definitions.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[ExecuteInEditMode]
public class EncounterEvent : RoomEvent
{
	public Encounter encounter;
	
	public override void Init (GameController gameController, Room room)
	{
		base.Init (gameController, room);
		
		// don't allow escape if this is for one of the new rift levels
		if(PlayerGameState.instance.activeLevel != null && PlayerGameState.instance.activeLevel.isGauntlet) {
			encounter.escapeEnabled = false;
		}
	}
	
	public override void Prepare()
	{
		int len = encounter.enemies.Count;
		for(int c = 0; c < len; ++c) {
			EnemyDefinition enemy = encounter.enemies[c];
			GameObject enemyGO = ObjectPool.instance.GetObjectForType(enemy.enemyPrefab.name, false, enemy.transform.position);
			enemyGO.transform.parent = _room.transform;
			BattleCharacter enemyChar = enemyGO.GetComponent<BattleCharacter>();
			enemyChar.direction.direction = enemy.direction;
			// Starts each enemy's default clip at a random frame from 0 up to, but not including,
			// lastFrame, so enemies don't idle in step.
			enemyChar.animator.PlayFromFrame(enemyChar.animator.defaultClip.name, UnityEngine.Random.Range (0,enemyChar.animator.defaultClip.anim.lastFrame));
			if(enemyChar.level != null) {
				// Diamond difficulty uses diamondLevel and diamondScale in place of level and
				// scale.
				enemyChar.level.SetLevel(GameManager.difficulty == GameDifficulty.Diamond ? enemy.diamondLevel : enemy.level);
			}
			if(enemyChar.healthBar != null)
			{
				// Elite enemies get the Boss bar, others at level 6 or above get Yellow, and the
				// rest get Normal; a level 5 enemy gets Normal.
				if(enemyChar.properties.isElite)
					enemyChar.healthBar.SetType(EnemyHealthBarType.Boss);
				else if(enemyChar.level.level >= 6)
					enemyChar.healthBar.SetType(EnemyHealthBarType.Yellow);
				else
					enemyChar.healthBar.SetType(EnemyHealthBarType.Normal);
				
				enemyChar.healthBar.RefreshPosition();
			}
			enemyChar.SetScale(GameManager.difficulty == GameDifficulty.Diamond ? enemy.diamondScale : enemy.scale);
			// A negative reward falls back to the prefab's xpReward, while 0 gives no XP; for
			// example, diamondXPReward of -1 uses the prefab value.
			if(GameManager.difficulty == GameDifficulty.Diamond)
				enemyChar.xpReward = enemy.diamondXPReward < 0 ? enemy.enemyPrefab.GetComponent<BattleCharacter>().xpReward : enemy.diamondXPReward;
			else
				enemyChar.xpReward = enemy.xpReward < 0 ? enemy.enemyPrefab.GetComponent<BattleCharacter>().xpReward : enemy.xpReward;
			
			// Extra loot is applied only when the encounter allows it and the enemy has a loot
			// dropper.
			if(encounter.additionalLootDropsEnabled && enemyChar.lootDropper != null) {
				enemyChar.lootDropper.includeDefault = enemy.includeDefaultLootDrops;
				enemyChar.lootDropper.SetAdditionalItems(enemy.items,enemy.chances);
			}
			
			encounter.battleChars.Add(enemyChar);
			_room.roomMap.sortManager.sortList.Add(enemyChar.animator.GetComponent<Sortable>());			
		}
	}
	
	public override IEnumerator Enter()
	{		
		GFAudioManager.instance.StopById("exploreMusic");
		
		int len = _gameController.party.Count;
		for(int c = 1; c < len; ++c) {
			_gameController.party[c].follow.enabled = false;
		}
		
		_gameController.battleController.Init(_gameController.party, encounter, _gameController);
		yield return StartCoroutine(_gameController.battleController.BeginBattle());

		GFAudioManager.instance.PlayClip(_gameController.explorationMusic,"exploreMusic",1,true);

		for(int c = 1; c < len; ++c) {
			// A pending run is cancelled before following resumes.
			_gameController.party[c].battleChar.movement.CancelRunTo();
			_gameController.party[c].follow.enabled = true;
		}		
	}
	
	public override void Finish()
	{
		// Any result other than Victory skips base.Finish.
		if(_gameController.battleController.battleResult == BattleResult.Victory) {
			base.Finish();
		}
	}
	
	void OnDestroy()
	{
		if(_room == null) {
			_room = GetComponentInParent<Room>();
		}
		
		if(_room != null) {
			if(_room.onEnterRoomEvents.Contains(this))
				_room.onEnterRoomEvents.Remove(this);
		}
		
		// Destroys every non-null enemy definition object along with the event.
		int len = encounter.enemies.Count;
		for(int c = 0; c < len; ++c) {
			if(encounter.enemies[c] != null) {
				DestroyImmediate(encounter.enemies[c].gameObject);
			}
		}
	}
}
