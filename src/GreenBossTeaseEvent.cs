using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;

/// <summary>
/// This event triggers the sequence in which the green boss runs in,
/// summons a gem from the ground, and runs off again, leaving the
/// party to battle the gem.
/// </summary>
[ExecuteInEditMode]
public class GreenBossTeaseEvent: RoomEvent {

	public EnemyDefinition						bossDefinition;
	public EnemyDefinition						gemDefinition;
	public Conversation							preBattleConversation;
	public Conversation							postBattleConversation;
	public Encounter							encounter;
	public AudioClip							roarSound;
	public AudioClip							summonGemSound;

	// Component references
	private BattleCharacter						_greenBoss;
	private BattleCharacter						_gem;
	private Shaker								_cameraShaker;
	private CinemaBars							_cinemaBars;
	
	/// <summary>
	/// Init the specified event.
	/// </summary>
	public override void Init(GameController gameController, Room room) {
		base.Init(gameController, room);
		_cameraShaker = GameCamera.instance.screenShaker;
		_cinemaBars = GUICamera.instance.cinemaBars;
	}

	/// <summary>
	/// Prepare this event based on current state.
	/// </summary>
	public override void Prepare() {
		base.Prepare();
		
		// Load and place the green nightmare prefab instance
		_greenBoss = ObjectPool.instance.GetObjectByComponent<BattleCharacter>(bossDefinition.enemyPrefab.name);
		_greenBoss.gameObject.SetActive(false);
		_greenBoss.transform.parent = _room.transform;
		_greenBoss.direction.direction = bossDefinition.direction;
		_room.roomMap.sortManager.sortList.Add(_greenBoss.animator.GetComponent<Sortable>());
		// As in the full boss event, the boss starts 200 units right of its marker and runs onto
		// it.
		_greenBoss.transform.position = bossDefinition.transform.position + new Vector3(200f, 0f, 0f);
		
		// Load and place the gem
		_gem = ObjectPool.instance.GetObjectByComponent<BattleCharacter>(gemDefinition.enemyPrefab.name);
		_gem.gameObject.SetActive(false);
		_gem.transform.parent = _room.transform;
		_gem.transform.position = gemDefinition.transform.position;
		_gem.direction.direction = gemDefinition.direction;
		_room.roomMap.sortManager.sortList.Add(_gem.animator.GetComponent<Sortable>());
		// Only the gem joins the encounter. The boss leaves before the battle and is never a
		// combatant.
		encounter.battleChars.Add(_gem);
	}
	
	/// <summary>
	/// Enter, representing the main body of this event.
	/// </summary>
	/// <returns>The enter.</returns>
	public override IEnumerator Enter() {
		
		// Mute the exploration audio
		GFAudioManager.instance.FadeOut("exploreMusic", 1.5f);
		yield return new WaitForSeconds(1.5f);
		
		// Show cinema bars
		_cinemaBars.Show();
		yield return new WaitForSeconds(_cinemaBars.duration);
		
		// Play the intro animation
		_greenBoss.gameObject.SetActive(true);
		_greenBoss.animator.Play("intro");
		
		// Move the boss during the right amount of frames
		AEAnimationTk2d anim = _greenBoss.animator.currentAnim;
		// The run-in spans 12 intro frames so that arrival lines up with the animation.
		Tweener tween = HOTween.To(_greenBoss.transform, (anim.frameDuration * 12f), new TweenParms().Prop("position", bossDefinition.transform.position).Ease(EaseType.Linear));
		yield return StartCoroutine(tween.WaitForCompletion());
		// Frames 36 and 84 are timing points inside the intro animation. They must change if it is
		// re-authored.
		while (anim.currentFrame < 36) {
			yield return null;
		}

		// Start the roar and camera shake a bit after the arm lift
		_cameraShaker.StartShaking(new Vector3(0, 4f, 0));
		GFAudioManager.instance.PlayClip(roarSound, 1.0f, false, 0, 128, GFAudioManager.SFX_GROUP);

		// Reduce the shake intensity a bit mid-shake
		while (anim.currentFrame < 84) {
			yield return null;
		}
		_cameraShaker.intensityDecay = 0.85f;

		// Wait for animation to complete
		while (anim.isPlaying) {
			yield return null;
		}

		// Dismiss the party followers
		int len = _gameController.party.Count;
		// Followers are paused from index 1 onward. The leader at index 0 is left alone.
		for (int i = 1; i < len; i++) {
			_gameController.party[i].follow.enabled = false;
		}
		
		// Attack
		_greenBoss.animator.Play("attack");

		// Fade one gem in before talk
		yield return new WaitForSeconds(0.5f);
		_gem.gameObject.SetActive(true);
		(_gem.animator as AEAnimationControllerTk2dNew).SetTintColor(Color.white);
		(_gem.animator as AEAnimationControllerTk2dNew).currentAnim.color = new Color(1f, 1f, 1f, 0f);
		tween = HOTween.To(
			_gem.animator.currentAnim,
			1.0f,
			new TweenParms().Prop("color", Color.white).Ease(EaseType.EaseOutSine)
		);
		GFAudioManager.instance.PlayClip(summonGemSound, 1.0f, false, 0, 128, GFAudioManager.SFX_GROUP);
		yield return StartCoroutine(tween.WaitForCompletion());
		tween = HOTween.To(
			_gem.animator,
			1.0f,
			new TweenParms().Prop("tintColor", new Color(1f, 1f, 1f, 0f)).Ease(EaseType.EaseInSine)
		);
		yield return StartCoroutine(tween.WaitForCompletion());
		
		// Speak
		if (preBattleConversation != null) {
			yield return _gameController.StartCoroutine(DialogueTree.Play(preBattleConversation));
		} else {
			yield return new WaitForSeconds(0.5f);
		}
		
		// Face towards and walk away from the party 
		_greenBoss.direction.TurnAround();
		// The boss runs 200 units forward, the same distance it entered from, so it leaves the way
		// it came.
		yield return StartCoroutine(_greenBoss.movement.RunForward(200f));
		// The sortable is removed before pooling, so the sort manager holds no reference to a
		// pooled object.
		_room.roomMap.sortManager.sortList.Remove(_greenBoss.animator.GetComponent<Sortable>());
		ObjectPool.PoolObject2(_greenBoss.gameObject, false);
		// Clearing the field keeps later code from touching the object once it is back in the
		// pool.
		_greenBoss = null;
		
		// Start the battle
		_cinemaBars.Hide();
		_gameController.battleController.Init(_gameController.party, encounter, _gameController);	
		yield return StartCoroutine(_gameController.battleController.BeginBattle());
		
		// Post-battle convo and exploration music
		if (postBattleConversation != null) {
			yield return _gameController.StartCoroutine(DialogueTree.Play(postBattleConversation));
		}
		GFAudioManager.instance.PlayClip(_gameController.explorationMusic, "exploreMusic", 1.0f, true, 0, 0, GFAudioManager.MUSIC_GROUP);
	
		// Resume the party followers
		for (int i = 1; i < len; i++) {
			_gameController.party[i].follow.enabled = true;
		}
	}

	/// <summary>
	/// Raises the destroy event.
	/// </summary>
	void OnDestroy() {
		if (_room == null) {
			_room = GetComponentInParent<Room>();
		}
		if (_room != null && _room.onEnterRoomEvents.Contains(this)) {
			_room.onEnterRoomEvents.Remove(this);
		}
		DestroyImmediate(bossDefinition.gameObject);
		DestroyImmediate(gemDefinition.gameObject);
	}
}
