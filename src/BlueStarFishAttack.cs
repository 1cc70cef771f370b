/*
 * Runs the blue starfish's triple projectile attack. Init takes three pooled projectiles, one for
 * each name in projectileNames, plus a tap star and target marker. Play starts all three
 * animations together, and each AddProjectile coroutine waits for a later launch frame, 15 frames
 * apart. Each projectile then flies to the target, opens its own defensive tap window and applies
 * one hit. Play waits until every projectile has deactivated itself, and Reset unflips and pools
 * all of them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;
using Holoville.HOTween.Core;

public class BlueStarFishAttack : ActionEffect {
	// Unity Editor
	public float damageModifier = 1f;
	public AudioClip attackSound;
	public float attackSoundDelay = 0f;
	
	// Public
	
	// Private
	private BattleCharacter target;
	private List<AEAnimationTk2dNew> projectiles;
	private TapStar tapStar;
	private ProjectileTarget projectileTarget;
	
	/// <summary>
	/// Each name yields one projectile, so this list's count sets how many hits the attack makes.
	/// </summary>
	private static List<string> projectileNames = new List<string>() {
		"BlueStarFishProjectile1",
		"BlueStarFishProjectile2",
		"BlueStarFishProjectile3"
	};

	
	
	// Lifecycle //////////////////////////////////////////////////////////////
	
	public override void Init(BattleCharacter caster, List<BattleCharacter> targets, BattleController battleController, IAction action) {
		base.Init(caster, targets, battleController, action);
		
		target = _targets[0];
		
		// Save projectiles
		projectiles = new List<AEAnimationTk2dNew>();
		int len = projectileNames.Count;
		for (int i = 0; i < len; i++) {
			projectiles.Add(ObjectPool.instance.GetObjectByComponent<AEAnimationTk2dNew>(projectileNames[i]));
		}
		
		tapStar = ObjectPool.instance.GetObjectByComponent<TapStar>("Gui_Star_Tap");
		projectileTarget = ObjectPool.instance.GetObjectByComponent<ProjectileTarget>("Projectile_Target");
	}
	
	public override IEnumerator Play() {
		// Let projectiles control the turnOver;
		StartCoroutine(base.Play());
		
		projectileTarget.transform.position = target.transform.position;
		projectileTarget.Show();
		_caster.animator.Play("attack");
		GFAudioManager.instance.PlayClip(attackSound, 1f, false, attackSoundDelay);

		// Attack each time this frame is played (to account for multiple projectiles)
		int moveFrame = 39;
		int len = projectiles.Count;
		for (int i = 0; i < len; i++) {
			// moveFrame cancels out: moveFrame + (totalFrames - moveFrame) = totalFrames. Each
			// star sound is therefore scheduled at totalFrames × frameDuration of its own
			// projectile.
			float timeToHit = moveFrame * projectiles[i].frameDuration;
			timeToHit += projectiles[i].frameDuration * (projectiles[i].totalFrames - moveFrame);
			GFAudioManager.instance.PlayClip(GameSettings.instance.starAppearSound, 1f, false, timeToHit + GameSettings.instance.starAppearStartOffset);
			// The coroutine runs synchronously up to its first yield, so the projectile is already
			// active when ProjectilesActive is first checked.
			StartCoroutine(AddProjectile(projectiles[i], moveFrame));
			moveFrame += 15;
		}
		
		// Wait for projectiles to finish playing
		while (ProjectilesActive()) {
			yield return null;
		}
		projectileTarget.Hide();
		yield return new WaitForSeconds(0.5f);
	}
	
	private IEnumerator AddProjectile(AEAnimationTk2dNew projectile, int moveFrame) {
		// Add the projectile
		projectile.transform.position = _caster.transform.position;
		projectile.gameObject.SetActive(true);
		// Flipped when facing West; Reset clears the flag.
		if (_caster.direction.direction == Direction.West) projectile.flipH = true;
		projectile.GoToAndPlay(0);
		
		// Wait until projectile is launched
		while (projectile.currentFrame < moveFrame) {
			yield return null;
		}
		
		// The flight fills the projectile's remaining frames, aimed 2 units below the target's
		// position.
		Tweener tween = HOTween.To(projectile.transform, projectile.frameDuration * (projectile.totalFrames - projectile.currentFrame), new TweenParms().Prop("position", target.transform.position + new Vector3(0, -2, 0)).Ease(EaseType.EaseInCubic));
		float blockStartTime = tween.duration - ActionEffect.DEFENSE_TIME;
		while (tween.position < blockStartTime) {
			yield return null;
		}
		
		// Check for bonus tap
		float overflow = tween.position - blockStartTime;
		// All three projectiles share one tapStar and the base class's bonus-check state.
		StartBonusCheck(ActionEffect.DEFENSE_TIME - overflow, true);
		if (checkForBonusTap) {
			tapStar.Show(target, ActionEffect.DEFENSE_TIME - overflow, this, TapStarType.Defensive);
		}
		
		// Wait for projectile to hit
		yield return StartCoroutine(tween.WaitForCompletion());
		projectile.gameObject.SetActive(false);
		
		// Hit target
		HitTarget(_caster, target, damageModifier);
	}
	
	private bool ProjectilesActive() {
		int len = projectiles.Count;
		for (int i = 0; i < len; i++) {
			if (projectiles[i].gameObject.activeSelf) return true;
		}
		return false;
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
		int len = projectiles.Count;
		for (int i = 0; i < len; i++) {
			projectiles[i].flipH = false;
			// Projectiles are unflipped before pooling so a reused one starts unflipped. They were
			// never added to the sort list, so nothing is removed there.
			ObjectPool.PoolObject2(projectiles[i].gameObject, false);
		}
		projectiles = null;
		ObjectPool.PoolObject2(tapStar.gameObject, false);
		tapStar = null;
	}
}
