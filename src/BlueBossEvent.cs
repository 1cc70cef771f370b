/*
 * Stages a boss entrance and then the fight. Prepare pulls the boss character from the pool,
 * places it in the room, and adds it to the encounter. Enter fades the exploration music, shows
 * the cinema bars, plays the boss's intro with camera shake that grows and then jolts, and runs
 * the battle through the battle controller. After the battle it restores the music and party
 * following. Finish also adds the blue light to the player state, and OnDestroy removes the event
 * from its room.
 */
using UnityEngine;
using System.Collections;
using Holoville.HOTween;
using Holoville.HOTween.Plugins;

[ExecuteInEditMode]
public class BlueBossEvent : RoomEvent
{
	public EnemyDefinition bossDefinition;
	public Encounter encounter;
	public AudioClip entranceSound;
	public AudioClip bossMusic;

	private BattleCharacter _blueBoss;
	private Shaker _cameraShaker;
	private CinemaBars _cinemaBars;

	public float entranceSoundDelay = 2f;
	
	public override void Init(GameController gameController, Room room)
	{
		base.Init (gameController, room);
		
		_cameraShaker = GameCamera.instance.screenShaker;
		_cinemaBars = GUICamera.instance.cinemaBars;
	}
	
	public override void Prepare()
	{		
		// The boss stays out of view until Enter activates it, after the cinema bars appear.
		_blueBoss = ObjectPool.instance.GetObjectByComponent<BattleCharacter>(bossDefinition.enemyPrefab.name, false);
		_blueBoss.transform.parent = _room.transform;
		_blueBoss.direction.direction = bossDefinition.direction;
		_blueBoss.transform.position = bossDefinition.transform.position;
		// Adds the boss's sortable to the room's sort list, next to the other room sprites.
		_room.roomMap.sortManager.sortList.Add(_blueBoss.animator.GetComponent<Sortable>());
		encounter.battleChars.Add(_blueBoss);
	}
	
	public override IEnumerator Enter()
	{
		GFAudioManager.instance.FadeOut("exploreMusic",2f);
		yield return new WaitForSeconds(1f);

		_cinemaBars.Show();
		yield return new WaitForSeconds(_cinemaBars.duration + 0.5f);

		_blueBoss.gameObject.SetActive(true);
		_blueBoss.animator.Play("intro", false);
		AEAnimationTk2d anim = _blueBoss.animator.currentAnim;
		
		_cameraShaker.StartShaking(new Vector3(0.1f,0.1f,0));
		// The shake grows linearly from 0.1 to 2 over 54 frames of the intro; at a frameDuration
		// of 1/30 s, that is 1.8 s.
		HOTween.To(_cameraShaker,anim.frameDuration*54, new TweenParms().Prop("positionIntensity",new Vector3(2,2,0)).Ease(EaseType.Linear));
		GFAudioManager.instance.PlayClip(entranceSound,1,false,entranceSoundDelay,128,GFAudioManager.SFX_GROUP);
		
		// At frame 55 the build-up gives way to a hard jolt.
		while(anim.currentFrame < 55) {
			yield return null;
		}
		
		// The 3 by 30 jolt fades through intensityDecay 0.96.
		_cameraShaker.StartShaking(new Vector3(3,30,0),true);
		_cameraShaker.intensityDecay = 0.96f;

		while(anim.isPlaying) {
			yield return null;
		}

		GFAudioManager.instance.PlayClip(bossMusic,"battle_music",1,true,0.75f);
		yield return new WaitForSeconds(1f);

		_cinemaBars.Hide();
		
		int len = _gameController.party.Count;
		// Index 0 is skipped; only the following members have follow turned off during the battle,
		// and it is turned back on afterward.
		for(int c = 1; c < len; ++c) {
			_gameController.party[c].follow.enabled = false;
		}
		
		_gameController.battleController.Init(_gameController.party, encounter, _gameController);
		yield return StartCoroutine(_gameController.battleController.BeginBattle());

		GFAudioManager.instance.PlayClip(_gameController.explorationMusic,"exploreMusic",1,true);

		for(int c = 1; c < len; ++c) {
			_gameController.party[c].follow.enabled = true;
		}		
	}
	
	public override void Finish ()
	{
		base.Finish ();
		PlayerGameState.instance.AddLight(CharacterColor.Blue,true);
	}
	
	
	/// <summary>
	/// With ExecuteInEditMode this also runs in the editor; it unregisters the event from its room
	/// and destroys the boss definition object.
	/// </summary>
	void OnDestroy()
	{
		if(_room == null) {
			_room = GetComponentInParent<Room>();
		}

		if(_room != null) {
			if(_room.onEnterRoomEvents.Contains(this))
				_room.onEnterRoomEvents.Remove(this);
		}

		if(bossDefinition != null) {
			DestroyImmediate(bossDefinition.gameObject);
		}
	}
}
