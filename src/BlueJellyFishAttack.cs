/*
 * Runs the blue jellyfish's ranged attack. Init takes a projectile, a tap star and a target marker
 * from the object pool. Play then plays the caster's "attack" clip, launches the projectile at
 * caster frame 9 and tweens it onto the target, and opens a defensive tap window DEFENSE_TIME
 * before impact. It then applies the hit and paralyzes the target unless the hit was blocked.
 * Reset returns the projectile and tap star to the pool, so Init must run again before the next
 * Play.
 */
using UnityEngine;
using System.Collections;
using Holoville.HOTween;
using Holoville.HOTween.Core;

public class BlueJellyFishAttack : ActionEffect {
	// Unity Editor
	public GameObject projectilePrefab;
	public float damageModifier = 1f;
	public int launchFrame = 13;
	public AudioClip attackSound;
	public float attackSoundDelay = 0f;
	
	// Public
	
	
	// Private
	private BattleCharacter target;
	private AEAnimationTk2dNew projectile;
	private TapStar tapStar;
	private ProjectileTarget projectileTarget;
	
	
	// Lifecycle //////////////////////////////////////////////////////////////

	public override void Init(BattleCharacter caster, System.Collections.Generic.List<BattleCharacter> targets, BattleController battleController, IAction action) {
		base.Init(caster, targets, battleController, action);
		
		// Only the first target is used, so the list must hold at least one character.
		target = _targets[0];
		
		projectile = ObjectPool.instance.GetObjectByComponent<AEAnimationTk2dNew>(projectilePrefab.name);
		tapStar = ObjectPool.instance.GetObjectByComponent<TapStar>("Gui_Star_Tap");
		// The star stays hidden until Play opens the block window.
		tapStar.gameObject.SetActive(false);
		projectileTarget = ObjectPool.instance.GetObjectByComponent<ProjectileTarget>("Projectile_Target");
	}
	
	public override IEnumerator Play() {
		// Estimated time to impact: 9 caster frames, plus launchFrame projectile frames, plus the
		// remaining (totalFrames - launchFrame) frames, which comes to totalFrames projectile
		// frames. With launchFrame 13 and totalFrames 20, that is 13 + 7 = 20 frames. This
		// schedules the star sound to land on the hit.
		float timeToHit = 9f * _caster.animator.GetClipByName("attack").anim.frameDuration; // see initial attack frame (6-8)
		timeToHit += launchFrame * projectile.frameDuration;
		timeToHit += projectile.frameDuration * (projectile.totalFrames - launchFrame);
		GFAudioManager.instance.PlayClip(GameSettings.instance.starAppearSound, 1f, false, timeToHit + GameSettings.instance.starAppearStartOffset);
		projectileTarget.transform.position = target.transform.position;
		projectileTarget.Show();
		_caster.animator.Play("attack");
		GFAudioManager.instance.PlayClip(attackSound, 1f, false, attackSoundDelay);
		
		// Play animation while initial attack is being launched
		AEAnimationTk2d anim = _caster.animator.currentAnim;
		// Frame 9 matches the 9 caster frames counted in timeToHit.
		while (anim.currentFrame < 9) {
			yield return null;
		}
		
		// Add the projectile
		projectile.transform.position = _caster.transform.position;
		projectile.gameObject.SetActive(true);
		projectile.GoToAndPlay(0);
		if (_caster.direction.direction == Direction.East) projectile.flipH = true;
		// Registered for depth sorting while it flies; Reset removes it again.
		_battleController.sortManager.sortList.Add(projectile.GetComponent<Sortable>());
		
		// Wait until projectile is launched
		while (projectile.currentFrame < launchFrame) {
			yield return null;
		}
		// The flight lasts exactly the projectile's remaining animation frames, so it arrives as
		// the animation ends, aimed 2 units below the target's position.
		Tweener tween = HOTween.To(projectile.transform, projectile.frameDuration * (projectile.totalFrames - projectile.currentFrame), new TweenParms().Prop("position", target.transform.position + new Vector3(0, -2, 0)).Ease(EaseType.Linear));
		// If the flight is shorter than DEFENSE_TIME, this is negative and the loop below ends at
		// once.
		float blockStartTime = tween.duration - ActionEffect.DEFENSE_TIME;
		while (tween.position < blockStartTime) {
			yield return null;
		}
		
		// Check for bonus tap
		float overflow = tween.position - blockStartTime;
		StartBonusCheck(ActionEffect.DEFENSE_TIME - overflow, true);
		if (checkForBonusTap) {
			tapStar.Show(target, ActionEffect.DEFENSE_TIME - overflow, this, TapStarType.Defensive);
		}
		
		// Wait for projectile to hit
		yield return StartCoroutine(tween.WaitForCompletion());
		projectile.gameObject.SetActive(false);
		
		// Hit target
		HitTarget(_caster, target, damageModifier);
		projectileTarget.Hide();
		
		GFAudioManager.instance.PlayClip(hitSound, 1f, false, 0);
		
		// lastHitBlocked is read after HitTarget, so paralysis for 2 applies only to an unblocked
		// hit.
		if (!lastHitBlocked) {
			target.AddStatusEffect(typeof(Paralyze), 2);
		}
	}
	
	
	// Event Handlers ////////////////////////////////////////////////////////
	
	protected override void EarlyBonusTap() {
		base.EarlyBonusTap();
		// Timing messages only appear for targets that are able to block.
		if (target.properties.canBlock) {
			ObjectPool.instance.GetObjectByComponent<BattleMessage>("BattleMessage").Show(BattleMessageType.Negative, "TOO_EARLY", target.center);
		}
	}
	
	protected override void LateBonusTap() {
		base.LateBonusTap();
		if (target.properties.canBlock) {
			ObjectPool.instance.GetObjectByComponent<BattleMessage>("BattleMessage").Show(BattleMessageType.Negative, "TOO_LATE", target.center);
		}
	}
	
	// Protected methods
	protected override void Reset() {
		base.Reset();
		// Cleanup projectile
		projectile.flipH = false;
		_battleController.sortManager.sortList.Remove(projectile.GetComponent<Sortable>());
		// Both pooled objects are released and their fields nulled, so Play cannot run again
		// without a fresh Init.
		ObjectPool.PoolObject2(projectile.gameObject, false);
		projectile = null;
		ObjectPool.PoolObject2(tapStar.gameObject, false);
		tapStar = null;
	}
}
