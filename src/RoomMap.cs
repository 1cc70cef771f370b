/*
 * Holds the rooms with a parallel list of their grid positions at matching indices, gives each
 * added room an id from a serialized counter, and tracks the grid's bounding box. Start launches
 * the loop of the shared sort manager that rooms feed.
 */
using UnityEngine;
using System.Collections.Generic;

public class RoomMap : MonoBehaviour {
	public Room startRoom;
	public RoomWaypoint startWaypoint;
	public List<Room> rooms = new List<Room>();
	public List<Vector2> gridPositions = new List<Vector2>();
	public GameObject groundPrefab;
	public GameObject ceilingPrefab;
	public GameObject lightDoorPrefab;
	public GameObject keyPadPrefab;
	
	/// <summary>
	/// Each read returns the current value and then increments it, so every read consumes an id.
	/// </summary>
	public int nextGuid {
		get {
			return _nextGuid++;
		}
	}
	
	public int xMin;
	public int yMin;
	public int xMax;
	public int yMax;

	[SerializeField]
	private int _nextGuid;

	private SortManager _sortManager = new SortManager();
	
	public SortManager sortManager {
		get {
			return _sortManager;
		}
	}

	void Start() {
		StartCoroutine(_sortManager.Loop());
	}

	public void AddRoom(Room newRoom) {
		if (rooms.Count == 0) {
			startRoom = newRoom;
		}
		rooms.Add(newRoom);
		gridPositions.Add(newRoom.roomData.gridPos);
		newRoom.roomMap = this;
		newRoom.roomData.guid = nextGuid;
		Debug.Log("Added Room with Guid "+newRoom.roomData.guid);

		// Bounds only widen here; from the zero values RefreshGridLimits starts with, rooms at
		// (2,3) and (-1,5) give x from -1 to 2 and y from 0 to 5.
		if (newRoom.roomData.gridPos.x < xMin) {
			xMin = (int)newRoom.roomData.gridPos.x;
		}
		if (newRoom.roomData.gridPos.y < yMin) {
			yMin = (int)newRoom.roomData.gridPos.y;
		}
		if (newRoom.roomData.gridPos.x > xMax) {
			xMax = (int)newRoom.roomData.gridPos.x;
		}
		if (newRoom.roomData.gridPos.y > yMax) {
			yMax = (int)newRoom.roomData.gridPos.y;
		}
	}

	public void RemoveRoom(Room room) {
		int ind = rooms.IndexOf(room);
		if (ind > -1) {
			// The same index is removed from both lists to keep them aligned; bounds are then
			// recomputed, since removal can shrink them.
			rooms.RemoveAt(ind);
			gridPositions.RemoveAt(ind);
			
			if (room == startRoom && rooms.Count > 0) {
				startRoom = rooms[0];
			}
			
			RefreshGridLimits();
		}
	}

	public Room GetRoomAtGridPosition(int row, int col) {
		Room room = null;
		for (int i=0, len=rooms.Count; i<len; i++) {
			// Row is matched against y and column against x; the first match wins, and null means
			// no room there.
			if (rooms[i].roomData.gridPos.x == col && rooms[i].roomData.gridPos.y == row) {
				room = rooms[i];
				break;
			}
		}
		return room;
	}

	public void RefreshGridLimits() {
		xMin = 0;
		yMin = 0;
		xMax = 0;
		yMax = 0;
		for (int i=0, len=gridPositions.Count; i<len; i++) {
			if (gridPositions[i].x < xMin) {
				xMin = (int)gridPositions[i].x;
			}
			if (gridPositions[i].y < yMin) {
				yMin = (int)gridPositions[i].y;
			}
			if (gridPositions[i].x > xMax) {
				xMax = (int)gridPositions[i].x;
			}
			if (gridPositions[i].y > yMax) {
				yMax = (int)gridPositions[i].y;
			}
		}
	}
}
