/*
 * Base for events a room runs on entry; subclasses override Prepare, Enter and Finish. Completion
 * is read from PlayerGameState by guid in Awake, and Reset gives a new component a fresh guid.
 */
using UnityEngine;
using System.Collections;


public class RoomEvent : MonoBehaviour {
	public bool repeatable;
	public bool onlyOnce;
	public string guid = string.Empty;
	
	protected GameController _gameController;
	protected Room _room;
	
	private bool _isInitialized;
	private bool _isComplete;
	
	void Awake() {
		_room = GetComponent<Room>();
		_isComplete = PlayerGameState.instance.IsRoomEventCompleted(guid);
	}
	
	void Reset() {
		if (string.IsNullOrEmpty(guid)) {
			guid = System.Guid.NewGuid().ToString();
		}
	}
	
	public virtual void Init(GameController gameController, Room room) {
		_gameController = gameController;
		_room = room;
		_isInitialized = true;
	}
	
	public virtual void Prepare() {
		
	}
	
	public virtual IEnumerator Enter() {
		yield break;
	}
	
	public virtual void Finish() {
		// A repeatable event never becomes complete, so it runs on every entry; only a
		// non-repeatable onlyOnce event is saved to PlayerGameState.
		_isComplete = !repeatable;
		if (!repeatable && onlyOnce) {
			PlayerGameState.instance.CompleteRoomEvent(guid, true);
		}
	}
	
	public bool isInitialized {
		get {
			return _isInitialized;
		}
	}
	
	public virtual bool isComplete {
		get {
			return _isComplete;
		}
	}
}
