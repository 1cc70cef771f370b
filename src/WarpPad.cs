/*
 * Handles a level's warp pad, with EnterStage beaming the party in at the start. An Exit pad
 * subscribes in Start to room changes. Entering its room through an accepted waypoint waits for
 * the camera pan to finish, then marks the level finished. On first arrival only, it also unlocks
 * levels and chapters, grants achievements whose conditions hold, moves gauntlet consumables and
 * saves, and then shows endLevel. ExitStage walks the party onto the pad slots, beams them out,
 * fades to black and loads the loading screen.
 */
using Holoville.HOTween;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WarpPad : MonoBehaviour {
	/// <summary>
	/// Slot offsets from the pad, indexed by party order: index 0 sits 12 units below, 1 and 2 to
	/// the left and right, and 3 above. EnterStage places party member i on slot i, and ExitStage
	/// runs them there.
	/// </summary>
	private static List<Vector3> characterOffsets = new List<Vector3>() {
		new Vector3(0.0f, -12.0f, 0.0f),
		new Vector3(-34.0f, 5.0f, 0.0f),
		new Vector3(34.0f, 6.0f, 0.0f),
		new Vector3(0.0f, 26.0f, 0.0f)
	};

	/// <summary>
	/// Only the Exit type subscribes to room changes in Start and unsubscribes in OnDestroy.
	/// </summary>
	[HideInInspector]
	public WarpPadType type;

	[HideInInspector]
	public Level nextLevel;
	
	/// <summary>
	/// LevelChapter.None means no chapter is unlocked on arrival.
	/// </summary>
	[HideInInspector]
	public LevelChapter nextChapter;

	public WarpPadEndLevel endLevel;

	public bool forceMap;
	public bool openToChapterSelect;
	public bool isSecret;

	/// <summary>
	/// Entrances that count as arriving at the pad. Null or empty accepts any entrance into its
	/// room.
	/// </summary>
	public List<RoomWaypoint> validWaypoints;
	
	/// <summary>
	/// Each non-null entry is unlocked on first arrival. A gauntlet level among them also grants an
	/// achievement if it is not yet held.
	/// </summary>
	[HideInInspector] public List<Level> unlockLevels = new List<Level>();
	
	public Animation idleAnimator;
	public Animation beamInOutAnimator;
	public tk2dBaseSprite warpPadSprite;
	public tk2dBaseSprite lightBeamSprite;

	public tk2dUIItem uiItem;
	public EaseType fadeOutEase;
	public AudioClip warpSound;

	/// <summary>
	/// Seconds between successive party members starting their run in ExitStage.
	/// </summary>
	public float runDelay = 0.5f;
	public float cameraPanTime = 2.0f;
	public float fadeOutDelay = 0.15f;
	public float fadeOutTime = 1.0f;

	private RoomObject roomObject;
	/// <summary>
	/// Set on the first arrival. Later arrivals only call FinishLevel with true and skip the
	/// unlocks, achievements and saving.
	/// </summary>
	private bool roomEntered;
	
	void Awake() {
		roomObject = GetComponent<RoomObject>();
		// The end-level display stays hidden until HandlePanComplete shows it.
		endLevel.gameObject.SetActive(false);
	}
	
	void Start() {
		if (type == WarpPadType.Exit) {
			GameCamera.instance.roomSwipeController.OnRoomChange += HandleOnRoomChange;			
		}
	}

	void OnDestroy() {
		// Repeats Start's type check. GameCamera.instance is tested for null before its controller
		// is reached.
		if (type == WarpPadType.Exit && GameCamera.instance != null) {
			GameCamera.instance.roomSwipeController.OnRoomChange -= HandleOnRoomChange;
		}
	}
	
	/// <summary>
	/// Entering this pad's room through a valid waypoint arms a one-shot PanComplete handler.
	/// Leaving through an exit in that room disarms any pending handler, hides the end-level
	/// display, restores the idle animation and eases zoom back to 1 over 0.25 s.
	/// </summary>
	private void HandleOnRoomChange(Room room, Direction direction, RoomWaypoint exit, RoomWaypoint enter) {
		if (room == roomObject.room) {
			if (validWaypoints == null || validWaypoints.Count == 0 || validWaypoints.Contains(enter)) {
				GameCamera.instance.PanComplete += HandlePanComplete;
			}
		} else if (exit.room == roomObject.room) {
			GameCamera.instance.PanComplete -= HandlePanComplete;
			
			endLevel.gameObject.SetActive(false);
			idleAnimator.gameObject.SetActive(true);
			
			HOTween.To(GameCamera.instance, 0.25f, new TweenParms().Prop("zoom", 1.0f).Ease(EaseType.EaseOutSine));
		}
	}
	
	private void HandlePanComplete() {
		// Removing itself first means each arming gives exactly one call.
		GameCamera.instance.PanComplete -= HandlePanComplete;
		
		if (!roomEntered) {
			roomEntered = true;
			
			// Set cleared status of level
			PlayerGameState.instance.FinishLevel(PlayerGameState.instance.activeLevel, false);
			
			// Unlock next level
			if (nextLevel != null) PlayerGameState.instance.UnlockLevel(nextLevel, false);
			
			// Unlock next chapter
			if (nextChapter != LevelChapter.None) PlayerGameState.instance.UnlockChapter(nextChapter, false);
			
			// Unlock list of levels
			if (unlockLevels.Count > 0) {
				int len = unlockLevels.Count;
				for (int i = 0; i < len; i++) {
					if (unlockLevels[i] != null) {
						PlayerGameState.instance.UnlockLevel(unlockLevels[i], false);

						// intense achievement
						if (unlockLevels[i].isGauntlet && !SocialSystem.IsAchievementUnlocked("SUATL_thisisgonnabeintense")) {
							SocialSystem.UnlockAchievementId("SUATL_thisisgonnabeintense");
						}
					}
				}
			}
			
			// Finishing a gauntlet copies every Consumable in the active inventory, with its
			// count, into the main PlayerInventory. Other item types stay where they are.
			if (PlayerGameState.instance.activeLevel != null && PlayerGameState.instance.activeLevel.isGauntlet) {
				SocialSystem.UnlockAchievementId("SUATL_aseriousmission");

				// Move consumables from active inventory to the real inventory
				PlayerInventory activeInventory = PlayerGameState.instance.activeInventory;
				int itemLen = activeInventory.ItemList.Count;
				for (int i = 0; i < itemLen; i++) {
					Item item = activeInventory.ItemList[i];
					if (item is Consumable) {
						PlayerInventory.instance.AddItem(item, activeInventory.GetNumItems(item), true);
						Debug.Log(string.Format("Added {0} {1} to the player's main inventory", activeInventory.GetNumItems(item), item.itemName));
					}
				}
			}
			
			if (isSecret) {
				SocialSystem.UnlockAchievementId("SUATL_letswarp");
			}

			// Awarded for finishing a BlueSeaSpire level with GameController.numItemsUsed at 0.
			if (PlayerGameState.instance.activeLevel != null && PlayerGameState.instance.activeLevel.chapter == LevelChapter.BlueSeaSpire && GameController.instance.numItemsUsed == 0) {
				SocialSystem.UnlockAchievementId("SUATL_cookiecatrecall");
			}

			// Saves once, after all first-arrival changes.
			SaveUtility.Save();
		} else {
			// Set cleared status of level
			PlayerGameState.instance.FinishLevel(PlayerGameState.instance.activeLevel, true);
		}
		
		// On every arrival the idle animation gives way to the end-level display, and the camera
		// zooms in to 0.7 over 0.25 s.
		idleAnimator.gameObject.SetActive(false);
		
		endLevel.Show(true);
		HOTween.To(GameCamera.instance, 0.25f, new TweenParms().Prop("zoom", 0.7f).Ease(EaseType.EaseOutSine));
	}

	/// <summary>
	/// Beams the party in. Members are hidden and placed on their slots, and the beam clip and a
	/// shake start. At 0.3 s into the clip the shake is raised, the idle animation hidden and the
	/// party shown. When the clip ends, the shake decay is set, the beam hidden and the pad tinted
	/// to 70% grey.
	/// </summary>
	public IEnumerator EnterStage() {
		List<PlayerCharacter> party = GameController.instance.party;
		int len = party.Count;
		// Move characters
		for (int i = 0; i < len; i++) {
			party[i].gameObject.SetActive(false);
			party[i].transform.position = transform.position + characterOffsets[i];
		}

		// For the beam-in the beam uses the Effects sorting layer. ExitStage first sorts it just
		// above the pad and switches it to Effects at 0.3 s.
		lightBeamSprite.GetComponent<Renderer>().sortingLayerName = "Effects";
		beamInOutAnimator.gameObject.SetActive(true);
		
		beamInOutAnimator.Play("Warppad_BeamInOut");
		GameCamera.instance.screenShaker.StartShaking(new Vector3(0.0f, 0.5f, 0.0f), false);
		
		GFAudioManager.instance.PlayClip(warpSound);
		
		while (beamInOutAnimator["Warppad_BeamInOut"].time < 0.3f) {
			yield return null;
		}
		
		GameCamera.instance.screenShaker.positionIntensity = new Vector3(0.0f, 1.0f, 0.0f);
	
		idleAnimator.gameObject.SetActive(false);
		
		// Show characters
		for (int i = 0; i < len; i++) {
			party[i].gameObject.SetActive(true);
		}

		while (beamInOutAnimator.isPlaying) {
			yield return null;
		}

		GameCamera.instance.screenShaker.intensityDecay = 0.9f;
		beamInOutAnimator.gameObject.SetActive(false);
		
		warpPadSprite.color = new Color(0.7f, 0.7f, 0.7f, 1.0f);
	}
	
	/// <summary>
	/// This string parameter nextLevel shadows the Level field of the same name. It is the scene
	/// name handed to the loading screen, and null sends the game to TitleScreen. Input is disabled
	/// and stays so until the scene changes.
	/// </summary>
	public IEnumerator ExitStage(string nextLevel = null) {
		// Pan camera back onto warppad
		HOTween.To(GameCamera.instance, cameraPanTime, new TweenParms().Prop("position", new Vector3(transform.position.x, GameCamera.instance.position.y, 0.0f)).Ease(EaseType.EaseInOutSine));
		HOTween.To(GameCamera.instance, cameraPanTime, new TweenParms().Prop("zoom", 1.0f).Ease(EaseType.EaseInOutSine));

		GUICamera.instance.pauseButton.uiItem.enabled = false;
		HOTween.To(GUICamera.instance.pauseButton.buttonSprite, 0.5f, new TweenParms().Prop("color", new Color(1.0f, 1.0f, 1.0f, 0.0f)).Ease(EaseType.EaseOutSine));

		if (GameController.instance.stageCompleteSounds.Count > 0) {
			GFAudioManager.instance.PlayClipFromResources("Audio/SFX/" + GameController.instance.stageCompleteSounds[UnityEngine.Random.Range(0, GameController.instance.stageCompleteSounds.Count)], GFAudioManager.SFX_GROUP);
		}
		
		// Disable input
		GameController.instance.DisableInput(this);
		
		// Move the party to the warppad
		GameController.instance.leader.battleChar.movement.CancelRunTo();

		List<PlayerCharacter> party = GameController.instance.party;
		int len = party.Count;
		// Followers from index 1 up stop following so they can run to their own slots. The leader
		// at index 0 is left alone.
		for (int i = 1; i < len; i++) {
			party[i].GetComponent<Follow>().enabled = false;
		}
		
		CoroutineJoin join = new CoroutineJoin();
		// Runs start staggered, with runDelay passing after each RunTo joins. With four members
		// and 0.5 s, the last starts 1.5 s after the first and the loop takes 2 s. join.Wait then
		// waits for any runs still going.
		for (int i = 0; i < len; i++) {
			join.Add(party[i].battleChar.movement.RunTo(transform.position + characterOffsets[i]), true, this);
			yield return new WaitForSeconds(runDelay);
		}
		
		yield return StartCoroutine(join.Wait());	// Wait for all characters to finish running

		yield return new WaitForSeconds(0.5f);
		
		// Fade in characters
		for (int i = 0; i < len; i++) {
			(party[i].battleChar.animator as AEAnimationControllerTk2dNew).tintColor = new Color(1.0f, 1.0f, 1.0f, 0.0f);
			// Each character's tint starts transparent and is tweened to white over 0.3 s.
			HOTween.To(party[i].battleChar.animator as AEAnimationControllerTk2dNew, 0.3f, new TweenParms().Prop("tintColor", Color.white).Ease(EaseType.EaseOutSine));
		}

		// During the beam-out the beam sorts one order above the pad sprite. It moves to Effects
		// at 0.3 s, when the party is hidden.
		lightBeamSprite.GetComponent<Renderer>().sortingLayerName = warpPadSprite.GetComponent<Renderer>().sortingLayerName;
		lightBeamSprite.SortingOrder = warpPadSprite.SortingOrder + 1;
		
		beamInOutAnimator.gameObject.SetActive(true);
		
		beamInOutAnimator.Play("Warppad_BeamInOut");
		GameCamera.instance.screenShaker.StartShaking(new Vector3(0.0f, 0.5f, 0.0f), false);
		
		GFAudioManager.instance.PlayClip(warpSound, 1.0f, false);
		
		while (beamInOutAnimator["Warppad_BeamInOut"].time < 0.3f) {
			yield return null;
		}
		
		GameCamera.instance.screenShaker.positionIntensity = new Vector3(0.0f, 1.0f, 0.0f);
		
		lightBeamSprite.GetComponent<Renderer>().sortingLayerName = "Effects";
		
		for (int i = 0; i < len; i++) {
			party[i].gameObject.SetActive(false);
		}

		while (beamInOutAnimator.isPlaying) {
			yield return null;
		}
		
		GameCamera.instance.screenShaker.intensityDecay = 0.9f;
		beamInOutAnimator.gameObject.SetActive(false);

		yield return new WaitForSeconds(fadeOutDelay);
		
		// Music fades over the same fadeOutTime as the black screen tween.
		GFAudioManager.instance.FadeOut("exploreMusic", fadeOutTime);

		// Fade black screen flasher in
		GameCamera.instance.screenFlasher.sprite.color = Color.clear;
		GameCamera.instance.screenFlasher.sprite.gameObject.SetActive(true);
		
		Tweener tween = HOTween.To(GameCamera.instance.screenFlasher.sprite, fadeOutTime, new TweenParms().Prop("color", Color.black).Ease(fadeOutEase));
		yield return StartCoroutine(tween.WaitForCompletion());
		
		// The scene to load is passed through the static LoadingScreenController.levelToLoad
		// before the LoadingScreen scene is loaded.
		LoadingScreenController.levelToLoad = nextLevel == null ? "TitleScreen" : nextLevel;
		Application.LoadLevel("LoadingScreen");
	}
}
