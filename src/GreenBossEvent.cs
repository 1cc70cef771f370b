using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;

/// <summary>
/// This event triggers the sequence that kicks off the battle witht the
/// green boss. This includes raising the gems from the ground, lining
/// them up outside of where they need to be on screen, and having the
/// boss run in and begin the battle.
/// </summary>
[ExecuteInEditMode]
public class GreenBossEvent: RoomEvent {

	/// <summary>
	/// Each EnemyDefinition here is a scene placeholder for position and direction. OnDestroy
	/// destroys these objects, so they must not be shared with another event.
	/// </summary>
	public EnemyDefinition						bossDefinition;
	public List<EnemyDefinition>				gemDefinitions = new List<EnemyDefinition>();
	public Conversation							preBattleConversation;
	public Conversation							postBattleConversation;
	public Encounter							encounter;
	public AudioClip							battleMusic;
	public AudioClip							roarSound;
	public AudioClip							summonGemSound;

	// Component references
	private BattleCharacter						_greenBoss;
	private BattleCharacter						_gem;
	private List<BattleCharacter>				_gems;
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
		// The boss starts 200 units to the right of its marker and is tweened onto it in Enter, so
		// it appears to run in from off screen.
		_greenBoss.transform.position = bossDefinition.transform.position + new Vector3(200f, 0f, 0f);
		// Adding the boss to the encounter here means the battle started at the end of Enter
		// includes it even though it stays inactive until the intro.
		encounter.battleChars.Add(_greenBoss);
		
		// Load and place the gems
		_gems = new List<BattleCharacter>();
		int len = gemDefinitions.Count;
		// Gems are placed on their final marker positions but kept inactive. Enter fades them in
		// rather than moving them.
		for(int i = 0; i < len; i++) {
			_gem = ObjectPool.instance.GetObjectByComponent<BattleCharacter>(gemDefinitions[i].enemyPrefab.name);
			_gem.gameObject.SetActive(false);
			_gem.transform.parent = _room.transform;
			_gem.transform.position = gemDefinitions[i].transform.position;
			_gem.direction.direction = gemDefinitions[i].direction;
			_room.roomMap.sortManager.sortList.Add(_gem.animator.GetComponent<Sortable>());
			encounter.battleChars.Add(_gem);
			_gems.Add(_gem);
		}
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
		// The run-in lasts exactly 12 animation frames, so the boss lands on its marker as the
		// intro reaches frame 12. At 0.05 s per frame that is 0.6 s.
		Tweener tween = HOTween.To(_greenBoss.transform, (anim.frameDuration * 12f), new TweenParms().Prop("position", bossDefinition.transform.position).Ease(EaseType.Linear));
		yield return StartCoroutine(tween.WaitForCompletion());

		// Show the health bar
		_greenBoss.healthBar.RefreshPosition();

		// Start the boss music
		GFAudioManager.instance.PlayClip(battleMusic, "battle_music", 1.0f, true, 0, 128, GFAudioManager.MUSIC_GROUP);
		// Frame numbers 36 and 84 are tied to the intro animation's content. Retiming that
		// animation means updating these waits.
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
		// Changing the decay partway through makes the remaining shake die away faster without
		// stopping it abruptly.
		_cameraShaker.intensityDecay = 0.85f;

		// Wait for animation to complete
		while (anim.isPlaying) {
			yield return null;
		}

		// Dismiss the party followers
		int len = _gameController.party.Count;
		// Index 0 is skipped because it is the party leader. Only followers have their follow
		// behaviour switched off.
		for (int i = 1; i < len; i++) {
			_gameController.party[i].follow.enabled = false;
		}
		
		// Attack
		_greenBoss.animator.Play("attack");

		// Fade one gem in before talk
		yield return new WaitForSeconds(0.5f);
		// Gem 0 is faded in alone before the dialogue, so gemDefinitions must hold at least one
		// entry or this indexing throws.
		_gem = _gems[0];
		_gem.gameObject.SetActive(true);
		(_gem.animator as AEAnimationControllerTk2dNew).SetTintColor(Color.white);
		(_gem.animator as AEAnimationControllerTk2dNew).currentAnim.color = new Color(1f, 1f, 1f, 0f);
		// The gem starts fully transparent under a white tint. The first tween brings its alpha
		// up, showing it as a white shape.
		tween = HOTween.To(
			_gem.animator.currentAnim,
			1.0f,
			new TweenParms().Prop("color", Color.white).Ease(EaseType.EaseOutSine)
		);
		GFAudioManager.instance.PlayClip(summonGemSound, 1.0f, false, 0, 128, GFAudioManager.SFX_GROUP);
		yield return StartCoroutine(tween.WaitForCompletion());
		// The second tween fades the white tint out, revealing the gem's real colours.
		tween = HOTween.To(
			_gem.animator,
			1.0f,
			new TweenParms().Prop("tintColor", new Color(1f, 1f, 1f, 0f)).Ease(EaseType.EaseInSine)
		);
		yield return StartCoroutine(tween.WaitForCompletion());
		
		// Speak
		if (preBattleConversation != null) {
			// The dialogue runs on the game controller, so it belongs to that object rather than
			// to this event.
			yield return _gameController.StartCoroutine(DialogueTree.Play(preBattleConversation));
		} else {
			yield return new WaitForSeconds(0.5f);
		}
		
		// Attack
		_greenBoss.animator.Play("attack");
		
		// Raise the rest of the gems
		yield return new WaitForSeconds(0.5f);
		Sequence seq = new Sequence();
		len = _gems.Count;
		// Starts at 1 because gem 0 was already shown. Every remaining gem's tweens are inserted
		// at the same times, so they all rise together. The alpha fade runs from 0 to 1 s and the
		// tint fade from 1 to 2 s.
		for (int i = 1; i < len; i++) {
			_gem = _gems[i];
			_gem.gameObject.SetActive(true);
			(_gem.animator as AEAnimationControllerTk2dNew).SetTintColor(Color.white);
			(_gem.animator as AEAnimationControllerTk2dNew).currentAnim.color = new Color(1f, 1f, 1f, 0f);
			seq.Insert(0f,
				HOTween.To(
					_gem.animator.currentAnim,
					1.0f,
					new TweenParms().Prop("color", Color.white).Ease(EaseType.EaseOutSine)
				)
			);
			seq.Insert(1f,
				HOTween.To(
					_gem.animator,
					1.0f,
					new TweenParms().Prop("tintColor", new Color(1f, 1f, 1f, 0f)).Ease(EaseType.EaseInSine)
				)
			);
		}
		GFAudioManager.instance.PlayClip(summonGemSound, 1.0f, false, 0, 128, GFAudioManager.SFX_GROUP);
		seq.Play();
		yield return StartCoroutine(seq.WaitForCompletion());
		
		// Start the battle
		yield return new WaitForSeconds(0.5f);
		_cinemaBars.Hide();
		// Exploration music and follower behaviour are restored only after BeginBattle's coroutine
		// completes.
		_gameController.battleController.Init(_gameController.party, encounter, _gameController);	
		yield return StartCoroutine(_gameController.battleController.BeginBattle());
		
		// Post-battle convo and exploration music
		if (postBattleConversation != null) {
			yield return _gameController.StartCoroutine(DialogueTree.Play(postBattleConversation));
		}
		// Restarting under the id "exploreMusic" lets the next event's FadeOut find this track
		// again.
		GFAudioManager.instance.PlayClip(_gameController.explorationMusic, "exploreMusic", 1.0f, true, 0, 0, GFAudioManager.MUSIC_GROUP);
	
		// Resume the party followers
		len = _gameController.party.Count;
		for (int i = 1; i < len; i++) {
			_gameController.party[i].follow.enabled = true;
		}
	}

	/// <summary>
	/// Finish this event in whatever way is needed.
	/// </summary>
	public override void Finish() {
		base.Finish();
		PlayerGameState.instance.AddLight(CharacterColor.Green, true);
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
		// The definition objects are removed with this event. That includes edit mode, because of
		// ExecuteInEditMode.
		DestroyImmediate(bossDefinition.gameObject);
		foreach (EnemyDefinition gemDefinition in gemDefinitions) {
			DestroyImmediate(gemDefinition.gameObject);
		}
	}
}
