/*
 * Runs a timing-meter attack. A pooled meter loops its idle animation until an unpaused tap, which
 * Update turns into clearing waitForTap. The frame the meter stops on picks a level: 2 for the
 * sweet spot, 0 for a miss, 1 otherwise. At level 1 or 2, the caster smashes a line of effects
 * along the ground toward the first target. The last smash breaks a shield, knocks up a buried
 * enemy or hits the target normally, and it always lowers the target's defence. Only level 2 also
 * deals damage.
 */
using System.Collections;
using UnityEngine;

public class GarnetShieldBreaker : ActionEffect
{
	public GameObject meterPrefab;
	public float defenseModifier = -0.5f;
	public float damageModifier = 1f;
	/// <summary>
	/// Base number of turns DefenseDown lasts. The caster's ability duration bonus is added to it.
	/// </summary>
	public int numTurns = 3;
	public AudioClip appearSound;
	public AudioClip idleSound;
	public AudioClip hitGoodSound;
	public AudioClip hitGreatSound;
	public AudioClip missSound;
	public AudioClip impactSound;
	/// <summary>
	/// Frame of the shield_break animation at which the impact sound, camera shake and smashes
	/// start.
	/// </summary>
	public int impactFrame = 22;
	public float smashFrameDelay = 2f;
	public float smashDelay = 0.25f;
	public Vector2 shakeIntensity = new Vector2(8, 8);
	public float shakeDecay = 0.99f;
	public float shakeDuration = 3;

	private BattleCharacter target;
	private ShieldBreakerMeter meter;
	private AfterEffectAnimation anim;
	private Shaker cameraShaker;
	private bool waitForTap;
	
	public override void Init (BattleCharacter caster, System.Collections.Generic.List<BattleCharacter> targets, BattleController battleController, IAction action)
	{
		base.Init (caster, targets, battleController, action);

		// The shaker is looked up only once and then reused on later calls to Init.
		if(cameraShaker == null) {
			cameraShaker = Camera.main.GetComponent<Shaker> ();
		}

		_caster.animator.returnToDefault = false;
	}
	
	public override IEnumerator Play ()
	{
		target = _targets [0];

		meter = ObjectPool.instance.GetObjectForType (meterPrefab.name, false, _caster.transform.position, true).GetComponent<ShieldBreakerMeter>();
		meter.animator.flipH = _caster.direction.direction == Direction.West;
		
		meter.animator.Play ("intro", true);

		GFAudioManager.instance.PlayClip(appearSound);

		anim = meter.animator.currentAnim;

		while (anim.isPlaying) {
			yield return null;	
		}
		
		meter.animator.Play ("idle", true);

		anim = meter.animator.currentAnim;

		// The idle sound loops under the id "meterIdle" so it can be stopped once the tap lands.
		GFAudioManager.instance.PlayClip(idleSound, "meterIdle", 1, true);

		waitForTap = true;

		while (waitForTap) {
			yield return null;
		}

		anim.Stop ();
		GFAudioManager.instance.StopById ("meterIdle");

		int meterLevel = 0;

		// The sweet spot is checked first, so a frame listed in both lists counts as great.
		if (meter.sweetSpotFrames.Contains (anim.currentFrame)) {
			meterLevel = 2;
			GFAudioManager.instance.PlayClip(hitGreatSound);

			yield return StartCoroutine(meter.PlayFlash ());
		} else if (meter.missFrames.Contains (anim.currentFrame)) {
			meterLevel = 0;
			GFAudioManager.instance.PlayClip(missSound);

			yield return new WaitForSeconds(0.25f);
		} else {
			meterLevel = 1;
			GFAudioManager.instance.PlayClip(hitGoodSound);

			yield return new WaitForSeconds(0.3f);
		}

		yield return StartCoroutine(meter.Remove());

		ObjectPool.PoolObject2 (meter.gameObject);

		// A miss skips the whole attack and just restores the caster's default animation.
		if (meterLevel > 0) {
			_caster.animator.Play ("shield_break");

			anim = _caster.animator.currentAnim;

			while (anim.currentFrame < impactFrame) {
				yield return null;
			}

			GFAudioManager.instance.PlayClip (impactSound);

			// The shake scales with the level. The default 8 gives 8 at level 1 and 16 at level 2.
			cameraShaker.positionIntensity.x = shakeIntensity.x * meterLevel;
			cameraShaker.positionIntensity.y = shakeIntensity.y * meterLevel;
			cameraShaker.intensityDecay = shakeDecay;
			cameraShaker.Shake(shakeDuration);

			string effectName = meterLevel == 2 ? "shield_break_fx_2" : "shield_break_fx_1";
			string hitClipName = meterLevel == 2 ? "shield_break_fx_4" : "shield_break_fx_3";
			float smashSpacing = meterLevel == 2 ? 48f : 36f;

			Vector3 smashPosition = _caster.frontPosition;
			float distance = Vector3.Distance(smashPosition, target.transform.position);
			Vector3 smashPositionIncrement = new Vector3 ();
			// Each increment is a step of length smashSpacing along the line from the caster's
			// front to the target.
			smashPositionIncrement.x = (target.transform.position.x - smashPosition.x) * (smashSpacing / distance);
			smashPositionIncrement.y = (target.transform.position.y - smashPosition.y) * (smashSpacing / distance);
			// Example: a distance of 200 gives round(200/48) = 4 smashes at level 2, and
			// round(200/36) = 6 at level 1. If the distance is under half the spacing, the count
			// is 0 and the loop, including the hit on the target, does not run.
			int smashCount = Mathf.RoundToInt (distance / smashSpacing);

			for (int i = 0; i < smashCount; i++) {
				ShieldBreakerFX smashObject = ObjectPool.instance.GetObjectByComponent<ShieldBreakerFX>("ShieldBreakerFX", true);
				
				smashObject.transform.position = smashPosition;
				smashObject.sprite.FlipX = _caster.direction.direction == Direction.West;
				smashObject.animator.PlayFromFrame(effectName, 0);
				smashObject.sortable.sortingOrder = _caster.animator.sortingOrder;
				smashObject.selfDestruct.SetTime(smashObject.animator.CurrentClip.frames.Length / smashObject.animator.CurrentClip.fps);

				if(i == smashCount - 1) {
					
					smashObject = ObjectPool.instance.GetObjectByComponent<ShieldBreakerFX>("ShieldBreakerFX", true);
					smashObject.transform.position = target.center + new Vector3(-88, 122);
					smashObject.sprite.FlipX = false;
					smashObject.animator.PlayFromFrame(hitClipName, 0);
					smashObject.sortable.sortingOrder = target.animator.sortingOrder + 1;
					smashObject.selfDestruct.SetTime(smashObject.animator.CurrentClip.frames.Length / smashObject.animator.CurrentClip.fps);

					// as gives null for other types, and Unity's object-to-bool conversion turns
					// that null into false.
					if(target as ShieldedBC && (target as ShieldedBC).isShielded) {
						(target as ShieldedBC).PlayShieldBreak();
					}
					else if (target as BuriedBC && (target as BuriedBC).properties.isUnderground) {
						(target as BuriedBC).PlayKnockUp();
					} else {
						HitTargetEnemy(target);
					}

					// The defence drop is applied on every hit that reaches this point, whatever
					// path the line above took.
					target.AddStatusEffect(typeof(DefenseDown), numTurns + _caster.GetAbilityDurationBonus(_action), string.Empty);

					if(meterLevel == 2) {
						DoDamage(_caster, target, damageModifier + _caster.GetAbilityDamageBonus(_action));

						if (target.stats.isDead) {
							target.MarkAsDead();
						}
					}

					yield return new WaitForSeconds(0.25f);

					_caster.animator.PlayDefault();

				} else {
					
					// Spaces the smashes by smashFrameDelay frames of the effect clip. For
					// example, 2 frames at 30 fps is about 0.067 s.
					yield return new WaitForSeconds(smashFrameDelay / smashObject.animator.CurrentClip.fps);
					smashPosition.x += smashPositionIncrement.x;
					smashPosition.y += smashPositionIncrement.y;
					
				}
			}
			
			// The attack does not end until the camera shake has finished.
			while(cameraShaker.isShaking) {
				yield return null;
			}
		}

		_caster.animator.returnToDefault = true;
		_caster.animator.PlayDefault ();
	}

	protected override void Update ()
	{
		base.Update ();

		if (PauseManager.instance.isPaused)
						return;

		// This is the only place waitForTap is cleared, which is what ends the wait loop in Play.
		if (waitForTap && Input.GetMouseButtonDown (0)) {
			waitForTap = false;
		}
	}
	
	/// <summary>
	/// Clears the target and any pending tap wait.
	/// </summary>
	protected override void Reset ()
	{
		target = null;
		waitForTap = false;
	}
}
