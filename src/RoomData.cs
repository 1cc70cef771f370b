/*
 * Serializable per-room record of the neighbouring room and entry waypoint on each side, per-side
 * lock flags, an id and a grid position. North and south rooms and all locks are hidden from the
 * inspector.
 */
using UnityEngine;
using System;


[Serializable]
public class RoomData {
	public Room eastRoom;
	public Room westRoom;
	
	[HideInInspector]
	public Room northRoom;
	
	[HideInInspector]
	public Room southRoom;
	
	public RoomWaypoint waypointEast;
	public RoomWaypoint waypointWest;
	public RoomWaypoint waypointNorth;
	public RoomWaypoint waypointSouth;
	
	[HideInInspector]
	public bool northLocked;
	
	[HideInInspector]
	public bool eastLocked;
	
	[HideInInspector]
	public bool southLocked;
	
	[HideInInspector]
	public bool westLocked;
	
	[HideInInspector]
	public int guid = -1;
	
	[HideInInspector]
	public Vector2 gridPos = Vector2.zero;
}
