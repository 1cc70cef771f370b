/*
 * Plays a scripted scene with a violet prism creature. Prepare takes the creature from the object
 * pool and places it at the placeholder's position and facing. Enter plays the creature's intro
 * with a fade, a conversation, and the leader collecting a prism sprite shown above him. The
 * creature's outro and death particles follow, then a second conversation. Finish adds the violet
 * light after base completion, and OnDestroy detaches the event from its room and destroys the
 * placeholder; ExecuteInEditMode makes that run in the editor as well.
 */
using UnityEngine;
using System.Collections;
using Holoville.HOTween;
using Holoville.HOTween.Core.Easing;

[ExecuteInEditMode]
public class VioletPrismCreatureEvent : RoomEvent
{
	public PrefabPlaceholder prismCreaturePrefab;
	public Conversation conversation1;
	public Conversation conversation2;

	public AudioClip introSound;
	public AudioClip outroSound;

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
		
		// Set to opaque white first so each run begins at full alpha before the fade below.
		_animator.tintColor = Color.white;
		AEAnimationTk2d anim = _animator.currentAnim;
		while (anim.currentFrame < 32) {
			yield return null;
		}
		
		// Tint alpha tweens from 1 to 0 over 0.6 seconds with ease-in sine while the intro plays
		// on.
		HOTween.To(_animator, 0.6f, new TweenParms().Prop("tintColor", new Color(1f, 1f, 1f, 0f)).Ease(EaseType.EaseInSine));
		
		while (anim.isPlaying) {
			yield return null;
		}
		
		yield return StartCoroutine(DialogueTree.Play(conversation1));

		PlayerCharacter steven = GameController.instance.leader;
		steven.animator.Play("itemCollect_intro");
		// The hold clip is queued so the leader stays in the collect pose until the outro is
		// played later.
		steven.animator.AddToQueue("itemCollect_hold", false, true);
		
		anim = steven.animator.currentAnim;
		
		// Waits until two frames before the intro's last frame, then shows the prism 56 units
		// above the leader.
		while (anim.currentFrame < anim.lastFrame - 2) {
			yield return null;
		}
		
		tk2dSprite prismSprite = ObjectPool.instance.GetObjectByComponent<tk2dSprite>("GameSpriteSprite");
		prismSprite.transform.position = steven.transform.position + new Vector3(0f, 56f, 0f);
		prismSprite.SetSprite("item_prism");
		prismSprite.GetComponent<Renderer>().sortingLayerName = "Effects";
		prismSprite.gameObject.SetActive(true);
		
		yield return new WaitForSeconds(0.5f);

		// Cleared for the outro and set back only after the particles, outro and tint tween have
		// all finished.
		_animator.returnToDefault = false;
		
		_animator.Play("outro");
		GFAudioManager.instance.PlayClip(outroSound, 1f, false, 0f, 128, GFAudioManager.SFX_GROUP);

		yield return new WaitForSeconds(0.6f);
		
		BossDeathParticles deathParticles = ObjectPool.instance.GetObjectByComponent<BossDeathParticles>("Prism_Death_Particle_Violet");
		deathParticles.transform.position = _prismCreature.transform.position + new Vector3(0f, 41f, 0f);
		deathParticles.gameObject.SetActive(true);
		
		// Started on the game controller, so the particle coroutine belongs to that object rather
		// than to this event.
		_gameController.StartCoroutine(deathParticles.Play(prismSprite.gameObject, 0.05f, 5f));
		
		// Tints back to opaque white, linearly, over the outro's own duration.
		Tweener tween = HOTween.To(_animator, _animator.currentAnim.actualDuration, new TweenParms().Prop("tintColor", Color.white).Ease(EaseType.Linear));

		anim = _animator.currentAnim;
		
		// Waits for all three: particles deactivated, outro done and tween complete.
		while (deathParticles.gameObject.activeSelf || anim.isPlaying || !tween.isComplete) {
			yield return null;
		}

		_animator.returnToDefault = true;
		
		// The creature is pooled first, and the prism sprite half a second later.
		ObjectPool.PoolObject2(_prismCreature.gameObject);
		
		yield return new WaitForSeconds(0.5f);
		
		ObjectPool.PoolObject2(prismSprite.gameObject);
		
		steven.animator.Play("itemCollect_outro");
		anim = steven.animator.currentAnim;
		
		while (anim.isPlaying) {
			yield return null;
		}
		
		steven.animator.PlayDefault();
		
		yield return StartCoroutine(DialogueTree.Play(conversation2));
	}

	public override void Finish()
	{
		base.Finish();

		PlayerGameState.instance.AddLight(CharacterColor.Violet, true);
	}

	void OnDestroy()
	{
		// Falls back to the nearest Room among the parents when _room was never assigned.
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
