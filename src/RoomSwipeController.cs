using System;
using UnityEngine;

/// <summary>
/// Turns a swipe into a move to the neighbouring room on the other side (swiping left goes east),
/// when that side is open. OnRoomChange gives the new room, the direction, the waypoint left by
/// and the waypoint entered by; GameController does the move.
/// </summary>
public class RoomSwipeController : MonoBehaviour {
	public event Action<Room, Direction, RoomWaypoint, RoomWaypoint> OnRoomChange;

	/// <summary>
	/// Screen pixels before a press counts as a drag, and before a drag counts as a swipe.
	/// </summary>
	public float dragDistance = 10f;
	public float swipeDistance = 60f;

	private bool _isDown;
	private bool _isDragging;
	private Vector3 _downPosition;

	public bool isDragging {
		get { return _isDragging; }
	}

	/// <summary>
	/// A swipe under way ends when swiping is turned off (GameController does so while input is
	/// held by an object or a running event) and while the game is paused.
	/// </summary>
	void OnDisable() {
		_isDown = false;
		_isDragging = false;
	}

	void Update() {
		if (PauseManager.instance.isPaused) {
			OnDisable();
			return;
		}
		Vector3 drag = Input.mousePosition - _downPosition;
		if (Input.GetMouseButtonDown(0)) {
			_isDown = true;
			_downPosition = Input.mousePosition;
		} else if (_isDown && Input.GetMouseButton(0)) {
			if (drag.magnitude > dragDistance) {
				_isDragging = true;
			}
		} else if (_isDown) {
			_isDown = false;
			if (_isDragging) {
				_isDragging = false;
				if (Mathf.Abs(drag.x) >= Mathf.Abs(drag.y) && Mathf.Abs(drag.x) >= swipeDistance) {
					ChangeRoom(drag.x < 0 ? Direction.East : Direction.West);
				} else if (Mathf.Abs(drag.y) >= swipeDistance) {
					ChangeRoom(drag.y < 0 ? Direction.North : Direction.South);
				}
			}
		}
	}

	/// <summary>
	/// A side is left only through an open neighbour and this room's waypoint on that side.
	/// </summary>
	private void ChangeRoom(Direction direction) {
		RoomData data = GameController.instance.curRoom.roomData;
		Room next;
		RoomWaypoint exit, enter;
		switch (direction) {
			case Direction.North:
				next = data.northRoom; exit = data.waypointNorth; enter = next == null ? null : next.roomData.waypointSouth;
				break;
			case Direction.East:
				next = data.eastRoom; exit = data.waypointEast; enter = next == null ? null : next.roomData.waypointWest;
				break;
			case Direction.South:
				next = data.southRoom; exit = data.waypointSouth; enter = next == null ? null : next.roomData.waypointNorth;
				break;
			default:
				next = data.westRoom; exit = data.waypointWest; enter = next == null ? null : next.roomData.waypointEast;
				break;
		}
		if (GameController.instance.curRoom.IsRoomOpen(direction) && exit != null && OnRoomChange != null) {
			OnRoomChange(next, direction, exit, enter);
		}
	}
}
