using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;

/// <summary>
/// This event triggers the sequence that kicks off the battle with the
/// indigo boss. This includes having the boss run in during dialogue,
/// having of the ground tremble briefly while text is displayed, and
/// then zooming the camera while the boss attacks and battle begins.
/// </summary>
[ExecuteInEditMode]
public class IndigoBossEvent: RoomEvent {

	public EnemyDefinition						bossDefinition;
	public Conversation							part1;
	public Conversation							part2;
	public Conversation							part3;
	public Encounter							encounter;
	public Vector3								rumbleIntensity = new Vector3(0f, 3f, 0f);
	public AudioClip							rumbleSound;
	public AudioClip							introSound;
	public AudioClip							battleMusic;
	public int									roarFrame = 32;
	public Vector3								cameraShakeIntensity = new Vector3(0f, 3f, 0f);
	public float								cameraZoomFactor = 1.1f;
	public Vector3								cameraOffset = new Vector3(20f, 0f, 0f);

	// Component references
	private BattleCharacter						_tinyScorpion;
	private DialogueTree						_dialogueTree;
	private BattleCharacterMulti				_indigoBoss;
	private IndigoBossBody						_indigoBossBody;
	private GameCamera							_gameCamera;
	private Shaker								_cameraShaker;
	private CinemaBars							_cinemaBars;
	
	/// <summary>
	/// Init the specified event.
	/// </summary>
	public override void Init(GameController gameController, Room room) {
		base.Init(gameController, room);
		_gameCamera = GameCamera.instance;
		_cameraShaker = GameCamera.instance.screenShaker;
		_cinemaBars = GUICamera.instance.cinemaBars;
	}

	/// <summary>
	/// Prepare this event based on current state.
	/// </summary>
	public override void Prepare() {
		// Fade down music
		GFAudioManager.instance.FadeTo("exploreMusic", 0.25f, 2.0f);

		// Load and place the tiny boss
		_tinyScorpion = ObjectPool.instance.GetObjectForType("IndigoScorpion", false, Vector3.zero, true).GetComponent<BattleCharacter>();
		_tinyScorpion.transform.parent = _room.transform;
		// The small scorpion is not added to the sort list, so removing it later needs no matching
		// removal there.
		_tinyScorpion.transform.position = bossDefinition.transform.position + new Vector3(0, -5.0f, 0);
		_tinyScorpion.direction.direction = bossDefinition.direction;
		_tinyScorpion.animator.transform.localScale = new Vector3(0.75f, 0.75f, 0.75f);
		
		// Get the dialogue tree
		_dialogueTree = ObjectPool.instance.GetObjectForType("DialogueTree", false, Vector3.zero, false).GetComponent<DialogueTree>();
		_dialogueTree.transform.parent = GUICamera.instance.anchorLowerCenter;
		_dialogueTree.transform.localPosition = Vector3.zero;
		
		// Load and place the indigo boss prefab instance
		_indigoBoss = ObjectPool.instance.GetObjectForType(bossDefinition.enemyPrefab.name, false, Vector3.zero, false).GetComponent<BattleCharacterMulti>();
		_indigoBoss.transform.parent = _room.transform;
		_indigoBossBody = _indigoBoss.battleCharacters[0] as IndigoBossBody;
		_indigoBossBody.direction.direction = bossDefinition.direction;
		_room.roomMap.sortManager.sortList.Add(_indigoBossBody.animator.GetComponent<Sortable>());
		// The full boss starts 300 units right of its marker and runs in over 16 intro frames.
		_indigoBoss.transform.position = bossDefinition.transform.position + new Vector3(300f, 0f, 0f);
		// Every part of the multi-part boss joins the encounter, not just the body.
		encounter.battleChars.AddRange(_indigoBoss.battleCharacters);
	}
	
	/// <summary>
	/// Enter, representing the main body of this event.
	/// </summary>
	/// <returns>The enter.</returns>
	public override IEnumerator Enter() {
		
		// Show the dialogue box
		_dialogueTree.gameObject.SetActive(true);
		yield return StartCoroutine(_dialogueTree.PlayConversation(part1));
		
		// Fade audio
		GFAudioManager.instance.FadeOut("exploreMusic", 0.5f);
		yield return new WaitForSeconds(0.5f);

		// Start shaking ground
		GFAudioManager.instance.PlayClip(rumbleSound, "bossRumble", 1.0f, true, 0, 128, GFAudioManager.SFX_GROUP);
		_cameraShaker.StartShaking(rumbleIntensity);
		
		// Show big badguy text for a bit
		yield return new WaitForSeconds(0.5f);
		yield return StartCoroutine(_dialogueTree.PlayConversation(part2));
		
		// Play the intro sound
		GFAudioManager.instance.PlayClip(introSound, 1.0f, false, 0, 128, GFAudioManager.SFX_GROUP);
		yield return new WaitForSeconds(0.5f);
		
		// Dismiss the party followers
		int len = _gameController.party.Count;
		for (int i = 1; i < len; i++) {
			_gameController.party[i].follow.enabled = false;
		}
		
		// Show cinema bars
		_cinemaBars.Show();
		yield return new WaitForSeconds(_cinemaBars.duration);
		
		// Shake the camera as soon as the bars are done moving
		_cameraShaker.StopShake();
		_cameraShaker.StartShaking(cameraShakeIntensity);
		yield return new WaitForSeconds(0.5f);
		
		// Play the intro animation
		_indigoBoss.gameObject.SetActive(true);
		_indigoBossBody.PlayIntro();
		AEAnimationTk2d anim = _indigoBossBody.animator.currentAnim;
		Tweener tween = HOTween.To(_indigoBoss.transform, (anim.frameDuration * 16f), new TweenParms().Prop("position", bossDefinition.transform.position).Ease(EaseType.Linear));
		// The completion flag is polled here instead of waiting on a coroutine, but the effect is
		// the same wait.
		while (!tween.isComplete) {
			yield return null;
		}
		_indigoBossBody.healthBar.RefreshPosition();
		
		// Stop the rumble and replace the tiny scorpion with the boss
		GFAudioManager.instance.StopById("bossRumble");
		// Scale is reset before pooling, so the next user of this pooled scorpion gets normal
		// size.
		_tinyScorpion.animator.transform.localScale = Vector3.one;
		ObjectPool.PoolObject2(_tinyScorpion.gameObject, false);
		ParticleSorter pSorter = ObjectPool.instance.GetObjectForType("Indigo_NPC_Death_Particle", false, bossDefinition.transform.position, true).GetComponent<ParticleSorter>();
		// The death particles are drawn one sorting step behind the boss body.
		pSorter.sortingOrder = _indigoBossBody.animator.sortingOrder - 1;
		_cameraShaker.StopShake();
		
		// Shake and zoom on roar frame
		while (anim.currentFrame < roarFrame - 3) {
			yield return null;
		}
		// Zoom starts 3 frames before the roar and ends on it. Entered at frame 29 with a roar at
		// 32 and 0.05 s frames, that is 0.15 s. The wait can run a frame past 29, making the time
		// shorter.
		float zoomTime = (roarFrame - anim.currentFrame) * anim.frameDuration;
		// The offset is captured relative to the current position so it can be undone exactly
		// after the roar.
		Vector3 newPos = _gameCamera.position + cameraOffset;
		HOTween.To(_gameCamera, zoomTime, new TweenParms().Prop("zoom", cameraZoomFactor).Ease(EaseType.EaseOutSine));
		HOTween.To(_gameCamera, zoomTime, new TweenParms().Prop("position", newPos).Ease(EaseType.EaseOutSine));
		while (anim.currentFrame < roarFrame) {
			yield return null;
		}
		GFAudioManager.instance.PlayClip(rumbleSound, "bossRumble", 1.0f, true, 0, 128, GFAudioManager.SFX_GROUP);
		_cameraShaker.StartShaking(false);
		
		// Stop the camera ASAP and end the scene
		while (anim.currentFrame < 62) {
			yield return null;
		}
		_cameraShaker.StopShake();
		GFAudioManager.instance.StopById("bossRumble");
		
		// Wait for animation to complete and zoom back out
		while (anim.isPlaying) {
			yield return null;
		}
		// Subtracts the same offset and reuses the zoom time, returning the camera to where it was
		// before the roar.
		newPos = _gameCamera.position - cameraOffset;
		HOTween.To(_gameCamera, zoomTime, new TweenParms().Prop("zoom", 1f).Ease(EaseType.EaseOutSine));
		HOTween.To(_gameCamera, zoomTime, new TweenParms().Prop("position", newPos).Ease(EaseType.EaseOutSine));
		_cinemaBars.Hide();
		GFAudioManager.instance.PlayClip(battleMusic, "battle_music", 1.0f, true, 0, 0, GFAudioManager.MUSIC_GROUP);
		
		// Speak
		yield return new WaitForSeconds(0.2f);
		yield return StartCoroutine(_dialogueTree.PlayConversation(part3));
		
		// Start the battle
		_gameController.battleController.Init(_gameController.party, encounter, _gameController);	
		yield return StartCoroutine(_gameController.battleController.BeginBattle());
		
		// Resume the exploration music
		GFAudioManager.instance.PlayClip(_gameController.explorationMusic, "exploreMusic", 1.0f, true, 0, 0, GFAudioManager.MUSIC_GROUP);
		
		// Resume the party followers
		for (int i = 1; i < len; i++) {
			_gameController.party[i].follow.enabled = true;
		}
	}

	/// <summary>
	/// Finish this event in whatever way is needed.
	/// </summary>
	public override void Finish() {
		base.Finish();
		PlayerGameState.instance.AddLight(CharacterColor.Indigo, true);
		// Finish returns the boss to the pool here rather than in Enter, so it stays visible
		// during the post-battle state.
		SocialSystem.UnlockAchievementId("SUATL_onedownabunchtogo");
		
		// Remove the boss and free the pool object
		_room.roomMap.sortManager.sortList.Remove(_indigoBossBody.animator.GetComponent<Sortable>());
		ObjectPool.PoolObject2(_indigoBoss.gameObject, false);
		_indigoBoss = null;
		_indigoBossBody = null;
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
	}
}
