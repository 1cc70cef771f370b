/*
 * Boot-time setup that persists across scenes. Awake fixes the frame rate, sleep timeout and
 * multi-touch, initialises the tween and audio systems, and picks a resolution scale that also
 * selects the sprite platform. Start preloads build scene 2 additively with activation held back,
 * plays three full-screen movies once loading is ready, and restores inventory, currency,
 * statistics, game state and difficulty from saved data. Only after that restore does it let the
 * preloaded scene activate.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;

public class GamePreparation : MonoBehaviour {
	
	public List<string> videoPaths;
	public GameSettings gameSettings;
	
	public static int scale = 1;
	public ItemDatabase itemDatabase;

	public LevelDatabase levelDatabase;
	public bool calculateScaleInEditor = false;
	public MediaPlayerCtrl videoManager = null;
	
	private bool isVideoDone = false;
	
	void Awake () {
		Application.targetFrameRate = 60;
		Screen.sleepTimeout = -1;
		scale = GetScale(calculateScaleInEditor);
		// Platform names follow the scale, so a scale of 2 selects "2x".
		tk2dSystem.CurrentPlatform = scale + "x";
		Input.multiTouchEnabled = false;
		HOTween.Init();
		GFAudioManager.instance.Init();
		
		DontDestroyOnLoad(gameObject);
		
		Debug.Log("GameSaveData.saveVersion " + SaveUtility.GameSaveData.saveVersion);
	}
	
	private void OnVideoReady() {
		Debug.Log("Video Ready");
	}
	
	private void OnVideoEnd()
	{
		Debug.Log("Video Ended");
		
		isVideoDone = true;
	}
	
	IEnumerator Start () {
		AsyncOperation loader = Application.LoadLevelAdditiveAsync(2);
		loader.allowSceneActivation = false;

		
		// While scene activation is disabled, Unity halts progress at 0.9. This loop therefore
		// waits for loading to finish rather than for 1.0.
		while(loader.progress < 0.9f) {
			yield return null;
		}
		
		Handheld.PlayFullScreenMovie("Videos/CN Games Loader - 1080 24fps_new.m4v", Color.black, FullScreenMovieControlMode.Hidden, FullScreenMovieScalingMode.Fill);
		
		yield return new WaitForSeconds(0.3f);
		
		Handheld.PlayFullScreenMovie("Videos/Loader_Mirenix.mp4", Color.black, FullScreenMovieControlMode.Hidden, FullScreenMovieScalingMode.Fill);
		
		yield return new WaitForSeconds(0.3f);
		
		Handheld.PlayFullScreenMovie("Videos/SU_ATL_Intro_Animatic.mp4", Color.black, FullScreenMovieControlMode.Hidden, FullScreenMovieScalingMode.Fill);
	
		int len = itemDatabase.items.Count;
		for(int i = 0; i < len; i++) {
			Item item = itemDatabase.items[i];
			// Only items that have a saved key, "item_" followed by the item uid, are added to the
			// inventory.
			if(SaveUtility.HasKey("item_"+item.uid)) {
				int count = SaveUtility.GetInt("item_"+item.uid, 0);
				PlayerInventory.instance.AddItem(item, count, false);
			}
		}

		// The maximum is set before the balance. When nothing is saved, they default to 100 and 0.
		PlayerInventory.instance.SetMaxCurrency(SaveUtility.GetInt("maxCurrency", 100), false);
		PlayerInventory.instance.SetCurrency(SaveUtility.GetInt("currency", 0), false);

		PlayerGameState.instance.SetActiveInventory(PlayerInventory.instance);
		
		GameStatistics.Load();

		PlayerGameStateData data = SaveUtility.LoadPlayerGameStateData();
		PlayerGameState.instance.SetData(data, false);

		// The stored integer is cast straight to the enum, and a missing key gives difficulty
		// value 0.
		GameManager.difficulty = (GameDifficulty) PlayerPrefs.GetInt("suatl_difficulty", 0);
		SetupUpsight();
		SocialWatcher.instance.Init();
		
		Destroy(videoManager.transform.parent.gameObject);
		
		loader.allowSceneActivation = true;
	}
	
	void SetupUpsight() {
	}
	
	public static int GetScale(bool calculateScaleInEditor = false) {
		// Pixel-count thresholds: below 518400 gives scale 1, below 2304000 gives 2, and anything
		// else gives 4. For example, 1280×720 = 921600 gives 2.
		int lowD = 518400;
		int medD = 2304000;
		
		// A matching device-model substring forces scale 2 regardless of resolution.
		if (SystemInfo.deviceModel.ToLower().Contains("amazon kf")) {
			return 2;
		}

		int pixelCount = Screen.width * Screen.height;
		if(pixelCount < lowD) {
			return 1;	
		}
		return pixelCount < medD ? 2 : 4;
	}
}
