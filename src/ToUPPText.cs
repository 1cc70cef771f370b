/*
 * Shows the terms of use or the privacy policy as paged text loaded from Resources, with next and
 * previous buttons and a page counter. Each asset is loaded on first use and then cached. The wrap
 * width follows the camera's screen width each time the object is enabled, and the counter is
 * redrawn on every PageChanged event.
 */
using UnityEngine;

public class ToUPPText : MonoBehaviour {
	public tk2dPagedText pagedText = null;
	public tk2dUIItem nextPageButton = null;
	public tk2dUIItem prevPageButton = null;
	public tk2dTextMesh pageCounter = null;
	public tk2dCamera cameraTk2d = null;
	public tk2dUIAppleTVButtonGroup appleButtonGroup;

	private tk2dUIAppleTVButtonGroup prevButtonGroup;

	private string lastViewed = string.Empty;

	private TextAsset _privacyPolicyAsset;
	private TextAsset privacyPolicyAsset {
		get {
			if (_privacyPolicyAsset == null) {
				_privacyPolicyAsset = Resources.Load<TextAsset>("privacy_policy");
			}

			return _privacyPolicyAsset;
		}
	}

	private TextAsset _termsOfUseAsset;
	private TextAsset termsOfUseAsset {
		get {
			if (_termsOfUseAsset == null) {
				_termsOfUseAsset = Resources.Load<TextAsset>("terms_of_use");
			}

			return _termsOfUseAsset;
		}
	}

	private void OnEnable() {
		// Leaves a 40-unit margin. For example, an extent width of 1024 gives a wrap width of 984.
		pagedText.textMesh.wordWrapWidth = (int)cameraTk2d.ScreenExtents.width - 40;

		nextPageButton.OnClick += HandleOnNextClick;
		prevPageButton.OnClick += HandleOnPrevClick;
		pagedText.PageChanged += HandlePageChanged;

		HandlePageChanged();
	}

	private void OnDisable() {
		nextPageButton.OnClick -= HandleOnNextClick;
		prevPageButton.OnClick -= HandleOnPrevClick;
		pagedText.PageChanged -= HandlePageChanged;
	}

	private void Update() {
	}

	public void ShowTermsOfUse() {
		if (!gameObject.activeSelf) {
			gameObject.SetActive(true);
		}

		// Showing the same document again only rewinds it to page 0 and does not reassign the
		// text.
		if (lastViewed.Equals("termsOfUse")) {
			pagedText.curPageIndex = 0;
		} else {
			pagedText.text = termsOfUseAsset.text;
			lastViewed = "termsOfUse";
		}
	}

	public void ShowPrivacyPolicy() {
		if (!gameObject.activeSelf) {
			gameObject.SetActive(true);
		}

		if (lastViewed.Equals("privacyPolicy")) {
			pagedText.curPageIndex = 0;
		} else {
			pagedText.text = privacyPolicyAsset.text;
			lastViewed = "privacyPolicy";
		}
	}

	private void HandleOnNextClick() {
		pagedText.curPageIndex++;
	}

	private void HandleOnPrevClick() {
		pagedText.curPageIndex--;
	}

	private void HandlePageChanged() {
		// The index is zero-based, so the first of 5 pages reads 1/5.
		pageCounter.text = string.Format("{0}/{1}", pagedText.curPageIndex + 1, pagedText.numPages);
	}
}
