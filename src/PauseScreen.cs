/*
 * A pause menu that hooks up its exit, retry, resume and audio toggle buttons while the object is
 * active, and unhooks them when it is deactivated. The audio toggles mirror the mute state of the
 * music and sound-effect groups. Resume locks input, ends the pause and runs an outro coroutine
 * that deactivates the object, and Show can cut that coroutine short. A set of handlers moves
 * controller focus between the top banner, character stats and badge button groups by picking the
 * nearest visible button.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PauseScreen : MonoBehaviour
{
	public tk2dUIItem exitButton;
	public tk2dUIToggleButton musicToggle;
	public tk2dUIToggleButton soundToggle;
	public tk2dUIItem retryButton;
	public tk2dUIItem resumeButton;
	
	public CharacterStatsPanels characterStatsPanels;
	public BadgeCollectionGUI badgeCollectionGUI;
	
	public Animator animator;
	
	public tk2dUIAppleTVButtonGroup topBannerButtonGroup;
	
	
	/// <summary>
	/// Holds the running resume coroutine so Show can stop it. It is null when no outro is playing.
	/// </summary>
	IEnumerator resumeEnumerator;
	
	tk2dUIAppleTVButtonGroup prevSelectedButtonGroup;
	bool prevNavigationEnabled;
	bool _menuToDeselectEnabled = true;
	
	
	
	
	
	void Start()
	{
		// A toggle shows "on" when its group is not muted, so IsOn is the inverse of the mute
		// flag.
		soundToggle.IsOn = !GFAudioManager.instance.IsGroupMuted(GFAudioManager.SFX_GROUP);
		musicToggle.IsOn = !GFAudioManager.instance.IsGroupMuted(GFAudioManager.MUSIC_GROUP);
	}
	
	void OnEnable()
	{
		exitButton.OnClick += HandleExitClick;
		musicToggle.OnToggle += HandleMusicToggle;
		soundToggle.OnToggle += HandleSoundToggle;
		
		retryButton.OnClick += HandleRetry;
		resumeButton.OnClick += HandleResume;
	}
	
	/// <summary>
	/// Besides unhooking the events, this turns input back on, undoing the lockout from
	/// HandleResume so the menu is usable the next time it becomes active.
	/// </summary>
	void OnDisable()
	{
		exitButton.OnClick -= HandleExitClick;
		musicToggle.OnToggle -= HandleMusicToggle;
		soundToggle.OnToggle -= HandleSoundToggle;
		
		retryButton.OnClick -= HandleRetry;
		resumeButton.OnClick -= HandleResume;
		
		EnableInput(true);
		characterStatsPanels.EnableInput(true);
	}
	
	public void Show()
	{
		// If the outro is still playing, the object is deactivated first. The activation that
		// follows then runs OnDisable and OnEnable again, which turns input back on and rehooks
		// the buttons.
		if (resumeEnumerator != null)
		{
			StopCoroutine(resumeEnumerator);
			resumeEnumerator = null;
			gameObject.SetActive(false);
		}
		
		if (!gameObject.activeSelf)
		{
			gameObject.SetActive(true);
		}
	}
	
	public void Hide()
	{
		gameObject.SetActive(false);
	}
	
	public void EnableInput(bool enable)
	{
		exitButton.enabled = enable;
		musicToggle.enabled = enable;
		soundToggle.enabled = enable;
		retryButton.enabled = enable;
		resumeButton.enabled = enable;
	}
	
	/// <summary>
	/// Moves focus down from the top banner into the character stats group, choosing the active
	/// button closest to the banner's selected button. The first active button is always taken
	/// because minDist starts at 0, and any nearer one replaces it. With distances 4, 2 and 6, the
	/// second button wins. If no button is active, the group changes but its selection stays as it
	/// was.
	/// </summary>
	void HandleOnTopBannerDownFailed()
	{
		tk2dUIAppleTVButtonGroup.selectedGroup = characterStatsPanels.buttonGroup;
		
		float minDist = 0;
		tk2dUIAppleTVButton closestButton = null;
		for (int i = 0, count = characterStatsPanels.buttonGroup.buttons.Count; i < count; ++i)
		{
			if (!characterStatsPanels.buttonGroup.buttons[i].gameObject.activeInHierarchy)
			{
				continue;
			}
			
			float dist = Vector2.Distance(
				topBannerButtonGroup.selectedButton.transform.position,
				characterStatsPanels.buttonGroup.buttons[i].transform.position);
			
			if (closestButton == null || dist < minDist)
			{
				closestButton = characterStatsPanels.buttonGroup.buttons[i];
				minDist = dist;
			}
		}
		
		if (closestButton != null)
		{
			tk2dUIAppleTVButtonGroup.selectedGroup.selectedButton = closestButton;
		}
	}
	
	/// <summary>
	/// Does nothing while a badge is selected. Otherwise focus jumps to the nearest active top
	/// banner button.
	/// </summary>
	void HandleOnCharacterStatsUpFailed()
	{
		if (badgeCollectionGUI.selectedBadge != null)
		{
			return;
		}
		
		tk2dUIAppleTVButtonGroup.selectedGroup = topBannerButtonGroup;
		
		float minDist = 0;
		tk2dUIAppleTVButton closestButton = null;
		for (int i = 0, count = topBannerButtonGroup.buttons.Count; i < count; ++i)
		{
			if (!topBannerButtonGroup.buttons[i].gameObject.activeInHierarchy)
			{
				continue;
			}
			
			float dist = Vector2.Distance(
				characterStatsPanels.buttonGroup.selectedButton.transform.position,
				topBannerButtonGroup.buttons[i].transform.position);
			
			if (closestButton == null || dist < minDist)
			{
				closestButton = topBannerButtonGroup.buttons[i];
				minDist = dist;
			}
		}
		
		if (closestButton != null)
		{
			tk2dUIAppleTVButtonGroup.selectedGroup.selectedButton = closestButton;
		}
	}
	
	void HandleOnCharacterStatsDownFailed()
	{
		// Returns early when the badge scroll area is hidden or a badge is already selected.
		if (!badgeCollectionGUI.scrollableArea.gameObject.activeSelf || badgeCollectionGUI.selectedBadge != null)
		{
			return;
		}
		
		tk2dUIAppleTVButtonGroup.selectedGroup = badgeCollectionGUI.buttonGroup;
		
		float minDist = 0;
		tk2dUIAppleTVButton closestButton = null;
		for (int i = 0, count = badgeCollectionGUI.buttonGroup.buttons.Count; i < count; ++i)
		{
			if (!badgeCollectionGUI.buttonGroup.buttons[i].gameObject.activeInHierarchy)
			{
				continue;
			}
			
			float dist = Vector2.Distance(
				characterStatsPanels.buttonGroup.selectedButton.transform.position,
				badgeCollectionGUI.buttonGroup.buttons[i].transform.position);
			
			if (closestButton == null || dist < minDist)
			{
				closestButton = badgeCollectionGUI.buttonGroup.buttons[i];
				minDist = dist;
			}
		}
		
		if (closestButton != null)
		{
			tk2dUIAppleTVButtonGroup.selectedGroup.selectedButton = closestButton;
		}
	}
	
	void HandleOnBadgeUpFailed()
	{
		// Clears the badge info bubble before focus leaves the badges for the nearest character
		// stats button.
		badgeCollectionGUI.speechBubble.DisplayBadgeInfo(null);
		tk2dUIAppleTVButtonGroup.selectedGroup = characterStatsPanels.buttonGroup;
		
		float minDist = 0;
		tk2dUIAppleTVButton closestButton = null;
		for (int i = 0, count = characterStatsPanels.buttonGroup.buttons.Count; i < count; ++i)
		{
			if (!characterStatsPanels.buttonGroup.buttons[i].gameObject.activeInHierarchy)
			{
				continue;
			}
			
			float dist = Vector2.Distance(
				badgeCollectionGUI.buttonGroup.selectedButton.transform.position,
				characterStatsPanels.buttonGroup.buttons[i].transform.position);
			
			if (closestButton == null || dist < minDist)
			{
				closestButton = characterStatsPanels.buttonGroup.buttons[i];
				minDist = dist;
			}
		}
		
		if (closestButton != null)
		{
			tk2dUIAppleTVButtonGroup.selectedGroup.selectedButton = closestButton;
		}
	}
	
	void HandleExitClick()
	{
		// Stops all audio and ends the pause before the level change, and sets levelToLoad before
		// the loading scene is loaded.
		GFAudioManager.instance.StopAll();
		PauseManager.instance.Resume();
		
		LoadingScreenController.levelToLoad = "TitleScreen";
		Application.LoadLevel("LoadingScreen");
	}
	
	void HandleMusicToggle(tk2dUIToggleButton button)
	{
		// An unchecked toggle means muted, so the mute flag is the negation of IsOn.
		GFAudioManager.instance.MuteGroup(GFAudioManager.MUSIC_GROUP, !button.IsOn);
	}
	
	void HandleSoundToggle(tk2dUIToggleButton button)
	{
		GFAudioManager.instance.MuteGroup(GFAudioManager.SFX_GROUP, !button.IsOn);
	}
	
	void HandleRetry()
	{
		GFAudioManager.instance.StopAll();
		PauseManager.instance.Resume();
		// Reloads the current scene by its index.
		Application.LoadLevel(Application.loadedLevel);
	}
	
	void HandleResume()
	{
		// Buttons are disabled before the outro starts so no second click lands during the
		// animation. The pause ends at once, not after the outro.
		EnableInput(false);
		characterStatsPanels.EnableInput(false);
		PauseManager.instance.Resume();
		resumeEnumerator = PlayResumeSequence();
		StartCoroutine(resumeEnumerator);
	}
	
	IEnumerator PlayResumeSequence()
	{
		animator.Play("Outro");
		badgeCollectionGUI.speechBubble.animator.Play("Outro");
		yield return new WaitForSeconds(0.33333334f);
		// The currency counter is shown and the object deactivated only after the wait. If Show
		// runs first, it stops the coroutine before these steps.
		GUICamera.instance.currencyCounter.Show(1);
		gameObject.SetActive(false);
		resumeEnumerator = null;
	}
	
	/// <summary>
	/// A plain stored flag that defaults to true. Nothing here reads it.
	/// </summary>
	public bool menuToDeselectEnabled
	{
		get
		{
			return _menuToDeselectEnabled;
		}
		set
		{
			_menuToDeselectEnabled = value;
		}
	}
}
