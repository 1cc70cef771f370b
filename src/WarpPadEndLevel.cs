/*
 * Drives the end-of-stage panel shown at a warp pad. Awake captures the active level and the
 * player's progress on it and chooses stage or gauntlet labels. OnEnable computes a completion
 * percentage from chests, secrets and completion, fills the counters, plays the matching intro and
 * hooks up both buttons. A click locks input, then either opens the pooled level map or goes
 * straight to the pad's next level. The map's close event gives input back, and its select event
 * triggers the scene exit.
 */
using UnityEngine;
using Holoville.HOTween;

public class WarpPadEndLevel : MonoBehaviour {

	public WarpPad warpPad;
	public Animator animator;
	public tk2dTextMesh stageNameText;
	public tk2dTextMesh stageNumberText;
	public tk2dTextMesh gauntletNameText;
	public tk2dTextMesh percentageText;
	public tk2dTextMesh fullPercentageText;
	public tk2dSprite starSprite;
	public tk2dSprite chestIconSprite;
	public tk2dTextMesh chestCountText;
	public tk2dSprite secretIconSprite;
	public tk2dTextMesh secretCountText;
	public tk2dUIItem mapButton;
	public tk2dUIItem continueButton;
	public AudioClip victorySound;
	public AudioClip incompleteSound;
	public AudioClip completeSound;
	public tk2dUIAppleTVButtonGroup buttonGroup;
	
	private Level _level;
	private PlayerGameStateLevel _levelPlayerData;
	private LevelMap _map;
	private float percentageComplete;
	
	void Awake() {
		_level = PlayerGameState.instance.activeLevel;
		_levelPlayerData = PlayerGameState.instance.activeLevelPlayerData;
		
		// With no player data, the labels keep their prefab state and OnEnable skips all
		// statistics.
		if (_levelPlayerData != null) {
			if (PlayerGameState.instance.activeLevel.isGauntlet) {
				stageNameText.gameObject.SetActive(false);
				stageNumberText.gameObject.SetActive(false);
				gauntletNameText.gameObject.SetActive(true);
			} else {
				gauntletNameText.gameObject.SetActive(false);
				stageNameText.gameObject.SetActive(true);
				stageNumberText.gameObject.SetActive(true);
				stageNumberText.text = PlayerGameState.instance.activeLevel.levelName;
				
			}
		}
	}
	
	void OnEnable() {
		
		if (_levelPlayerData != null) {
			int numChestsOpened = _levelPlayerData.chestsOpened.Count;
			
			// Completed secrets count glints, hidden rooms and puzzle doors, plus each of the
			// level's unique item GUIDs found among the other triggers.
			int numSecretsCompleted = 
				_levelPlayerData.environmentGlintsComplete.Count
				+ _levelPlayerData.hiddenRoomsEntered.Count
				+ _levelPlayerData.puzzleDoorsSolved.Count;
			
			int m = _level.uniqueItemGUIDs.Count;
			for (int i = 0; i < m; i++) {
				if (_levelPlayerData.otherTriggers.Contains(_level.uniqueItemGUIDs[i])) {
					numSecretsCompleted++;
				}
			}
			
			int numChests = _level.chestCount;
			int numSecrets = 
				_level.hiddenRoomCount
				+ _level.otherSecretsCount;
			
			int numLevelsCompleted = 
				_levelPlayerData.isComplete ? 1 : 0;
			
			int numCompleted =
				numChestsOpened
				+ numSecretsCompleted
				+ numLevelsCompleted;
			
			// The extra 1 is the level completion itself, which matches numLevelsCompleted in the
			// numerator. For example, 2 of 3 chests, 1 of 2 secrets and a completed level give 4/6
			// ≈ 0.667, shown as 66%.
			int numOptions =
				numChests
				+ numSecrets
				+ 1;
			
			percentageComplete = numCompleted / (float)numOptions;
			
			// At or above 1.0, the full-completion text, the star and the Intro_100 animation
			// replace the percentage.
			if (percentageComplete >= 1.0f) {
				percentageText.gameObject.SetActive(false);
				fullPercentageText.gameObject.SetActive(true);
				starSprite.gameObject.SetActive(true);
				
				animator.Play("Intro_100");
			} else {
				fullPercentageText.gameObject.SetActive(false);
				starSprite.gameObject.SetActive(false);
				percentageText.gameObject.SetActive(true);
				percentageText.text = Mathf.FloorToInt(percentageComplete * 100).ToString() + "%";
				
				animator.Play("Intro");
			}
			
			chestCountText.text = numChestsOpened + "/" + _level.chestCount;
			secretCountText.text = numSecretsCompleted + "/" + numSecrets;
		}
		
		// Subscribing here and unsubscribing in OnDisable keeps exactly one handler per button for
		// each enable cycle.
		continueButton.OnClickUIItem += HandleButtonClick;
		mapButton.OnClickUIItem += HandleButtonClick;
	}
	
	void OnDisable() {
		continueButton.OnClickUIItem -= HandleButtonClick;
		mapButton.OnClickUIItem -= HandleButtonClick;
	}
	
	/// <summary>
	/// Returns early if the panel is already showing. SetActive(true) runs OnEnable first, so
	/// percentageComplete is up to date when the completion sound is chosen below.
	/// </summary>
	public void Show(bool playSound) {
		if (gameObject.activeSelf) {
			return;
		}
		
		gameObject.SetActive(true);
		
		if (playSound) {
			GFAudioManager.instance.PlayClip(victorySound, 1.0f, false, 0.0f, 128, GFAudioManager.SFX_GROUP);
			
			if (percentageComplete >= 1.0f) {
				GFAudioManager.instance.PlayClip(completeSound, 1.0f, false, 1.2833333f, 128, GFAudioManager.SFX_GROUP);
			} else {
				GFAudioManager.instance.PlayClip(incompleteSound, 1.0f, false, 1.4333333f, 128, GFAudioManager.SFX_GROUP);
			}
		}
	}
	
	private void HandleButtonClick(tk2dUIItem uiItem) {
		// Both buttons and game input stay disabled until the map closes with the panel still
		// active.
		continueButton.enabled = false;
		mapButton.enabled = false;
		GameController.instance.DisableInput(this);
		
		if (uiItem == mapButton) {
			_map = ObjectPool.GetObjectFromResource<LevelMap>("Prefabs/GUI/LevelMapNew", Vector3.zero, false);
			
			_map.gameObject.SetLayerRecursively(LayerMask.NameToLayer("GUI"));
			_map.transform.parent = GUICamera.instance.anchorMiddleCenter;
			_map.Closed += HandleMapClosed;
			_map.LevelSelected += HandleLevelSelected;
			// The map opens at the optional chapter when there is no level or the pad asks for
			// chapter select; otherwise it opens at the level's own chapter.
			_map.Show(true, _level == null || warpPad.openToChapterSelect ? LevelChapter.optional : _level.chapter);
		} else if (warpPad.nextLevel == null) {
			// With no next level, Continue falls back to the map path by re-entering as if the map
			// button was clicked.
			HandleButtonClick(mapButton);
		} else {
			HandleLevelSelected(warpPad.nextLevel);
		}
	}
	
	private void HandleMapClosed() {
		// Handlers are removed and the scale reset before pooling, so a reused map carries no
		// stale subscriptions or scale.
		if (_map != null) {
			_map.Closed -= HandleMapClosed;
			_map.LevelSelected -= HandleLevelSelected;
			_map.transform.localScale = Vector3.one;
			ObjectPool.PoolObject2(_map.gameObject, false);
			_map = null;
		}
		
		// If a selection has already hidden the panel, input is left disabled.
		if (gameObject.activeSelf) {
			GameController.instance.EnableInput(this);
			continueButton.enabled = true;
			mapButton.enabled = true;
		}
	}
	
	private void HandleLevelSelected(Level level) {
		
		if (_map != null) {
			_map.Hide(false);
		}
		
		if (level == null) {
			// Both exits run the coroutine on warpPad because this object is deactivated just
			// below, which would stop a coroutine started on it. A null level exits with no scene
			// name; otherwise the level is made active before its scene name is passed on.
			warpPad.StartCoroutine(warpPad.ExitStage(null));
		} else {
			PlayerGameState.instance.SetActiveLevel(level);
			warpPad.StartCoroutine(warpPad.ExitStage(level.sceneName));
		}
		
		gameObject.SetActive(false);
	}
}
