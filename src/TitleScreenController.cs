using UnityEngine;

/// <summary>
/// The title screen. After the final battle it is told to add the red light to the lights won. A
/// player who hasn't accepted the terms of use and privacy policy is shown them first; the popup's
/// buttons open their pages, which close with it.
/// </summary>
public class TitleScreenController : MonoBehaviour {
	public static bool addRedLight;

	private ToUPPText _pages;

	void Start() {
		if (addRedLight) {
			addRedLight = false;
			PlayerGameState.instance.AddLight(CharacterColor.Red, true);
		}
		if (PlayerPrefs.GetInt("AcceptedTerms", 0) == 0) {
			ToUPPPopup popup = ToUPPPopup.Show();
			popup.TermsOfUse += () => pages.ShowTermsOfUse();
			popup.PrivacyPolicy += () => pages.ShowPrivacyPolicy();
			popup.Closed += () => { if (_pages != null) ObjectPool.PoolObject(_pages.gameObject); };
		}
	}

	/// <summary>
	/// The pages of the terms, taken from the pool when first opened.
	/// </summary>
	private ToUPPText pages {
		get {
			if (_pages == null) {
				_pages = ObjectPool.instance.GetObjectByComponent<ToUPPText>("ToU_PP_Text", false);
			}
			return _pages;
		}
	}
}
