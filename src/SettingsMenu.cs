using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SettingsMenu : MonoBehaviour {

	public tk2dUIItem closeButton;
	public tk2dUIItem cloudDownloadButton;
	public tk2dUIItem cloudUploadButton;
	public tk2dUIItem resetDataButton;
	public tk2dTextMesh languageText;
	public tk2dUIItem nextLanguageButton;
	public tk2dUIItem prevLanguageButton;

	public tk2dUIToggleButton sfxToggle;
	public tk2dUIToggleButton musicToggle;

	public event Action DataReset;
	public static event Action LanguageChange;

	public Animator animator;

	public tk2dUIAppleTVButtonGroup buttonGroup;

	private int currentIndex;
	public List<LanguageCode> languages = new List<LanguageCode>();

	// Use this for initialization
	void Start()
	{
		sfxToggle.IsOn = !GFAudioManager.instance.IsGroupMuted(GFAudioManager.SFX_GROUP);
		musicToggle.IsOn = !GFAudioManager.instance.IsGroupMuted(GFAudioManager.MUSIC_GROUP);

		currentIndex = GetIndexForLanguage(Language.CurrentLanguage());
		UpdateCurrentLanguage();
	}

	private void OnEnable()
	{
		closeButton.OnClick += HandleClose;
		resetDataButton.OnClick += HandleResetData;

		sfxToggle.OnToggle += HandleSfxToggle;
		musicToggle.OnToggle += HandleMusicToggle;
	}

	private void OnDisable()
	{
		closeButton.OnClick -= HandleClose;
		resetDataButton.OnClick -= HandleResetData;

		sfxToggle.OnToggle -= HandleSfxToggle;
		musicToggle.OnToggle -= HandleMusicToggle;
	}

	private void HandleClose()
	{
		StartCoroutine(PlayClose());
	}

	private void HandleSfxToggle(tk2dUIToggleButton obj)
	{
		GFAudioManager.instance.MuteGroup(GFAudioManager.SFX_GROUP, !obj.IsOn);
	}

	private void HandleMusicToggle(tk2dUIToggleButton obj)
	{
		GFAudioManager.instance.MuteGroup(GFAudioManager.MUSIC_GROUP, !obj.IsOn);
	}

	private void HandleResetData()
	{
		string resetPopupStr = "RESET_CONFIRMATION";

#if UNITY_ANDROID || UNITY_IOS || UNITY_TV
		resetPopupStr = "RESET_CONFIRMATION_ANDROID";
#endif

		ConfirmationPopup.Show(Language.Get(resetPopupStr, "MENUS,GUI"), Language.Get("YES_LABEL", "MENUS,GUI"), Language.Get("NO_LABEL", "MENUS,GUI")).Closed += (isConfirmed) =>
		{
			if (isConfirmed)
			{

				//keep Terms of Service setting from being reset
				int oldTermsOfServiceStatus = PlayerPrefs.GetInt("AcceptedTerms", 0);

				string oldLanguagePref = PlayerPrefs.GetString("M2H_lastLanguage", string.Empty);
				string oldPrevLanguagePref = PlayerPrefs.GetString("GF_prevLanguage", Application.systemLanguage.ToString());

				SaveUtility.DeleteAll();

				PlayerInventory.instance.ResetData();
				PlayerGameState.instance.ResetData();

				GameManager.difficulty = GameDifficulty.Null;

                List<Item> curBadges = ItemDatabase.instance.GetAllItemsByType<Badge>();

                for (int i = 0, badgeCount = curBadges.Count; i < badgeCount; i++)
                {
                    (curBadges[i] as Badge).isEquipped = false;
                }

				PlayerPrefs.SetInt("AcceptedTerms", oldTermsOfServiceStatus);
				PlayerPrefs.SetString("M2H_lastLanguage", oldLanguagePref);
				PlayerPrefs.SetString("GF_prevLanguage", oldPrevLanguagePref);

				PlayerPrefs.Save();
				SocialSystem.ResetAchievements();
                SaveUtility.Save();

				Debug.Log("All data has been reset");

				OnDataReset();
			}
		};
	}

	private IEnumerator PlayClose()
	{
		animator.Play("Outro");

		yield return new WaitForSeconds(0.2f);

		gameObject.SetActive(false);
	}

	protected void OnDataReset()
	{
		if (DataReset != null)
		{
			DataReset();
		}
	}

	private int GetIndexForLanguage(LanguageCode langCode)
	{
		for (int i=0; i<languages.Count; i++)
		{
			if (languages[i] == langCode)
			{
				return i;
			}
		}

		return 0;
	}

	public void LanguageButtonLeft()
	{
		currentIndex -= 1;

		if (currentIndex < 0)
			currentIndex = languages.Count - 1;

		UpdateCurrentLanguage();
	}

	public void LanguageButtonRight()
	{
		currentIndex += 1;

		if (currentIndex > (languages.Count - 1))
			currentIndex = 0;

		UpdateCurrentLanguage();
	}

	private void UpdateCurrentLanguage()
	{
		LanguageCode langCode = languages[currentIndex];

		Language.SwitchLanguage(langCode);

		switch(langCode)
		{
			case LanguageCode.EN:
				languageText.text = "ENGLISH";
				break;
			case LanguageCode.FR:
				languageText.text = "FRENCH";
				break;
			case LanguageCode.IT:
				languageText.text = "ITALIAN";
				break;
			case LanguageCode.RU:
				languageText.text = "RUSSIAN";
				break;
			case LanguageCode.TR:
				languageText.text = "TURKISH";
				break;
			case LanguageCode.AR:
				languageText.text = "ARABIC";
				break;
			case LanguageCode.ES:
				languageText.text = "SPANISH";
				break;
			case LanguageCode.PT:
				languageText.text = "PORTUGUESE";
				break;
			case LanguageCode.ZH:
				languageText.text = "CHINESE";
				break;
			case LanguageCode.KO:
				languageText.text = "KOREAN";
				break;
			case LanguageCode.JA:
				languageText.text = "JAPANESE";
				break;
		}

		OnLanguageChange();
	}

	private void OnLanguageChange()
	{
		if (LanguageChange != null)
		{
			LanguageChange();
		}
	}
}
