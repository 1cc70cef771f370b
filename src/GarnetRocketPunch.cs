/*
 * Runs a two-tap ranged attack. The caster plays an intro, then two aiming reticles appear one
 * after the other, and each one is frozen by an unpaused tap. Two pooled fists then fly to the
 * frozen reticle positions on a single HOTween sequence. Each fist's completion callback deals
 * direct damage and then starts a delayed elliptical splash. Init must run before Play because it
 * takes the reticles and fists from the pool and sizes the splash from the upgrade level. Reset
 * returns both reticles to the pool.
 */
using System.Collections;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using UnityEngine;

public class GarnetRocketPunch : ActionEffect
{
	public AudioClip attackSound;
	public AudioClip fireSound;
	public AudioClip bangSound;
	public float bangSoundDelay;
	/// <summary>
	/// Damage multiplier for a direct fist hit. Splash hits use splashDamageModifier instead.
	/// </summary>
	public float damageModifier = 1.5f;
	public float distanceThreshold = 5f;
	public float targetSpeed = 1f;
	public float splashRadius = 50f;
	public float splashDamageDelay = 0.5f;
	public float splashDamageModifier = 0.5f;
	/// <summary>
	/// Radius that the splash effect sprite has at scale 1. Both the effect's scale and the
	/// vertical squash of the splash area are divided by it.
	/// </summary>
	public float baseRadius = 59f;

	private int _upgradeLevel;
	private float _curSplashRadius;
	/// <summary>
	/// The first reticle, which is frozen by the first tap. It holds both the aim point
	/// (targetSprite) and the character under it (curTarget).
	/// </summary>
	private GarnetRocketPunchTarget punchTarget1;
	private GarnetRocketPunchTarget punchTarget2;
	private GarnetRocketFist frontFist;
	private GarnetRocketFist backFist;

	public override void Init (BattleCharacter caster, System.Collections.Generic.List<BattleCharacter> targets, BattleController battleController, IAction action)
	{
		base.Init (caster, targets, battleController, action);

		punchTarget1 = ObjectPool.instance.GetObjectByComponent<GarnetRocketPunchTarget> ("GarnetRocketPunchTarget", false);
		punchTarget2 = ObjectPool.instance.GetObjectByComponent<GarnetRocketPunchTarget> ("GarnetRocketPunchTarget", false);

		frontFist = ObjectPool.instance.GetObjectByComponent<GarnetRocketFist> ("Garnet_RocketFist_Front", false);
		backFist = ObjectPool.instance.GetObjectByComponent<GarnetRocketFist> ("Garnet_RocketFist_Back", false);

		_upgradeLevel = _caster.GetAbilityUpgradeLevel (_action);
		// Any upgrade level of 1 or more widens the splash by half. With the default 50, the
		// radius is 75 at level 1 and above.
		_curSplashRadius = _upgradeLevel >= 1 ? splashRadius * 1.5f : splashRadius;
	}
	
	public override IEnumerator Play ()
	{
		// The base coroutine is started alongside this one and is not awaited.
		StartCoroutine (base.Play ());

		_caster.animator.returnToDefault = false;
		_caster.animator.Play ("rocketPunch_intro");
		_caster.animator.AddToQueue ("rocketPunch_idle");
		// The handle is taken right after Play, so the loop waits for the intro only. The queued
		// idle keeps looping until the outro.
		AEAnimationTk2d anim = _caster.animator.currentAnim;

		while (anim.isPlaying) {
			yield return null;
		}

		// The first reticle starts 120 units from the room centre toward the enemy side and 26
		// units below it.
		punchTarget1.transform.position = GameController.instance.curRoom.transform.position + new Vector3 (_battleController.encounter.enemySide == Direction.East ? 120 : -120, -26, 0);
		punchTarget1.gameObject.SetActive (true);
		punchTarget1.Start ();
		
		GUILabelManager.instance.ShowHand(TutorialHandType.Tap, new Vector3(-50, 70, 0), GUICamera.instance.anchorLowerRight, TutorialHandDirection.Left, "UI", "GUI");
		
		// The yield comes before the check, so a click on the frame the loop starts is not
		// counted. Clicks made while paused are also ignored.
		while (true) {
			yield return null;

			if (!PauseManager.instance.isPaused && Input.GetMouseButtonDown (0)) {
				break;
			}
		}

		GUILabelManager.instance.RemoveHand();
		
		punchTarget1.Stop();

		yield return new WaitForSeconds (0.25f);

		// The second reticle starts wherever the first one was frozen.
		punchTarget2.transform.position = punchTarget1.transform.position;
		punchTarget2.gameObject.SetActive (true);
		punchTarget2.Start ();
		
		while (true) {
			yield return null;
			
			if (!PauseManager.instance.isPaused && Input.GetMouseButtonDown (0)) {
				break;
			}
		}
		
		punchTarget2.Stop();

		yield return new WaitForSeconds (0.75f);

		GFAudioManager.instance.PlayClip (attackSound);
		GFAudioManager.instance.PlayClip (fireSound);

		// The x offsets follow the facing through directionVector.x, so the fists start in front
		// of the caster on either side. The back fist starts 10 units further out and 3 units
		// higher.
		frontFist.transform.position = _caster.transform.position + new Vector3(_caster.direction.directionVector.x * 28f, 37f, 0);
		backFist.transform.position = _caster.transform.position + new Vector3(_caster.direction.directionVector.x * 38f, 40f, 0);
		frontFist.FlipH = backFist.FlipH = _caster.direction.direction == Direction.West;
		frontFist.gameObject.SetActive(true);
		backFist.gameObject.SetActive(true);

		_caster.animator.Play ("rocketPunch_outro");
		_caster.animator.returnToDefault = true;
		Sequence seq = new Sequence();

		float delay = 0;

		// The front fist starts at time 0 and the back fist 0.1 s later. Each flies for 0.25 s, so
		// the sequence lasts 0.35 s. The aim position and curTarget are both read now, when the
		// tween is built, so hiding the reticles below does not change where the fists land or
		// whom they hit.
		seq.Insert (0f, 
		            HOTween.To(frontFist.transform, 
		                       .25f, 
		                       new TweenParms()
		                       .Prop("position", punchTarget1.targetSprite.transform.position)
		                       .Ease(EaseType.EaseInCubic)
		                       .OnComplete(HitTarget, frontFist, punchTarget1.curTarget)
		                       )
        	);

		delay += 0.1f;

		seq.Insert (delay, 
		            HOTween.To(backFist.transform, 
		                       .25f, 
		                       new TweenParms()
		                       .Prop("position", punchTarget2.targetSprite.transform.position)
		                       .Ease(EaseType.EaseInCubic)
		                       .OnComplete(HitTarget, backFist, punchTarget2.curTarget)
		                       )
        	);

		punchTarget1.gameObject.SetActive (false);
		punchTarget2.gameObject.SetActive (false);

		if (seq.duration > 0) {
			seq.Play ();
			yield return StartCoroutine (seq.WaitForCompletion ());
		}

		// The bang plays after both fists have landed, delayed by bangSoundDelay.
		GFAudioManager.instance.PlayClip (bangSound, 1, false, bangSoundDelay);
		yield return new WaitForSeconds(2f);
	}

	/// <summary>
	/// OnComplete callback for each fist. parms arrive in the order they were passed to OnComplete:
	/// the fist first, then the target.
	/// </summary>
	void HitTarget(TweenEvent evt) {
		GarnetRocketFist fist = evt.parms[0] as GarnetRocketFist; 
		BattleCharacter target = evt.parms[1] as BattleCharacter;
		_battleController.StartCoroutine (fist.HideAndRemove ());
		
		tk2dSpriteAnimator explosion = ObjectPool.instance.GetObjectByComponent<tk2dSpriteAnimator> (
			"Garnet_RocketPunch_Explosion", false);
		// The scale is reset because a pooled explosion may still be at 2x from an earlier direct
		// hit.
		explosion.transform.localScale = Vector3.one;
		explosion.transform.position = fist.transform.position;
		explosion.gameObject.SetActive (true);
		explosion.PlayFromFrame (0);

		// With a null or already dead target, only the explosion and the splash happen. A living
		// target gets a 2x explosion and full direct damage.
		if (target != null && !target.stats.isDead) {
			explosion.transform.localScale = new Vector3(2f, 2f, 1f);
			HitTarget (_caster, target, damageModifier, false, false);

			if (target.stats.isDead) {
				target.MarkAsDead ();
			}
		}

		// The splash is centred where the fist landed. The direct target is passed in so the
		// splash skips it.
		StartCoroutine (AddSplashDamage(explosion.transform.position, target));
		
		GameCamera.instance.screenShaker.Shake(1f, new Vector3(4f, 4f, 0), true, 1f);
	}

	/// <summary>
	/// Waits 0.4 s, shows the splash effect, then waits splashDamageDelay before damaging enemies
	/// inside an ellipse. The ellipse's horizontal half-axis is _curSplashRadius, and its vertical
	/// one is that radius times 42/baseRadius.
	/// </summary>
	IEnumerator AddSplashDamage(Vector3 position, BattleCharacter target) {
		yield return new WaitForSeconds (0.4f);

		Transform splashEffect = ObjectPool.instance.GetObjectForType ("Amethyst_SonicBall_SplashFX", false, position, true).transform;

		// With radius 75 and baseRadius 59, the effect is scaled by about 1.27.
		splashEffect.localScale = new Vector3(_curSplashRadius / baseRadius, _curSplashRadius / baseRadius, 1);

		yield return new WaitForSeconds (splashDamageDelay);

		// Counting down keeps the lower indices valid if the enemy list shrinks during the pass.
		int start = _battleController.enemies.Count - 1;

		for (int i = start; i >= 0 ; i--) {
			
			BattleCharacter enemy = _battleController.enemies[i];

			Vector3 vector = position;
			// Works out the ellipse's edge point in the enemy's direction. For radius 75, an enemy
			// straight to the right has its edge at 75 units, and one straight above has its edge
			// at 75·42/59 ≈ 53.4 units. An enemy 60 units away is therefore hit to the side but
			// missed above.
			float dir = Mathf.Atan2(enemy.transform.position.y - position.y, enemy.transform.position.x - position.x);
			vector.x += Mathf.Round(_curSplashRadius * Mathf.Cos(dir));
			vector.y += Mathf.Round(_curSplashRadius * Mathf.Sin(dir)) * (42f / baseRadius);

			float distAt = Vector2.Distance(new Vector2(vector.x, vector.y), new Vector2(position.x, position.y));
			float distCur = Vector2.Distance(new Vector2(position.x, position.y), new Vector2(enemy.transform.position.x, enemy.transform.position.y));


			if (enemy != target && distCur <= distAt) {
				// Underground enemies are splashed only if they were among the action's chosen
				// targets.
				if (_targets.Contains(enemy) || !enemy.properties.isUnderground) {
					HitTarget (_caster, enemy, splashDamageModifier, false, false);
					
					tk2dSpriteAnimator explosion = ObjectPool.instance.GetObjectByComponent<tk2dSpriteAnimator> (
						"Garnet_RocketPunch_Explosion", false);
					explosion.transform.localScale = Vector3.one;
					explosion.transform.position = enemy.center;
					explosion.gameObject.SetActive (true);
					explosion.PlayFromFrame (0);
					
					if (enemy.stats.isDead) {
						enemy.MarkAsDead();
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Only the reticles are pooled here. The fist references are simply cleared.
	/// </summary>
	protected override void Reset ()
	{
		base.Reset ();

		ObjectPool.PoolObject2(punchTarget1.gameObject);
		punchTarget1 = null;
		
		ObjectPool.PoolObject2(punchTarget2.gameObject);
		punchTarget2 = null;

		frontFist = null;
		backFist = null;

	}
}
