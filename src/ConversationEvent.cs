/*
 * Plays a conversation in a pooled DialogueTree. Prepare fetches the tree and parents it to the
 * lower-center GUI anchor, Enter activates it and waits for the conversation, and Finish returns
 * it to the pool. OnDestroy also runs in the editor and removes the event from its room's list.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[ExecuteInEditMode]
public class ConversationEvent : RoomEvent
{
	public Conversation conversation;	
	private DialogueTree _dialogueTree;
	
	public override void Prepare ()
	{
		base.Prepare ();
		_dialogueTree = ObjectPool.instance.GetObjectForType("DialogueTree", false).GetComponent<DialogueTree>();
		_dialogueTree.transform.parent = GUICamera.instance.anchorLowerCenter;
		_dialogueTree.transform.localPosition = Vector3.zero;
		
	}
	
	public override IEnumerator Enter()
	{
		// A missing asset logs an error and ends Enter without activating the tree.
		if(conversation == null) {
			Debug.LogError("No conversation asset is present.");
			yield break;
		}

		_dialogueTree.gameObject.SetActive(true);
		yield return StartCoroutine(_dialogueTree.PlayConversation(conversation));
	}
	
	public override void Finish ()
	{
		base.Finish ();
		// Guards against Finish running without Prepare having stored a tree.
		if(_dialogueTree != null) {
			ObjectPool.PoolObject(_dialogueTree.gameObject);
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
	}
}
