/*
 * Cutscene room event in which the yellow prism creature appears, talks, hands the leader a prism
 * and dissolves. Prepare must run before Enter because Enter relies on the pooled creature and
 * animator it sets up. Enter stops the followers and moves the party into formation. It then runs
 * the creature's intro fade, the first conversation and the leader's item pose with a prism
 * sprite. After that come the creature's outro with death particles, pooling of both objects and
 * the second conversation. Finish grants the yellow light, and OnDestroy detaches the event from
 * its room.
 */
using System.Collections;
using UnityEngine;
using Holoville.HOTween;

[ExecuteInEditMode]
public class YellowPrismCreatureSecondEvent : RoomEvent {
	public PrefabPlaceholder prismCreaturePrefab;
	public Conversation conversation1;
	public Conversation conversation2;
	public AudioClip introSound;
	public AudioClip outroSound;

	public PartyFormation partyFormation;

	private MovementControls _prismCreature;
	private AEAnimationControllerTk2dNew _animator;

	void Start () {
		if (partyFormation == null)
			partyFormation = GetComponent<PartyFormation>();
	}

	public override void Prepare () {
		// The creature is fetched by the placeholder prefab's name, then takes the placeholder's
		// facing and position.
		_prismCreature = ObjectPool.instance.GetObjectByComponent<MovementControls>(prismCreaturePrefab.prefab.name);
		_prismCreature.transform.parent = _room.transform;
		_prismCreature.direction.direction = prismCreaturePrefab.direction;
		_prismCreature.transform.position = prismCreaturePrefab.transform.position;

		_animator = _prismCreature.animator as AEAnimationControllerTk2dNew;
	}

	public override IEnumerator Enter () {
		int len = _gameController.party.Count;

		// Index 0 is skipped. The same len is reused at the end to re-enable exactly these
		// members.
		for (int x = 1; x < len; ++x)
			_gameController.party[x].follow.enabled = false;

		_gameController.leader.battleChar.direction.direction = Direction.West;

		yield return StartCoroutine(partyFormation.MoveIntoFormation(_gameController.partyBC));

		_prismCreature.gameObject.SetActive(true);
		_animator.Play("intro", true, true, false);
		GFAudioManager.instance.PlayClip(introSound, 1f, false, 0f, 128, GFAudioManager.SFX_GROUP);

		// Starts fully opaque, then fades alpha to 0 over 0.6 s once the intro reaches frame 32.
		_animator.tintColor = Color.white;
		var anim = _animator.currentAnim;
		while (anim.currentFrame < 32)
			yield return null;

		HOTween.To(_animator, 0.6f, new TweenParms().Prop("tintColor", new Color(1f, 1f, 1f, 0f)).Ease(EaseType.EaseInSine));

		while (anim.isPlaying)
			yield return null;

		yield return StartCoroutine(DialogueTree.Play(conversation1));

		var steven = GameController.instance.leader;

		steven.animator.Play("itemCollect_intro", true, true, false);
		steven.animator.AddToQueue("itemCollect_hold", false, true);
		anim = steven.animator.currentAnim;

		// wait until the pose is roughly at it's top
		while (anim.currentFrame < (anim.lastFrame - 2))
			yield return null;

		// The prism is shown 56 units above the leader on the Effects sorting layer.
		tk2dSprite prismSprite = ObjectPool.instance.GetObjectByComponent<tk2dSprite>("GameSpriteSprite");
		prismSprite.transform.position = steven.transform.position + new Vector3(0, 56, 0);
		prismSprite.SetSprite("item_prism");
		prismSprite.GetComponent<Renderer>().sortingLayerName = "Effects";
		prismSprite.gameObject.SetActive(true);

		yield return new WaitForSeconds(0.5f);

		// Stays cleared through the outro and is restored only after the creature has finished.
		_animator.returnToDefault = false;
		_animator.Play("outro", true, true, false);
		GFAudioManager.instance.PlayClip(outroSound, 1f, false, 0f, 128, GFAudioManager.SFX_GROUP);

		yield return new WaitForSeconds(0.6f);

		BossDeathParticles deathParticles = ObjectPool.instance.GetObjectByComponent<BossDeathParticles>("Prism_Death_Particle_Yellow");
		deathParticles.transform.position = _prismCreature.transform.position + new Vector3(0, 41, 0);
		deathParticles.gameObject.SetActive(true);
		// Runs on the game controller, so the particle coroutine is independent of this
		// component's coroutines. It also receives the prism sprite object.
		_gameController.StartCoroutine(deathParticles.Play(prismSprite.gameObject, .05f, 5f));

		// Tints back to white over the outro's actual duration.
		var tween = HOTween.To(_animator, _animator.currentAnim.actualDuration, new TweenParms().Prop("tintColor", Color.white).Ease(EaseType.Linear));

		anim = _animator.currentAnim;
		// Continues only once the particles have deactivated, the outro has ended and the tween is
		// complete.
		while (deathParticles.gameObject.activeSelf || anim.isPlaying || !tween.isComplete)
			yield return null;

		_animator.returnToDefault = true;

		ObjectPool.PoolObject2(_prismCreature.gameObject);

		yield return new WaitForSeconds(0.5f);

		// The prism sprite is pooled 0.5 s after the creature.
		ObjectPool.PoolObject2(prismSprite.gameObject);
		steven.animator.Play("itemCollect_outro", true, true, false);
		anim = steven.animator.currentAnim;
		while (anim.isPlaying)
			yield return null;

		steven.animator.PlayDefault(true);

		yield return StartCoroutine(DialogueTree.Play(conversation2));

		for (int x = 1; x < len; ++x)
			_gameController.party[x].follow.enabled = true;
	}

	public override void Finish() {
		base.Finish();
		// Base finishing runs first, then the yellow light is added.
		PlayerGameState.instance.AddLight(CharacterColor.Yellow, true);
	}

	void OnDestroy() {
		// In edit mode _room may never have been set, so it is looked up from the parents.
		if (_room == null)
			_room = GetComponentInParent<Room>();

		if (_room != null && _room.onEnterRoomEvents.Contains(this))
			_room.onEnterRoomEvents.Remove(this);

		// Removes the placeholder object immediately, since this can run outside play mode.
		if (prismCreaturePrefab != null)
			DestroyImmediate(prismCreaturePrefab.gameObject);
	}
}
