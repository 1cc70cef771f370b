/*
 * Plays a ranged rock attack that only lands while the caster's shield is up. Init takes the
 * projectile, its break effect, the tap star and the target marker from the object pool. Play
 * moves the camera toward the midpoint of caster and target, then waits for soundFrame and
 * launchFrame in the caster's clip. If shielded, it flies the projectile to the target and hits;
 * if not, it plays the fail sound and deals no damage. Play returns both projectile objects to the
 * pool, and Reset returns the tap star.
 */
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;
using UnityEngine;

public class IndigoRockMonsterBasicAttack : ActionEffect
{
	public AudioClip attackSound;

	public AudioClip attackFailSound;

	public float damageModifier = 1f;

	public int soundFrame = 3;

	public int launchFrame = 31;

	private ShieldedBC _shieldedBC;

	private BattleCharacter _target;

	private AEAnimationTk2dNew projectile;

	private AEAnimationTk2dNew projectileBreak;

	private TapStar tapStar;

	private ProjectileTarget projectileTarget;

	public IndigoRockMonsterBasicAttack()
		: base()
	{
	}

	public override void Init(BattleCharacter caster, List<BattleCharacter> targets, BattleController battleController, IAction action)
	{
		base.Init(caster, targets, battleController, action);
		_shieldedBC = _caster as ShieldedBC;
		// Only the first target is used, so Init needs at least one.
		_target = _targets[0];
		projectile = ObjectPool.instance.GetObjectForType("IndigoRockMonsterProjectile").GetComponent<AEAnimationTk2dNew>();
		projectileBreak = ObjectPool.instance.GetObjectForType("IndigoRockMonsterProjectileBreak").GetComponent<AEAnimationTk2dNew>();
		tapStar = ObjectPool.instance.GetObjectForType("Gui_Star_Tap").GetComponent<TapStar>();
		projectileTarget = ObjectPool.instance.GetObjectByComponent<ProjectileTarget>("Projectile_Target");
	}

	public override IEnumerator Play()
	{
		bool isShielded = _shieldedBC.isShielded;
		if (isShielded)
		{
			// Schedules the star sound for the moment the projectile arrives: launch time plus
			// flight time. E.g. launchFrame 31 at 1/30 s per frame is about 1.03 s; adding a 0.5 s
			// projectile duration gives 1.53 s, shifted by the star offset.
			float startStarTimer = launchFrame * _caster.animator.GetClipByName("attack_shield").anim.frameDuration;
			startStarTimer += projectile.duration;
			GFAudioManager.instance.PlayClip(GameSettings.instance.starAppearSound, 1f, false, startStarTimer + GameSettings.instance.starAppearStartOffset, 128, GFAudioManager.SFX_GROUP);
		}
		projectileTarget.transform.position = _target.transform.position;
		projectileTarget.Show();
		// Saved before the tweens below so that both branches can ease the camera back to where it
		// started.
		Vector3 cameraOrigin = GameCamera.instance.position;
		float zoomOrigin = GameCamera.instance.zoom;
		Vector3 midpoint = (_caster.transform.position + _target.transform.position) / 2f;
		HOTween.To(GameCamera.instance, 1.6f, new TweenParms().Prop("position", midpoint + new Vector3(0f, 50f, 0f)).Ease(EaseType.EaseInOutSine));
		HOTween.To(GameCamera.instance, 1.6f, new TweenParms().Prop("zoom", 0.9f).Ease(EaseType.EaseInOutSine));
		// soundFrame and launchFrame count frames in whichever of the two clips plays.
		_caster.animator.Play((!isShielded) ? "attack" : "attack_shield", false, true, false);
		AfterEffectAnimation anim = _caster.animator.currentAnim;
		while (anim.currentFrame < soundFrame)
		{
			yield return null;
		}
		// The normal attack sound plays only when shielded; otherwise the fail sound marks the
		// miss.
		GFAudioManager.instance.PlayClip((!isShielded) ? attackFailSound : attackSound, 1f, false, 0f, 128, GFAudioManager.SFX_GROUP);
		while (anim.currentFrame < launchFrame)
		{
			yield return null;
		}
		Tweener tween;
		float blockStartTime;
		float overflow;
		if (isShielded)
		{
			projectile.transform.position = _caster.transform.position;
			// Drawn one step behind the caster.
			projectile.SortingOrder = _caster.animator.sortingOrder - 1;
			projectile.gameObject.SetActive(true);
			projectile.GoToAndPlay(0);
			tween = HOTween.To(projectile.transform, projectile.duration, new TweenParms().Prop("position", _target.transform.position).Ease(EaseType.Linear));
			// The tap window opens DEFENSE_TIME before the projectile lands. With a 0.5 s flight
			// and a 0.3 s window it opens at 0.2 s. If the frame that notices this is at 0.23 s,
			// overflow is 0.03 and the window shrinks to 0.27 s, so it still closes on impact.
			blockStartTime = tween.duration - ActionEffect.DEFENSE_TIME;
			while (tween.position < blockStartTime)
			{
				yield return null;
			}
			overflow = tween.position - blockStartTime;
			StartBonusCheck(ActionEffect.DEFENSE_TIME - overflow, true);
			if (checkForBonusTap)
			{
				tapStar.Show(_target, ActionEffect.DEFENSE_TIME - overflow, this, TapStarType.Defensive);
			}
			while (projectile.isPlaying)
			{
				yield return null;
			}
			projectile.gameObject.SetActive(false);
			projectileBreak.transform.position = projectile.transform.position;
			// The break effect is drawn one step in front of the target.
			projectileBreak.SortingOrder = _target.sortable.sortingOrder + 1;
			projectileBreak.gameObject.SetActive(true);
			projectileBreak.GoToAndPlay(0);
			// Damage is applied when the projectile's own animation ends, not when the position
			// tween ends.
			HitTarget(_caster, _target, damageModifier, true);
			// The camera eases back over 0.5 s after a 0.25 s pause.
			HOTween.To(GameCamera.instance, 0.5f, new TweenParms().Prop("position", cameraOrigin).Ease(EaseType.EaseOutSine).Delay(0.25f));
			HOTween.To(GameCamera.instance, 0.5f, new TweenParms().Prop("zoom", zoomOrigin).Ease(EaseType.EaseOutSine).Delay(0.25f));
			projectileTarget.Hide();
			while (projectileBreak.isPlaying)
			{
				yield return null;
			}
		}
		else
		{
			HOTween.To(GameCamera.instance, 0.5f, new TweenParms().Prop("position", cameraOrigin).Ease(EaseType.EaseOutSine).Delay(0.25f));
			HOTween.To(GameCamera.instance, 0.5f, new TweenParms().Prop("zoom", zoomOrigin).Ease(EaseType.EaseOutSine).Delay(0.25f));
			projectileTarget.Hide();
			// Unshielded path: no projectile and no hit, only a one-second pause before cleanup.
			yield return new WaitForSeconds(1f);
		}
		ObjectPool.PoolObject2(projectile.gameObject);
		ObjectPool.PoolObject2(projectileBreak.gameObject);
	}

	protected override void EarlyBonusTap()
	{
		base.EarlyBonusTap();
		if (_target.properties.canBlock)
		{
			// The feedback message appears only for targets that can block.
			ObjectPool.instance.GetObjectByComponent<BattleMessage>("BattleMessage").Show(BattleMessageType.Negative, "TOO_EARLY", _target.center);
		}
	}

	protected override void LateBonusTap()
	{
		base.LateBonusTap();
		if (_target.properties.canBlock)
		{
			ObjectPool.instance.GetObjectByComponent<BattleMessage>("BattleMessage").Show(BattleMessageType.Negative, "TOO_LATE", _target.center);
		}
	}

	protected override void Reset()
	{
		base.Reset();
		// The tap star is pooled here rather than at the end of Play, so it stays available until
		// the effect is reset.
		ObjectPool.PoolObject2(tapStar.gameObject);
		tapStar = null;
	}
}
