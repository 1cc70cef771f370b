/*
 * Runs a ranged attack. The caster plays attack_shield, and at launchFrame a pooled projectile
 * appears just in front of it, plays its launch clip at 1.5 times speed, and tweens straight to
 * the target over the clip's scaled length. When that clip ends, the projectile breaks and the hit
 * lands. A target marker is shown from the start until the hit, and the defensive tap window is
 * timed from the tween rather than from an animation. Reset takes the projectile out of the sort
 * list and returns it and the tap star to the pool.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;

public class GreenShieldedBasicAttack : ActionEffect {
	public float damageModifier = 1f;
	public int launchFrame;
	public AudioClip attackSound;
	public float attackSoundDelay;
	public AudioClip pickupSound;
	public float pickupSoundDelay;
	
	private BattleCharacter target;
	private AEAnimationControllerTk2dNew projectile;
	private DirectionControls projectileDirection;
	private TapStar tapStar;
	private ProjectileTarget projectileTarget;

	public override void Init(BattleCharacter caster, List<BattleCharacter> targets, BattleController battleController, IAction action)
	{
		base.Init(caster, targets, battleController, action);
		target = _targets[0];
		projectile = ObjectPool.instance.GetObjectByComponent<AEAnimationControllerTk2dNew>("StrawberryProjectile");
		projectileDirection = projectile.GetComponent<DirectionControls>();
		projectile.gameObject.SetActive(false);
		
		tapStar = ObjectPool.instance.GetObjectByComponent<TapStar>("Gui_Star_Tap");
		tapStar.gameObject.SetActive(false);
		
		projectileTarget = ObjectPool.instance.GetObjectByComponent<ProjectileTarget>("Projectile_Target");
	}
	
	public override IEnumerator Play()
	{
		float timeToHit = launchFrame * _caster.animator.GetClipByName("attack_shield").anim.frameDuration;
			// The launch duration is divided by 1.5 to match the timeScale set below; for example,
			// a 0.9 s clip takes 0.6 s. Change both together.
			timeToHit += projectile.GetClipByName("launch").anim.duration/1.5f;
		GFAudioManager.instance.PlayClip(GameSettings.instance.starAppearSound, 1f, false, timeToHit + GameSettings.instance.starAppearStartOffset);
		
		projectileTarget.transform.position = target.transform.position;
		projectileTarget.Show();
		
		_caster.animator.Play("attack_shield");
		AEAnimationTk2d anim = _caster.animator.currentAnim;
		
		GFAudioManager.instance.PlayClip(attackSound, 1f, false, attackSoundDelay);
		
		while (anim.currentFrame < launchFrame) {
			yield return null;
		}
		
		projectileDirection.direction = _caster.direction.direction;
		// The start point is shifted 20 units against the caster's facing from its front position.
		projectile.transform.position = _caster.frontPosition + new Vector3(-20 * projectileDirection.directionVector.x ,0,0);
		projectile.gameObject.SetActive(true);
		// The projectile joins the battle's sort list while in flight, and Reset removes it again.
		_battleController.sortManager.sortList.Add(projectile.GetComponent<Sortable>());
		projectile.Play("launch", true, true, false);
		projectile.currentAnim.timeScale = 1.5f;
		// actualDuration is read after timeScale is set, so the flight ends as the launch clip
		// does, 5 units below the target.
		Tweener tween = HOTween.To(projectile.transform, projectile.currentAnim.actualDuration, new TweenParms().Prop("position", target.transform.position + new Vector3(0, -5, 0)).Ease(EaseType.Linear));
		
		// DEFENSIVE TAP
		float blockStartTime = tween.duration - DEFENSE_TIME;
			// The window opens DEFENSE_TIME before the tween ends. The overflow below trims it so
			// it closes on arrival.
			while (tween.position < blockStartTime)
				yield return null;
			float overflow = tween.position - blockStartTime;
			StartBonusCheck(DEFENSE_TIME - overflow, true);
			if (checkForBonusTap) {
				tapStar.Show(target, DEFENSE_TIME - overflow, this, TapStarType.Defensive);
			}
		
		while (projectile.currentAnim.isPlaying)
			yield return null;
			
		// Because flight and clip share a length, the break and the damage coincide with the
		// projectile reaching the target.
		projectile.Play("break", true, true, false);
		this.HitTarget(_caster, target, damageModifier);
		projectileTarget.Hide();
		
		GFAudioManager.instance.PlayClip(pickupSound, 1f, false, pickupSoundDelay);
		
		while (anim.isPlaying)
			yield return null;
	}
	
	protected override void EarlyBonusTap ()
	{
		base.EarlyBonusTap ();
		if (target.properties.canBlock) ObjectPool.instance.GetObjectByComponent<BattleMessage>("BattleMessage").Show(BattleMessageType.Negative, "TOO_EARLY", target.center);
	}
	
	protected override void LateBonusTap ()
	{
		base.LateBonusTap ();
		if (target.properties.canBlock) ObjectPool.instance.GetObjectByComponent<BattleMessage>("BattleMessage").Show(BattleMessageType.Negative, "TOO_LATE", target.center);

	}
	
	protected override void Reset()
	{
		base.Reset();
		// The projectile is removed from the sort list before pooling, so the sort manager no
		// longer holds it.
		_battleController.sortManager.sortList.Remove(projectile.GetComponent<Sortable>());
		ObjectPool.PoolObject2(projectile.gameObject, false);
		projectile = null;
		ObjectPool.PoolObject2(tapStar.gameObject, false);
		tapStar = null;
	}
}

public class GreenShieldedRebuildShield : MonoBehaviour {
	void Start () {
	
	}
	
	void Update () {
	
	}
}
