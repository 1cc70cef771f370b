/*
 * Keeps a room's depth-sortable objects in the room map's shared sort list while the room is
 * enabled, runs the room's pending entry events one by one, and fades secret-room overlay sprites
 * out on entry and back in on exit. Prepare is where each pending event gets Init, so it is
 * expected to run before the Enter coroutine. Enter runs each event, shows level-up popups for
 * lagging party members, finishes the event, then raises OnEventsComplete and records the visit.
 * Neighbour lookups and open checks read the links in roomData.
 */
using UnityEngine;
using Holoville.HOTween;
using System.Collections;
using System.Collections.Generic;
using System;

public enum Direction { North, East, South, West, Null }

public class Room : MonoBehaviour {
	public RoomMap roomMap;
	public RoomData roomData = new RoomData();
	public List<RoomEvent> onEnterRoomEvents = new List<RoomEvent>();
	/// <summary>
	/// Objects this room puts into the shared sort list while it is enabled; filled by AddSortable
	/// and CleanUpSortables.
	/// </summary>
	[HideInInspector]
	public List<Sortable> sortables = new List<Sortable>();
	[HideInInspector]
	public int groundAnchorIndex = 4;
	[HideInInspector]
	public Vector2 groundSize = new Vector2(568, 384);

	public tk2dSprite groundFill;
	public bool isSecret;
	public List<tk2dSprite> secretSprites = new List<tk2dSprite>();
	
	public event Action OnEventsComplete;
	
	/// <summary>
	/// Number of Enter runs that have completed; Prepare plays the secret-room sound only while it
	/// is zero.
	/// </summary>
	private int _entryCount;
	
	private GameController _gameController;
	private SortManager _sortManager;

	void Awake() {
		_gameController = GameController.instance;
		if (roomMap == null) {
			roomMap = _gameController.roomMap;
		}
		_sortManager = roomMap.sortManager;
		
		// remove sortables that might be missing
		for (int i = sortables.Count-1; i>=0; i--) {
			if (sortables[i] == null) {
				sortables.RemoveAt(i);
				Debug.LogWarning("Removed missing element in sortables list in "+name);
			}
		}
		
		// remove secret sprites that might be missing
		for (int i = secretSprites.Count-1; i>=0; i--) {
			if (secretSprites[i] == null) {
				secretSprites.RemoveAt(i);
				Debug.LogWarning("Removed missing element in secret sprites list in "+name);
			} else {
				// Remaining secret sprites are switched on here; from then on their visibility is
				// driven by the alpha tweens in Prepare and Exit.
				secretSprites[i].gameObject.SetActive(true);
			}
		}
	}

	/// <summary>
	/// OnEnable adds every entry and OnDisable removes one occurrence of each, keeping the shared
	/// list in step with this room's active state.
	/// </summary>
	void OnEnable() {
		_sortManager.sortList.AddRange(sortables);
	}
	
	void OnDisable() {
		for (int i = 0, len = sortables.Count; i<len; i++) {
			_sortManager.sortList.Remove(sortables[i]);
		}
	}
	
	public void AddSortable(Sortable newSortable) {
		if (newSortable == null || sortables.Contains(newSortable)) {
			return;
		}
		
		sortables.Add(newSortable);
		// While the room is inactive the object is only recorded here; OnEnable adds it to the
		// shared list later.
		if (gameObject.activeSelf) {
			_sortManager.sortList.Add(newSortable);
		}
	}

	public void Prepare() {
		RoomEvent roomEvent;
		int len = onEnterRoomEvents.Count;
		for (int i=0; i<len; i++) {
			roomEvent = onEnterRoomEvents[i];
			if (roomEvent == null || roomEvent.isComplete) {
				continue;
			}
			roomEvent.Init(_gameController, this);
			roomEvent.Prepare();
		}
		if (isSecret) {
			len = secretSprites.Count;
			for (int i=0; i<len; i++) {
				if (secretSprites[i] == null) {
					continue;
				}
				// Killing any running tween first stops a pending Exit fade-in from competing with
				// this fade-out.
				HOTween.Kill(secretSprites[i]);
				Color newColor = secretSprites[i].color;
				newColor.a = 0;
				HOTween.To(secretSprites[i], 0.5f, new TweenParms()
					.Prop("color", newColor)
					.Ease(EaseType.Linear)
					.Delay(0.1f));
			}
			if (_entryCount == 0) {
				// The integer Random.Range excludes its upper bound, so the clip suffix is 1, 2 or
				// 3.
				GFAudioManager.instance.PlayClip("sfx_stage_secretroom"+UnityEngine.Random.Range(1, 4));
			}
		}
	}
	
	public IEnumerator Enter() {
		int len = onEnterRoomEvents.Count;
		RoomEvent roomEvent;
		for (int i=0; i<len; i++) {
			roomEvent = onEnterRoomEvents[i];
			if (roomEvent == null || roomEvent.isComplete) {
				continue;
			}
			yield return StartCoroutine(roomEvent.Enter());
			
			#region Level Up check

			int partyCount = _gameController.party.Count;
			for (int j=0; j<partyCount; j++) {
				if (_gameController.party[j].level.data.lastRewardLevel < _gameController.party[j].level.level) {
					LevelUpPopup popup = ObjectPool.instance.GetObjectByComponent<LevelUpPopup>("LevelUp_Menu", false);
					popup.transform.parent = GUICamera.instance.anchorMiddleCenter;
					popup.transform.localPosition = new Vector3(0, 0, -150);
					// The loop ends only when lastRewardLevel reaches level, so Show or something
					// it triggers must raise it; a member at reward level 3 and level 5 keeps the
					// popup cycling until the reward level hits 5.
					while (_gameController.party[j].level.data.lastRewardLevel < _gameController.party[j].level.level) {
						yield return StartCoroutine(popup.Show(_gameController.party[j]));
						popup.gameObject.SetActive(false);
					}
					ObjectPool.PoolObject2(popup.gameObject, false);

				}
			}
			#endregion
			roomEvent.Finish();
		}
		if (OnEventsComplete != null) {
			OnEventsComplete();
		}
		// The visit is recorded before the counter rises, so later Prepare calls no longer play
		// the secret sound.
		PlayerGameState.instance.EnterRoom(roomData.guid, isSecret, true);
		_entryCount++;
	}
	
	public void Exit() {
		if (isSecret) {
			int len = secretSprites.Count;
			for (int i=0; i<len; i++) {
				if (secretSprites[i] == null) {
					continue;
				}
				HOTween.Kill(secretSprites[i]);
				Color newColor = secretSprites[i].color;
				// Alpha returns to 1 over 0.5 s after a 1 s delay, reversing the fade done in
				// Prepare.
				newColor.a = 1;
				HOTween.To(secretSprites[i], 0.5f, new TweenParms()
					.Prop("color", newColor)
					.Ease(EaseType.Linear)
					.Delay(1));
			}
		}
	}

	#region Connected Room getters
	
	/// <summary>
	/// Returns true if this room is connected to a given room
	/// </summary>
	/// <param name='room'>
	/// Room to test if this room is connected to.
	/// </param>
	public bool IsConnectedToRoom(Room room) {
		if (northRoom == room || 
			eastRoom == room || 
			southRoom == room || 
			westRoom == room) {
			return true;
		}
		return false;
	}

	public bool IsRoomOpen(Direction direction) {
		switch(direction) {
			case Direction.North:
				return isNorthRoomOpen;
			case Direction.East:
				return isEastRoomOpen;
			case Direction.South:
				return isSouthRoomOpen;
			default:
				return isWestRoomOpen;
		}
	}
	
	public int entryCount {
		get {
			return _entryCount;
		}
	}
	
	public Room eastRoom {
		get {
			return roomData.eastRoom;
		}
	}
	
	public Room westRoom {
		get {
			return roomData.westRoom;
		}
	}

	public Room northRoom {
		get {
			return roomData.northRoom;
		}
	}

	public Room southRoom {
		get {
			return roomData.southRoom;
		}
	}

	/// <summary>
	/// A side is open only if a neighbour exists, that neighbour has a waypoint on the facing side,
	/// and the side is not locked; the other three checks follow the same pattern.
	/// </summary>
	public bool isEastRoomOpen {
		get {
			return roomData.eastRoom != null && 
				roomData.eastRoom.roomData.waypointWest != null &&
				!roomData.eastLocked;
		}
	}

	public bool isWestRoomOpen {
		get {
			return roomData.westRoom != null && 
				roomData.westRoom.roomData.waypointEast != null &&
				!roomData.westLocked;
		}
	}

	public bool isNorthRoomOpen {
		get {
			return roomData.northRoom != null && 
				roomData.northRoom.roomData.waypointSouth != null &&
				!roomData.northLocked;
		}
	}

	public bool isSouthRoomOpen {
		get {
			return roomData.southRoom != null && 
				roomData.southRoom.roomData.waypointNorth != null &&
				!roomData.southLocked;
		}
	}

	#endregion

	public bool HasUnfinishedEvents() {
		int len = onEnterRoomEvents.Count;
		RoomEvent roomEvent;
		for (int i=0; i<len; i++) {
			roomEvent = onEnterRoomEvents[i];
			if (roomEvent != null && !roomEvent.isComplete) {
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// Checks all children that are a part of the sortManager exist in the sortables list.
	/// </summary>
	public void CleanUpSortables() {
		int len; 
		Transform child;
		len = transform.childCount;
		for (int i=0; i<len; i++) {
			child = transform.GetChild(i);
			Sortable sortable;
			sortable = child.GetComponent<Sortable>();
			if (sortable != null && !sortables.Contains(sortable)) {
				sortables.Add(sortable);
			}
			Sortable[] subSortables;
			// Passing true includes inactive objects; the result also holds the child's own
			// Sortable, which Contains keeps from being added twice.
			subSortables = child.GetComponentsInChildren<Sortable>(true);
			foreach (Sortable s in subSortables) {
				if (s.includeInSortManager && !sortables.Contains(s)) {
					sortables.Add(s);
				}
			}
		}
		
		// cleanup missing sortables
		for (int i=sortables.Count-1; i>=0; i--) {
			// IsChildOf is true for any descendant, so nested sortables stay; the shared sort list
			// itself is not touched here.
			if (sortables[i] == null) {
				Debug.Log("Removed at index "+i);
				sortables.RemoveAt(i);
			} else if (!sortables[i].transform.IsChildOf(transform)) {
				Debug.Log("Removed "+sortables[i].name+" because it's no longer a child of this room");
				sortables.RemoveAt(i);
			}
		}
	
	}
}
