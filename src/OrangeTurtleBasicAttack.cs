/*
 * Plays a ranged attack: the caster's animation launches a pooled projectile at frame 23, and a
 * speed-based tween moves it to the target's center. A defensive tap-star window is timed to close
 * when the projectile arrives. On arrival it spawns an impact effect and hits the target, and
 * DefenseDown may follow. Init takes the projectile, tap star and target marker from the pool, and
 * Reset returns them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;

public class OrangeTurtleBasicAttack : ActionEffect
{
	public GameObject projectilePrefab;
	public GameObject projectileFXPrefab;

	public float damageModifier = 1f;
	public float defenseDownChance = 1f;
	public float defenseModifier = -0.5f;
	public bool defenseDownBlockable = true;
	public int numTurns = 3;
	public float projectileSpeed = 400;

	public AudioClip attackSound;
	public float attackSoundDelay = 0.4f;

	/// <summary>
	/// Play reads isShielded from this cast, so the caster must be a ShieldedBC.
	/// </summary>
	private ShieldedBC _shieldedBC;
	private BattleCharacter _target;
	private SortableTk2dSprite projectile;
	private TapStar tapStar;
	private ProjectileTarget projectileTarget;

	public override void Init(BattleCharacter caster, List<BattleCharacter> targets, BattleController battleController, IAction action)
	{
		base.Init(caster, targets, battleController, action);
		
		_shieldedBC = _caster as ShieldedBC;
		
		_target = _targets[0];
		
		// prep projectile
		projectile = ObjectPool.instance.GetObjectByComponent<SortableTk2dSprite>(projectilePrefab.name);
		// Spawns 115 units ahead along the facing direction, scaled by the animator's x scale, so
		// flipped sprites spawn on the correct side.
		projectile.transform.position = _caster.transform.position + new Vector3(_caster.direction.directionVector.x * 115 * _caster.animator.transform.localScale.x, 0, 0);
		projectile.transform.localScale = _caster.animator.transform.localScale;
		projectile.gameObject.SetActive(false);

		// prep tap star
		tapStar = ObjectPool.instance.GetObjectByComponent<TapStar>("Gui_Star_Tap");

		// prep projectile target
		projectileTarget = ObjectPool.instance.GetObjectByComponent<ProjectileTarget>("Projectile_Target");
	}

	public override IEnumerator Play()
	{
		// estimate the time to hit and show the star about that time
		float timeToHit = 23 * _caster.animator.GetClipByName(_shieldedBC.isShielded? "attack_shield": "attack").anim.frameDuration;
		// Adds flight time as distance over speed. For example, 200 units at a speed of 400 adds
		// 0.5s, which the star-appear sound delay then uses.
		timeToHit += (Vector3.Distance(projectile.transform.position, _target.center - new Vector3(0, projectile.sprite.transform.localPosition.y, 0)) / projectileSpeed);
		GFAudioManager.instance.PlayClip(GameSettings.instance.starAppearSound, 1f, false, timeToHit + GameSettings.instance.starAppearStartOffset, 128, GFAudioManager.SFX_GROUP);
		
		// show target
		projectileTarget.transform.position = _target.transform.position;
		projectileTarget.Show();

		// play attack animation
		_caster.animator.Play(_shieldedBC.isShielded ? "attack_shield" : "attack");
		AEAnimationTk2d anim = _caster.animator.currentAnim;
		
		GFAudioManager.instance.PlayClip(attackSound, 1f, false, attackSoundDelay, 128, GFAudioManager.SFX_GROUP);
		
		// wait a set time before launching the projectile
		while (anim.currentFrame < 23)
		{
			yield return null;
		}

		// rotate the projectile to face the target before it launched
		Vector3 targetCenter = _target.center;
		// Aims the sprite from its current world position to the target center, converting radians
		// to the z rotation in degrees.
		float angle = Mathf.Atan2(targetCenter.y - projectile.sprite.transform.position.y, targetCenter.x - projectile.sprite.transform.position.x);
		projectile.sprite.transform.localRotation = Quaternion.Euler(0, 0, angle * Mathf.Rad2Deg);
		
		// set sorting
		projectile.sortingOrder = _caster.animator.sortingOrder;
		
		// launch projectile
		projectile.gameObject.SetActive(true);
		// Joins the battle's sort list so it is depth-sorted; Reset removes it again.
		_battleController.sortManager.sortList.Add(projectile);
		
		// SpeedBased makes the tween length equal to distance / projectileSpeed, which matches the
		// estimate used for the star timing above.
		Tweener tween = HOTween.To(projectile.transform, projectileSpeed, new TweenParms().Prop("position", _target.center - new Vector3(0, projectile.sprite.transform.localPosition.y, 0)).SpeedBased());
		
		// do bonus hit
		float distance = Vector3.Distance(projectile.transform.position, _target.center - new Vector3(0, projectile.sprite.transform.localPosition.y, 0));
		// For a very short flight this value is negative, so the wait loop ends at once and the
		// overflow shrinks the window.
		float blockStartTime = (distance / projectileSpeed) - ActionEffect.DEFENSE_TIME;
		while (tween.elapsed < blockStartTime)
		{
			yield return null;
		}
		
		// Time already past the window start is subtracted, so the window still closes on arrival.
		float overflow = tween.elapsed - blockStartTime;
		StartBonusCheck(ActionEffect.DEFENSE_TIME - overflow, true);
		
		if (checkForBonusTap)
		{
			tapStar.Show(_target, ActionEffect.DEFENSE_TIME - overflow, this, TapStarType.Defensive);
		}
		
		yield return StartCoroutine(tween.WaitForCompletion());
		projectile.gameObject.SetActive(false);

		Transform projectileFX = ObjectPool.instance.GetObjectForType(projectileFXPrefab.name).transform;
		projectileFX.position = _target.center;
		// The impact effect is turned to a yaw of 120 when the caster faces East, and 210
		// otherwise.
		projectileFX.rotation = Quaternion.Euler(0, _caster.direction.direction == Direction.East ? (0 + 120) : (180 + 30), -90);
		projectileFX.gameObject.SetActive(true);

		HitTarget(_caster, _target, damageModifier, true, true);

		projectileTarget.Hide();

		// if the effect hit, see if the unit needs the target effect
		if (Random.value <= defenseDownChance)
		{
			// When defenseDownBlockable is false, DefenseDown applies even if the hit was blocked.
			if (!defenseDownBlockable || !lastHitBlocked)
			{
				_target.AddStatusEffect(typeof(DefenseDown), numTurns);
			}
		}
		
		yield return new WaitForSeconds(0.5f); // hold for half a second
	}

	protected override void Reset()
	{
		base.Reset();
		
		// The projectile must leave the sort list before it is pooled.
		_battleController.sortManager.sortList.Remove(projectile);
		ObjectPool.PoolObject2(projectile.gameObject, false);
		projectile = null;

		ObjectPool.PoolObject2(tapStar.gameObject, false);
		tapStar = null;
	}
}
