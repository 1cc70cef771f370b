using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PearlFBall : ActionEffect
{
	public float damageModifier = 1f;
	public int numShots = 3;
	public float shotDelay = 0.5f;
	public float shotSpeed = 500f;

	public AudioClip introSound;
	public AudioClip outroSound;
	public AudioClip chargeFireSound;
	public AudioClip enemyHitSound;
	public AudioClip voSound;

	private int _upgradeLevel;
	
	private PearlFBallTorso torso;
	private PearlFBallGUI gui;
	
	private Vector3 downPosition;
	private float downAngle;

	public override void Init(BattleCharacter caster, List<BattleCharacter> targets, BattleController battleController, IAction action)
	{
		base.Init(caster, targets, battleController, action);

		// prep torso
		torso = ObjectPool.instance.GetObjectByComponent<PearlFBallTorso>("PearlFBallTorso");
		
		// set initial position based on which direction the caster is going to be facing
		torso.transform.position = _caster.transform.position + new Vector3((_caster.animator.flipH ? -1 : 1) * -20.8f, 18.3f, 0);

		// set initial facing direction
		torso.flipped = _caster.animator.flipH;
		
		// Prep the GUI
		gui = ObjectPool.instance.GetObjectByComponent<PearlFBallGUI>("PearlFBallGUI");
		gui.transform.position = torso.transform.position;
		gui.flipped = _caster.animator.flipH;

		// set initial rotation based on the gui's rotation so the button is placed the same
		Vector3 rot = torso.transform.localRotation.eulerAngles;
		// The torso copies the gui's z rotation so the torso and the button start aligned.
		rot.z = gui.transform.localRotation.eulerAngles.z;
		torso.transform.localRotation = Quaternion.Euler(rot);

		_upgradeLevel = _caster.GetAbilityUpgradeLevel(_action);
	}
	
	public override IEnumerator Play()
	{
		// Set caster to be scripted
		StartCoroutine(gui.Show());
		_caster.animator.returnToDefault = false;
		
		// Play cast animation, show torso when the cast animation is done playing
		_caster.animator.Play("fball_intro");
		GFAudioManager.instance.PlayClip(introSound, 1f, false, 0f, 128, GFAudioManager.SFX_GROUP);
		
		AEAnimationTk2d anim = _caster.animator.currentAnim;
		while(anim.isPlaying)
		{
			yield return null;
		}
		
		// play on-loop animation for caster
		_caster.animator.Play("fball_idle");
		
		// show the torso
		torso.gameObject.SetActive(true);

		// wait til the gui is yanked down before firing shots.
		while(!gui.isDown)
		{
			yield return null;
		}
		
		GFAudioManager.instance.PlayClip(voSound, 1f, false, 0f, 128, GFAudioManager.SFX_GROUP);
		
		// Shots stop early once no enemies remain or the battle has finished.
		int shotCount = numShots;

		while(shotCount > 0)
		{
			yield return new WaitForSeconds(shotDelay);
			
			if (_battleController.enemies.Count == 0 || _battleController.battleFinished)
			{
				break;
			}
			
			// The shake before each shot decays by 1.025 per step and is stopped when the shot
			// fires.
			GameCamera.instance.screenShaker.StartShaking(new Vector3(0.25f, 0.25f, 0));	//Shake up a bit before firing
			GameCamera.instance.screenShaker.intensityDecay = 1.025f;
			torso.animator.GoToAndPlay(0);
			GFAudioManager.instance.PlayClip(chargeFireSound, 1f, false, 0f, 128, GFAudioManager.SFX_GROUP);
			
			// The spear leaves on frame 31 of the torso animation.
			while(torso.animator.currentFrame < 31)
			{
				yield return null;
			}
			
			GameCamera.instance.screenShaker.StopShake();
			
			// launch projectile
			PearlSpear projectile = ObjectPool.instance.GetObjectByComponent<PearlSpear>("PearlFBallProjectile");
			projectile.transform.position = torso.projectileSpawn.position;
			projectile.TargetHitSpear += HandleTargetHitSpear;
			projectile.Death += HandleDeath;
			Vector3 diff = projectile.transform.position - torso.staffBase.position;
			// The spear flies along the line from the staff base to the spawn point, so it follows
			// the torso's current aim.
			projectile.angle = Mathf.Atan2(diff.y, diff.x);
			projectile.speed = shotSpeed;
			// maxDistance is 500; HandleDeath returns the spear to the pool once it fires.
			projectile.maxDistance = 500;
			projectile.transform.localRotation = Quaternion.Euler(0, 0, projectile.angle * Mathf.Rad2Deg);
			projectile.gameObject.SetActive(true);
			projectile.checkForHits = true;

			// wait til animation is done
			while(torso.animator.isPlaying)
			{
				yield return null;
			}
			
			shotCount--;
		}
		
		StartCoroutine(gui.Hide());
		torso.gameObject.SetActive(false);
		
		// play the intro backwards as the outro
		AEClipTemplate clip = _caster.animator.GetClipByName("fball_intro");
		// The intro clip is played backwards as the outro, and the flag is reset afterwards
		// because the clip template is shared.
		clip.anim.PlayBackwards = true;
		_caster.animator.PlayFromFrame(clip.name, clip.anim.lastFrame);
		GFAudioManager.instance.PlayClip(outroSound, 1f, false, 0f, 128, GFAudioManager.SFX_GROUP);
		
		while(clip.anim.isPlaying)
		{
			yield return null;
		}
		
		clip.anim.PlayBackwards = false;
		
		_caster.animator.returnToDefault = true;
		_caster.animator.PlayDefault();
	}
	
	void HandleTargetHitSpear(BattleCharacter target, PearlSpear projectile)
	{
		// Hits on characters outside the action's targets are ignored.
		if (_targets.Contains(target))
		{
			Transform hit = ObjectPool.instance.GetObjectForType("Pearl_FBall_Hit_Particle System", false, projectile.transform.position, true).transform;
			hit.localRotation = Quaternion.Euler(0, target.direction.directionVector.x * -23, 0);
			
			HitTarget(_caster, target, damageModifier + _caster.GetAbilityDamageBonus(_action), false);
			if (_upgradeLevel >= 1)
			{
				// At upgrade level 1 or higher, each hit adds Burn for 4 turns.
				target.AddStatusEffect(typeof(Burn), 4);
			}
			
			GameCamera.instance.screenShaker.Shake(0.35f, new Vector3(2, 2, 0), false, 1f);	//Hard shake on impact
			
			GFAudioManager.instance.PlayClip(enemyHitSound, 1f, false, 0f, 128, GFAudioManager.SFX_GROUP);

			if (target.stats.isDead)
			{
				target.MarkAsDead();
			}
			
			// kill spear
			ObjectPool.PoolObject2(projectile.gameObject, false);
		}
	}
	
	void HandleDeath(PearlSpear projectile)
	{
		projectile.TargetHitSpear -= HandleTargetHitSpear;
		projectile.Death -= HandleDeath;
		ObjectPool.PoolObject2(projectile.gameObject, false);
	}
	
	protected override void Update()
	{
		base.Update();

		// while the gui is down, make the torso match its rotation
		if (gui.isDown)
		{
			Vector3 rot = torso.transform.localRotation.eulerAngles;
			rot.z = gui.transform.localRotation.eulerAngles.z;
			torso.transform.localRotation = Quaternion.Euler(rot);
		}
	}

	protected override void Reset()
	{
		base.Reset();

		ObjectPool.PoolObject2(torso.gameObject, false);
		torso = null;

		ObjectPool.PoolObject2(gui.gameObject, false);
		gui = null;
	}
}
