/*
 * Battle character drawn as a bagel sandwich item sprite. Its hit, heal, activate and deactivate
 * sequences stop at once, and its idle handling does nothing; only the death sequence plays an
 * animator state and waits. Awake fills in stats and sortable if they are unset and listens for
 * direction changes, which mirror the front position transform across x. Start caches the sprite
 * from the animation adapter, so FlashHitSequence, Reset and bounds depend on Start having run. A
 * hit flash shows the death sprite with a white tint while the animator is off, then restores the
 * tint and the animator.
 */
using UnityEngine;
using System.Collections;

public class BagelSandwichBC : BattleCharacter {
	
	public tk2dAnimationAdapter animationAdapter;
	public Animator bagelAnimator;
	
	private tk2dBaseSprite _sprite;
	
	protected override void Awake() {
		if (stats == null) {
			stats = GetComponent<CharacterStats>();
		}
		if (sortable == null) {
			sortable = animationAdapter.GetComponent<Sortable>();
		}
		
		direction.DirectionChanged += HandleDirectionChanged;
	}
	
	private void Start() {
		_sprite = animationAdapter.sprite;
	}
	
	private void OnDisable() {
		animationAdapter.color = Color.white;
		if (_sprite != null) {
			_sprite.SetSprite("item_bagelsandwich");
		}
	}
	
	/// <summary>
	/// Status effects are ignored: the override is empty, so none is ever added to this character.
	/// </summary>
	public override void AddStatusEffect(System.Type type, int numRounds = -1, string iconSprite = "") {}
	
	protected override IEnumerator FlashHitSequence(float duration) {
		_sprite.SetSprite("item_bagelsandwich_death");
		// The animator is turned off so it cannot replace the death sprite set above while the
		// flash lasts.
		bagelAnimator.enabled = false;
		Color prevTint = animationAdapter.tintColor;
		
		animationAdapter.tintColor = Color.white;
		
		yield return new WaitForSeconds(duration);
		
		animationAdapter.tintColor = prevTint;
		
		bagelAnimator.enabled = true;
		// The enumerator field is cleared only after the tint and animator have been restored.
		flashHitEnumerator = null;
	}
	
	protected override IEnumerator PlayHitSequence() {
		StopCurrentSequence(true);
		yield break;
	}
	
	protected override IEnumerator PlayHealSequence() {
		StopCurrentSequence(true);
		yield break;
	}
	
	protected override IEnumerator PlayDeathSequence() {
		bagelAnimator.Play("Death");
		// Waits 1.5 so the Death state can play before the sequence is stopped.
		yield return new WaitForSeconds(1.5f);
		
		StopCurrentSequence(true);
	}
	
	protected override IEnumerator PlayIdleSequence(bool forcePlay = true) {
		yield break;
	}
	
	protected override IEnumerator PlayActivateSequence() {
		StopCurrentSequence(true);
		yield break;
	}
	
	protected override void FinishActivate() {
		UpdateIdleState();
	}
	
	protected override IEnumerator PlayDeactivateSequence() {
		StopCurrentSequence(true);
		yield break;
	}
	
	protected override void FinishDeactivate() {}
	
	protected override void UpdateIdleState() {}
	
	#region Event Handler
	
	private void HandleDirectionChanged() {
		Vector3 fpLocalPosition = frontPositionTransform.localPosition;
		// Flips only when the sign disagrees with the facing. For example, x = 0.5 facing West
		// becomes -0.5, and x = -0.5 facing West is left alone, so repeated events never toggle it
		// back.
		if (direction.direction == Direction.West && fpLocalPosition.x > 0.0f) {
			fpLocalPosition.x = -fpLocalPosition.x;
		} else if (direction.direction == Direction.East && fpLocalPosition.x < 0.0f) {
			fpLocalPosition.x = -fpLocalPosition.x;
		}
		frontPositionTransform.localPosition = fpLocalPosition;
	}
	
	#endregion
	
	public override void Reset() {
		// Returns early outside play mode, where Start has not run and _sprite is unset.
		if (!Application.isPlaying) {
			return ;
		}
		
		stats.Reset();
		
		_sprite.color = Color.white;
		
		RemoveAllStatusEffects();
		inBattle = false;
		
		UpdateIdleState();
	}
	
	#region Getters / Setters

	public override Vector3 top { get { return this.transform.position; } }
	public override Vector3 center { get { return this.transform.position; } }
	public override Bounds bounds { get { return _sprite.GetBounds(); } }
	
	#endregion
}
