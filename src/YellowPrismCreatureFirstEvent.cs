/*
 * Plays a prism-creature scene. Prepare takes the creature from the pool and places it at the
 * placeholder's position and facing. Enter shows its intro with a fade and a conversation, then
 * turns it around, runs it forward 300 units and pools it before a second conversation. OnDestroy
 * detaches the event from its room and destroys the placeholder, in edit mode as well.
 */
using UnityEngine;
using System.Collections;
using Holoville.HOTween;
using Holoville.HOTween.Core.Easing;

[ExecuteInEditMode]
public class YellowPrismCreatureFirstEvent : RoomEvent
{
	public PrefabPlaceholder prismCreaturePrefab;
	public Conversation conversation1;
	public Conversation conversation2;
	
	public AudioClip introSound;

	private MovementControls _prismCreature;
	private AEAnimationControllerTk2dNew _animator;

	public override void Prepare()
	{
		_prismCreature = ObjectPool.instance.GetObjectByComponent<MovementControls>(prismCreaturePrefab.prefab.name);
		_prismCreature.transform.parent = _room.transform;
		_prismCreature.direction.direction = prismCreaturePrefab.direction;
		_prismCreature.transform.position = prismCreaturePrefab.transform.position;
		_animator = _prismCreature.animator as AEAnimationControllerTk2dNew;
	}

	public override IEnumerator Enter()
	{
		_prismCreature.gameObject.SetActive(true);
		
		_animator.Play("intro");
		GFAudioManager.instance.PlayClip(introSound, 1f, false, 0f, 128, GFAudioManager.SFX_GROUP);
		
		// Reset to opaque white so the fade always starts from full alpha.
		_animator.tintColor = Color.white;
		AEAnimationTk2d anim = _animator.currentAnim;
		while (anim.currentFrame < 32) {
			yield return null;
		}
		
		HOTween.To(_animator, 0.6f, new TweenParms().Prop("tintColor", new Color(1f, 1f, 1f, 0f)).Ease(EaseType.EaseInSine));
		
		while (anim.isPlaying) {
			yield return null;
		}
		
		yield return StartCoroutine(DialogueTree.Play(conversation1));
		
		// Turned first, so it runs opposite to the facing taken from the placeholder.
		_prismCreature.direction.TurnAround();
		yield return StartCoroutine(_prismCreature.RunForward(300f));
		// Returned to the pool only after the run coroutine has finished.
		ObjectPool.PoolObject2(_prismCreature.gameObject);
		
		yield return StartCoroutine(DialogueTree.Play(conversation2));
	}
	
	void OnDestroy()
	{
		if (_room == null) {
			_room = GetComponentInParent<Room>();
		}
		
		if (_room != null) {
			// Defend our Room from missing events.
			if (_room.onEnterRoomEvents.Contains(this)) {
				_room.onEnterRoomEvents.Remove(this);
			}
		}
		
		if (prismCreaturePrefab != null) {
			DestroyImmediate(prismCreaturePrefab.gameObject);
		}
	}
}
