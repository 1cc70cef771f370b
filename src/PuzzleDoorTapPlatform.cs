/*
 * Drives one tappable platform of the puzzle door. Its type picks the icon, correct and incorrect
 * sprite names. Activate, Deactivate, PlayCorrect and PlayIncorrect change its flags and play the
 * matching animator state. Becoming correct is one-way: the UI item and its collider are switched
 * off, and no method here clears the flag.
 */
using UnityEngine;

public class PuzzleDoorTapPlatform : MonoBehaviour {
	private static string spriteNameBase = "puzzlewall_platform_";

	public Animator animator;
	public tk2dUIItem uiItem;
	public tk2dSprite icon;
	public tk2dSprite iconCorrect;
	public tk2dSprite iconIncorrect;
	public tk2dSprite correctLight;

	private bool _isActivated = false;
    private bool _isCorrect = false;

	#region Serialized Properties
	[SerializeField,HideInInspector]
	private PuzzleDoorTapPlatformType _type;
	public PuzzleDoorTapPlatformType type {
		get { return _type; }set {
			if (value == _type) return;
			_type = value;
			
			Refresh();
		} }
	#endregion

	public bool isActivated { get { return _isActivated; } }
	public bool isCorrect { get { return _isCorrect; } }

	protected void Start() {
		Refresh();
	}

	protected void OnEnable() {
		Refresh();

		// Re-enabling a correct platform starts the Correct state at normalized time 1, its end,
		// instead of playing it again.
		if (_isCorrect)
			animator.Play("Correct", 0, 1);
	}

	public void Activate() {
		if (_isActivated) return;

		_isActivated = true;

		animator.Play("Active");
	}

	public void Deactivate() {
		if (!_isActivated) return;

		_isActivated = false;

		animator.Play("Inactive");
	}

	public void PlayCorrect() {
		if (_isCorrect) return;

		_isCorrect = true;

		uiItem.enabled = false;
		uiItem.GetComponent<Collider2D>().enabled = false;

		animator.Play("Correct");
	}
	
	/// <summary>
	/// Clears the activated flag without Deactivate's guard, so Incorrect plays even on a platform
	/// that is not activated.
	/// </summary>
	public void PlayIncorrect() {
		_isActivated = false;

		animator.Play("Incorrect");
	}

	private void Refresh() {
		string spriteName = _type.ToString().ToLower();
		icon.SetSprite(spriteNameBase + spriteName);
		iconCorrect.SetSprite(spriteNameBase + spriteName + "_correct");
		iconIncorrect.SetSprite(spriteNameBase + spriteName + "_incorrect");

		ForceBuildSprite(icon);
		ForceBuildSprite(iconCorrect);
		ForceBuildSprite(iconIncorrect);
		ForceBuildSprite(correctLight);
	}

	/// <summary>
	/// Activates the object for the build and then restores its previous active state. A negative
	/// sorting order is flipped positive around ForceBuild and then restored.
	/// </summary>
	private void ForceBuildSprite(tk2dSprite sprite) {
		bool wasActive = sprite.gameObject.activeSelf;
		sprite.gameObject.SetActive(true);
		
		if (sprite.SortingOrder < 0) {
			sprite.SortingOrder = -sprite.SortingOrder;
			sprite.ForceBuild();
			sprite.SortingOrder = -sprite.SortingOrder;
		}
		else {
			sprite.ForceBuild();
		}
		
		sprite.gameObject.SetActive(wasActive);
	}
}
