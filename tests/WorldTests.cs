/*
 * Builds small worlds and drives them with swipes, frames and simulated time. It covers moving
 * between rooms, blocked moves, inventory limits, pooled copies, and which chests and light doors
 * the save keeps. Persistence tests write state, restart on the same data folder, load it with
 * SetData, then run a frame so new objects read it.
 */
using UnityEngine;
using Xunit;

// The world outside battle: rooms and the swipes between them, the inventory's limits, the pool, and
// what the save keeps of the rooms' objects.
public class WorldTests : EngineTest {
	// The program quits and starts again on the same save.
	void Restart() {
		EngineHost.Reset(dataPath);
	}

	[Fact]
	public void SwipeMovesThePartyThroughRoomsRunningTheirEvents() {
		// The second room is made secret, with a sprite that goes transparent while the party is
		// inside and a once-only event whose guid the save records.
		GameController gc = WorldScene.Build(2, Character.Steven, Character.Garnet);
		Room first = gc.roomMap.rooms[0], second = gc.roomMap.rooms[1];
		second.isSecret = true;
		tk2dSprite secret = WorldScene.Add<tk2dSprite>("Secret", second.transform, second.transform.position);
		second.secretSprites.Add(secret);
		RoomEvent roomEvent = second.gameObject.AddComponent<RoomEvent>();
		roomEvent.guid = "event-1";
		roomEvent.onlyOnce = true;
		second.onEnterRoomEvents.Add(roomEvent);
		Assert.True(EngineHost.RunUntil(() => gc.isInputEnabled, 2f));

		// A negative swipe moves east into the second room; input stays off until the move and its
		// events finish.
		WorldScene.Swipe(-100f);
		Assert.Same(second, gc.curRoom);
		Assert.False(gc.isInputEnabled);
		Assert.True(EngineHost.RunUntil(() => gc.isInputEnabled, 10f));
		Assert.Equal(second.roomData.waypointWest.transform.position, gc.leader.transform.position);
		Assert.Equal(second.transform.position.x, GameCamera.instance.position.x);
		Assert.True(roomEvent.isComplete);
		Assert.True(PlayerGameState.instance.IsRoomEventCompleted("event-1"));
		Assert.Contains(second.roomData.guid, PlayerGameState.instance.data.levels[""].hiddenRoomsEntered);
		Assert.Equal(0f, secret.color.a);
		// The follower catches up on its own.
		Assert.True(EngineHost.RunUntil(() => Vector3.Distance(gc.party[1].transform.position, gc.leader.transform.position) <= gc.party[1].follow.minDistance, 2f));

		WorldScene.Swipe(100f);
		Assert.True(EngineHost.RunUntil(() => gc.isInputEnabled, 10f));
		Assert.Same(first, gc.curRoom);
		// Coming back leaves the second room's entry count at one, and its secret sprite fades
		// back to full alpha within 3 s.
		Assert.Equal(1, second.entryCount);
		Assert.True(EngineHost.RunUntil(() => secret.color.a > 0.999f, 3f));
	}

	[Fact]
	public void NoMoveToAClosedSide() {
		GameController gc = WorldScene.Build(2, Character.Steven);
		Assert.True(EngineHost.RunUntil(() => gc.isInputEnabled, 2f));
		Room first = gc.curRoom;

		// The first room has nothing to its west, so a positive swipe leaves the party in place; a
		// locked east side blocks the negative swipe until it is unlocked.
		WorldScene.Swipe(100f);
		Assert.Same(first, gc.curRoom);
		first.roomData.eastLocked = true;
		WorldScene.Swipe(-100f);
		Assert.Same(first, gc.curRoom);
		first.roomData.eastLocked = false;
		WorldScene.Swipe(-100f);
		Assert.NotSame(first, gc.curRoom);
	}

	[Fact]
	public void CurrencyStaysWithinItsMaximumAndItemsWithinTheirStack() {
		Item gem = ScriptableObject.CreateInstance<Item>();
		gem.stackLimit = 2;
		PlayerInventory inventory = PlayerInventory.instance;
		inventory.SetMaxCurrency(50, false);
		// Currency clamps to the 50 maximum and floors at 0 when 70 is taken from 50; five gems
		// against a stack limit of 2 give 2, and removing both drops the item from the list.
		inventory.AddCurrency(80, false);
		Assert.True(inventory.IsCurrencyMaxed());
		Assert.Equal(50, inventory.currency);
		inventory.RemoveCurrency(70, false);
		Assert.Equal(0, inventory.currency);
		inventory.AddItem(gem, 5, false);
		Assert.Equal(2, inventory.GetNumItems(gem));
		inventory.RemoveItem(gem, 2, false);
		Assert.DoesNotContain(gem, inventory.ItemList);
	}

	[Fact]
	public void PoolHandsOutACopyOfAPrefabAndTakesItBack() {
		ObjectPool pool = Placeholder.Create<ObjectPool>("ObjectPool");
		GameObject prefab = new GameObject("Spark");
		// The prefab is inactive, yet the copy comes out active, named Spark without a clone
		// suffix, and carrying the prefab's offset.
		prefab.SetActive(false);
		prefab.AddComponent<LinkPosition>().offset = new Vector3(0f, 5f, 0f);
		pool.objectPrefabs.Add(prefab);

		LinkPosition copy = pool.GetObjectByComponent<LinkPosition>("Spark");
		Assert.NotSame(prefab, copy.gameObject);
		Assert.Equal("Spark", copy.name);
		Assert.True(copy.gameObject.activeSelf);
		Assert.Equal(new Vector3(0f, 5f, 0f), copy.offset);
		ObjectPool.PoolObject2(copy.gameObject);
		Assert.False(copy.gameObject.activeSelf);
		Assert.Same(pool.transform, copy.transform.parent);
		// PoolObject2 parks the copy inactive under the pool. The next request with true hands
		// back that same copy at the given position; while it is out, the same request gives null,
		// as does an unknown name.
		Assert.Same(copy.gameObject, pool.GetObjectForType("Spark", true, new Vector3(1f, 2f, 0f)));
		Assert.Equal(new Vector3(1f, 2f, 0f), copy.transform.position);
		Assert.Null(pool.GetObjectForType("Spark", true));
		Assert.Null(pool.GetObjectForType("Nothing"));
	}

	// An opened chest and an unlocked light door, as their own Start finds them after a restart.
	static TreasureChest Chest(string guid) {
		// Built inactive so the guid is set first; the 20-frame open clip is added before the
		// frame in which Start runs.
		GameObject go = new GameObject("Chest");
		go.SetActive(false);
		AEAnimationControllerTk2d animator = go.AddComponent<AEAnimationControllerTk2d>();
		go.AddComponent<tk2dUIItem>();
		go.AddComponent<BoxCollider2D>();
		TreasureChest chest = go.AddComponent<TreasureChest>();
		chest.guid = guid;
		go.SetActive(true);
		animator.AddClip("open", 20);
		return chest;
	}

	static LightDoor Door(string guid) {
		// The door's room starts with its east side locked, so an unlock shows up as eastLocked
		// turning false.
		LightDoor door = Placeholder.Create<LightDoor>("LightDoor");
		door.guid = guid;
		door.direction = Direction.East;
		door.room.roomData.eastLocked = true;
		return door;
	}

	[Fact]
	public void OpenedChestAndUnlockedDoorStaySoAfterARestart() {
		PlayerGameState.instance.UnlockLightDoor("door-1", false);
		// After the restart the chest is open with its UI item disabled, and the door clears its
		// room's east lock and hides along with its keypad.
		PlayerGameState.instance.OpenChest("chest-1", true);

		Restart();
		PlayerGameState.instance.SetData(SaveUtility.LoadPlayerGameStateData(), false);
		TreasureChest chest = Chest("chest-1");
		LightDoor door = Door("door-1");
		EngineHost.Frame();
		Assert.True(chest.isOpen);
		Assert.False(chest.uiItem.enabled);
		Assert.False(door.room.roomData.eastLocked);
		Assert.False(door.gameObject.activeSelf);
		Assert.False(door.keyPad.gameObject.activeSelf);
	}

	[Fact]
	public void SettingsCanTurnOffKeepingChestsAndDoors() {
		GameSettings settings = GameSettings.instance;
		// Falls back to a new GameSettings when instance is null; the finally sets both flags back
		// to true even if a save call throws.
		if (settings == null) {
			settings = ScriptableObject.CreateInstance<GameSettings>();
		}
		settings.saveOpenedChests = settings.saveUnlockedDoors = false;
		try {
			PlayerGameState.instance.UnlockLightDoor("door-2", false);
			PlayerGameState.instance.OpenChest("chest-2", true);
		} finally {
			settings.saveOpenedChests = settings.saveUnlockedDoors = true;
		}

		// With saving off, nothing of chest-2 or door-2 survives the restart: the chest reads
		// closed and the door stays active over a locked east side.
		Restart();
		PlayerGameState.instance.SetData(SaveUtility.LoadPlayerGameStateData(), false);
		LightDoor door = Door("door-2");
		EngineHost.Frame();
		Assert.False(PlayerGameState.instance.IsChestOpen("chest-2"));
		Assert.True(door.room.roomData.eastLocked);
		Assert.True(door.gameObject.activeSelf);
	}
}
