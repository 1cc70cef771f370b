/*
 * Shows one status effect's icon and replays a reactivation animation, staying subscribed to one
 * StatusEffect at a time. Init moves both event handlers from the old effect to the new one and
 * draws the icon at once. Later icon or round changes on the effect then drive the sprite and
 * animator.
 */
using UnityEngine;

public class StatusIconSprite : MonoBehaviour {
	public tk2dSprite sprite = null;
	public Animator animator = null;
	public tk2dAnimationAdapter adapter = null;

	private StatusEffect _effect;

	/// <summary>
	/// Fills any reference left unset in the inspector from this object or its children.
	/// </summary>
	private void Awake() {
		if (sprite == null) {
			sprite = GetComponentInChildren<tk2dSprite>();
		}

		if (animator == null) {
			animator = GetComponentInChildren<Animator>();
		}

		if (adapter == null) {
			adapter = GetComponentInChildren<tk2dAnimationAdapter>();
		}
	}

	/// <summary>
	/// Passing null only unbinds. Unbinding first keeps an earlier effect from still driving this
	/// icon.
	/// </summary>
	public void Init(StatusEffect effect = null) {
		// Unbind!
		if (_effect != null) {
			_effect.IconUpdated -= HandleIconUpdated;
			_effect.RoundsUpdated -= HandleRoundsUpdated;
		}

		_effect = effect;

		// Bind
		if (_effect != null) {
			_effect.IconUpdated += HandleIconUpdated;
			_effect.RoundsUpdated += HandleRoundsUpdated;

			HandleIconUpdated(effect);
		}
	}

	private void HandleIconUpdated(StatusEffect effect) {
		if (!string.IsNullOrEmpty(_effect.iconSpriteName)) {
			// The result of SetSprite decides visibility, so a name that fails to resolve hides
			// the sprite.
			sprite.gameObject.SetActive(sprite.SetSprite(_effect.iconSpriteName));
		} else {
			sprite.gameObject.SetActive(false);
		}
	}

	private void HandleRoundsUpdated(int rounds) {
		// Starting at normalized time 0 replays the clip on each rounds change, even while it is
		// still playing.
		animator.Play("Reactivate", -1, 0f);
	}

	public StatusEffect effect {
		get { return _effect; }
	}
}
