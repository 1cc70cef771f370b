/*
 * Controls whether this room object's tk2d UI item can be clicked, based on whether the player is
 * in its room and how they entered it. Start subscribes to the camera's room-change event, and
 * leaving the room disables the item. Entering the room only records the entry waypoint and waits
 * for the room's OnEventsComplete before deciding. The item is enabled when validWaypoints is
 * empty or contains that waypoint. When canChange is false, only the internal flag changes and
 * uiItem is left alone.
 */
using System.Collections.Generic;
using UnityEngine.Serialization;
using UnityEngine;

[RequireComponent(typeof(tk2dUIItem), typeof(BoxCollider2D))]
public class InteractiveRoomObject : MonoBehaviour {
	public static bool isEnabled = true;
	public static bool isInteracting;

	public tk2dUIItem uiItem;

	public Collider2D collider2d;
	public Room room;

	public List<RoomWaypoint> validWaypoints = new List<RoomWaypoint>();
	RoomWaypoint waypointEntered;

	bool _itemEnabled;
	public bool canChange = true;

	[FormerlySerializedAs("centerTransform")]
	[SerializeField]
	private Transform _centerTransform;

	void Awake() {
		if (_centerTransform == null)
			_centerTransform = transform;

		room = GetComponentInParent<Room>();

		if (collider2d == null)
			collider2d = uiItem.GetComponent<Collider2D>();
	}

	void Start() {
		GameCamera.instance.roomSwipeController.OnRoomChange += HandleOnRoomChange;
		_itemEnabled = false;

		if (canChange)
			uiItem.enabled = false;

		// No room-change event fires for the room the player already occupies, so the handler is
		// called directly here.
		if (GameController.instance.curRoom == room)
			HandleOnRoomChange(room, Direction.Null, null, GameController.instance.curRoomWaypoint);
	}

	void Reset() {
		uiItem = GetComponent<tk2dUIItem>();
	}

	void HandleOnEventsComplete () {
		// Unsubscribes itself so the check runs once per room entry.
		room.OnEventsComplete -= HandleOnEventsComplete;

		if (validWaypoints.Count == 0 || validWaypoints.Contains(waypointEntered))
			_itemEnabled = true;
		else
			_itemEnabled = false;

		if (canChange)
			uiItem.enabled = _itemEnabled;

		// Clears the waypoint so a later entry does not reuse it.
		waypointEntered = null;
	}

	void HandleOnRoomChange(Room room, Direction direction, RoomWaypoint exit, RoomWaypoint enter) {
		if (room == this.room) {
			room.OnEventsComplete += HandleOnEventsComplete;
			waypointEntered = enter;
		} else {
			_itemEnabled = false;

			if (canChange)
				uiItem.enabled = _itemEnabled;
		}
	}

	public bool itemEnabled {
		get { return _itemEnabled; }
		set {
			// Skips setting uiItem when the value is unchanged.
			if (value == _itemEnabled)
				return;

			_itemEnabled = value;

			if (canChange)
				uiItem.enabled = _itemEnabled;
		}
	}

	public Transform centerTransform {
		get {
			if (_centerTransform == null)
				_centerTransform = transform;

			return _centerTransform;
		}
	}
}
