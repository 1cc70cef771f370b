/*
 * Runs the blue puffer fish's ranged attack from its puffed-up state. Play switches the fish back
 * to Default and plays "puff_outro". At frame 26 it launches a pooled projectile from the caster's
 * front position and tweens it onto the target. A defensive tap window opens DEFENSE_TIME before
 * impact, and a directional impact effect plays before the hit is applied. Reset pools the
 * projectile and tap star, and Init must run again before reuse.
 */
using UnityEngine;
using System.Collections;
using Holoville.HOTween;
using Holoville.HOTween.Core;

public class BluePufferFishAttack : ActionEffect {
	// Unity Editor
	public float damageModifier = 1f;
	public AudioClip attackSound;
	public float attackSoundDelay = 0f;
	
	// Public
	
	// Private
	private BluePufferFishBC bluePufferFish;
	private BattleCharacter target;
	private AEAnimationTk2dNew projectile;
	private TapStar tapStar;
	private ProjectileTarget projectileTarget;
	
	
	// Lifecycle //////////////////////////////////////////////////////////////
	
	public override void Init(BattleCharacter caster, System.Collections.Generic.List<BattleCharacter> targets, BattleController battleController, IAction action) {
		base.Init(caster, targets, battleController, action);
		
		// The caster must be a BluePufferFishBC, or this field stays null and SetState in Play
		// cannot be called.
		bluePufferFish = _caster as BluePufferFishBC;
		target = _targets[0];
		
		projectile = ObjectPool.instance.GetObjectByComponent<AEAnimationTk2dNew>("BluePufferFishProjectile");
		tapStar = ObjectPool.instance.GetObjectByComponent<TapStar>("Gui_Star_Tap");
		projectileTarget = ObjectPool.instance.GetObjectByComponent<ProjectileTarget>("Projectile_Target");
	}
	
	public override IEnumerator Play() {
		// Estimated impact time: 26 "puff_outro" frames plus 6 launch frames plus the remaining
		// (totalFrames - 6) frames, which comes to 26 caster frames and totalFrames projectile
		// frames. The star sound is scheduled from it.
		float timeToHit = 26f * _caster.animator.GetClipByName("puff_outro").anim.frameDuration; // see initial attack frame (23-26)
		timeToHit += 6 * projectile.frameDuration;
		timeToHit += projectile.frameDuration * (projectile.totalFrames - 6);
		GFAudioManager.instance.PlayClip(GameSettings.instance.starAppearSound, 1f, false, timeToHit + GameSettings.instance.starAppearStartOffset);
		projectileTarget.transform.position = target.transform.position;
		projectileTarget.Show();
		// Clears the PuffedUp state set by BluePufferFishPuffUp before the outro plays.
		bluePufferFish.SetState(BluePufferFishState.Default);
		_caster.animator.Play("puff_outro");
		// Read after Play so it refers to the "puff_outro" clip.
		AEAnimationTk2d anim = _caster.animator.currentAnim;
		GFAudioManager.instance.PlayClip(attackSound, 1f, false, attackSoundDelay);
		
		// Play animation while initial attack is being launched
		while (anim.currentFrame < 26) {
			yield return null;
		}
		
		// Add the projectile
		projectile.transform.position = _caster.frontPosition;
		projectile.gameObject.SetActive(true);
		projectile.GoToAndPlay(0);
		_battleController.sortManager.sortList.Add(projectile.GetComponent<Sortable>());
		
		// Wait until projectile is launched
		while (projectile.currentFrame < 6) {
			yield return null;
		}
		
		// Record start target position in case target moves
		Vector3 targetCenter = target.center;
		// EaseInCubic covers most of the distance late in the flight. The block window is still
		// timed from the end of the tween, not from the distance covered.
		Tweener tween = HOTween.To(projectile.transform, projectile.frameDuration * (projectile.totalFrames - projectile.currentFrame), new TweenParms().Prop("position", target.transform.position + new Vector3(0, -2, 0)).Ease(EaseType.EaseInCubic));
		// If the flight is shorter than DEFENSE_TIME, this goes negative and the wait below ends
		// immediately.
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
		
		// Show projectile FX
		Transform projectileFX = ObjectPool.instance.GetObjectForType("BluePufferFish_ProjectileFX", false, targetCenter).transform;
		projectileFX.position = target.center;
		// The Y rotation depends on facing: 120 when the caster faces East, otherwise 210.
		projectileFX.rotation = Quaternion.Euler(0, (_caster.direction.direction == Direction.East)? 120 : 210, -90);
		projectileFX.gameObject.SetActive(true);
		
		// Hit target
		HitTarget(_caster, target, damageModifier);
		projectileTarget.Hide();
		
		// Gives the impact effect half a second to play before Play finishes.
		yield return new WaitForSeconds(0.5f);
	}
	
	// Event Handlers ////////////////////////////////////////////////////////
	protected override void EarlyBonusTap() {
		base.EarlyBonusTap();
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
		_battleController.sortManager.sortList.Remove(projectile.GetComponent<Sortable>());
		ObjectPool.PoolObject2(projectile.gameObject, false);
		projectile = null;
		ObjectPool.PoolObject2(tapStar.gameObject, false);
		tapStar = null;
	}
}
