/*
 * Makes the boss fire several projectiles in sequence. Init fetches launchCount pooled
 * projectiles, each a fish or a water ball with even odds, plus a tap star. Play raises the camera
 * and zooms out, then launches projectiles from the last index down to 0, each in its own
 * coroutine gathered in a CoroutineJoin. Each launch opens a defensive window over the last
 * DEFENSE_TIME of its flight. A blocked fish moves from projectiles into the whale's fishList,
 * while water balls and unblocked fish are hidden. Once every launch ends, the boss opens its
 * mouth if it holds fish, and the camera returns to where it started.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Holoville.HOTween;

//*****************************************************************
// Class BlueBossFishAttack:
// effect for blue boss's attack
//*****************************************************************
public class BlueBossFishAttack : ActionEffect
{
	public AudioClip fireSound;															// play sound when firing the projectile
	public AudioClip hitFishSound;														// play sound when hit is a fish
	public AudioClip hitBubbleSound;													// play sound when hit is a bubble
	public AudioClip deflectFishSound;													// play sound when the fish deflects
	public AudioClip openMouthSound;													// play sound when the boss opens its mouth
	public float damageModifier = 1f; 													// the damage modifier
	/// <summary>
	/// Sets both how many projectiles Init fetches and the starting index of the launch loop in
	/// Play.
	/// </summary>
	public int launchCount = 3;															// how many projectile to launch
	public float launchDelay;															// how long to wait before launching the next projectile

	private BlueBossBC whale;															// the character's instance
	/// <summary>
	/// Holds the projectiles this effect still owns. Reset pools whatever is left, and blocked fish
	/// are taken out of this list when the whale takes them.
	/// </summary>
	private List<BlueBossProjectile> projectiles; 										// the list of projectiles
	private TapStar tapStar;															// the tap star instance to display
	/// <summary>
	/// Set by each launch when its window opens and cleared by the early and late tap overrides.
	/// Because launches overlap, it holds whichever launch opened its window most recently.
	/// </summary>
	private BattleCharacter blockTarget = null;											// character currently blocking

	//=================================================================
	// Function Init(BattleCharacter caster, List<BattleCharacter> targets, BattleController battleController, Action action):
	// initialize the effect
	//=================================================================
	public override void Init(BattleCharacter caster, List<BattleCharacter> targets, BattleController battleController, IAction action)
	{
		base.Init(caster, targets, battleController, action);
		// Play reads fishList through this cast, so the caster must be a BlueBossBC.
		whale = _caster as BlueBossBC;
		projectiles = new List<BlueBossProjectile>();
		for (int a = 0; a < launchCount; a++)
		{
			// Random.value lies between 0 and 1, so each projectile is a fish or a water ball with
			// about even odds.
			projectiles.Add(ObjectPool.instance.GetObjectByComponent<BlueBossProjectile>(Random.value < 0.5f ? "BlueBossFish" : "BlueBossWaterBall"));
		}
		tapStar = ObjectPool.instance.GetObjectByComponent<TapStar>("Gui_Star_Tap");
		blockTarget = null;
	}

	//=================================================================
	// Function Play():
	// play the effect
	//=================================================================
	public override IEnumerator Play()
	{
		StartCoroutine(base.Play());

		// Launches go from the highest index down. With launchCount 3 and two targets, count
		// values 2, 1 and 0 pick targets 0, 1 and 0 through count % _targets.Count.
		int count = launchCount - 1;
		CoroutineJoin coroutineJoin = new CoroutineJoin();

		Vector3 cameraOrigin = GameCamera.instance.position;
		float zoomOrigin = GameCamera.instance.zoom;

		// The camera moves up 50 units and zooms to 0.8 over 1.6 s. Play waits only 0.8 s, so the
		// first launch starts halfway through this move.
		HOTween.To(GameCamera.instance, 1.6f, new TweenParms().Prop("position",
			cameraOrigin + new Vector3(0f, 50f, 0f)).Ease(EaseType.EaseInOutSine));

		HOTween.To(GameCamera.instance, 1.6f, new TweenParms().Prop("zoom",
			0.8f).Ease(EaseType.EaseInOutSine));

		yield return new WaitForSeconds(0.8f);

		while (count >= 0)
		{
			_caster.animator.Play("attackFish");

			BlueBossProjectile projectile = projectiles[count];

			projectile.transform.position = _caster.transform.position;
			projectile.gameObject.SetActive(true);
			projectile.direction.direction = _caster.direction.direction;
			// The projectile is registered for sorting, then removed on an unblocked hit, on a
			// water-ball hit, or in Reset.
			_battleController.sortManager.Add(projectile.sortable);

			// Time to hit is 15 frames before the flight plus lastFrame - 15 frames of flight.
			// This matches the tween in the launch coroutines when the clip is at frame 15 as the
			// flight starts.
			float timeToHit = (15 * projectile.animator.GetClipByName("launch").anim.frameDuration);
			timeToHit += projectile.animator.GetClipByName("launch").anim.frameDuration * (projectile.animator.GetClipByName("launch").anim.lastFrame - 15);

			GFAudioManager.instance.PlayClip(GameSettings.instance.starAppearSound, 1f, false, timeToHit + GameSettings.instance.starAppearStartOffset);

			switch (projectile.type)
			{
				case BlueBossProjectileType.Fish:
					// Launch coroutines run alongside this loop, which only waits for the caster's
					// clip and launchDelay before firing the next projectile.
					coroutineJoin.Add(LaunchFish(projectile, _targets[count % _targets.Count]), true, this);
					break;
				case BlueBossProjectileType.WaterBall:
					coroutineJoin.Add(LaunchWaterBall(projectile, _targets[count % _targets.Count]), true, this);
					break;
			}

			AEAnimationTk2d anim = _caster.animator.currentAnim;

			while (anim.isPlaying)
			{
				yield return null;
			}

			yield return new WaitForSeconds(launchDelay);

			count--;
		}

		// Waits until every launch coroutine has finished, so every hit and every blocked fish is
		// settled.
		yield return StartCoroutine(coroutineJoin.Wait());

		// fishList gains entries through AddFish when a fish is blocked.
		if (whale.fishList.Count > 0)
		{
			whale.SetState(BlueBossState.MouthOpen);
			_caster.animator.Play("mouthOpen");
			
			GFAudioManager.instance.PlayClip(openMouthSound, 1f, false, 0f);
		}

		// The 0.25 s delay plus 0.5 s duration means the return tweens finish after Play's final
		// 0.5 s wait ends.
		HOTween.To(GameCamera.instance, 0.5f, new TweenParms().Prop("position",
			cameraOrigin).Ease(EaseType.EaseOutSine).Delay(0.25f));

		HOTween.To(GameCamera.instance, 0.5f, new TweenParms().Prop("zoom",
			zoomOrigin).Ease(EaseType.EaseOutSine).Delay(0.25f));

		yield return new WaitForSeconds(0.5f);
	}

	//=================================================================
	// Function LaunchFish():
	// the fish launches towards the player
	//=================================================================
	private IEnumerator LaunchFish(BlueBossProjectile projectile, BattleCharacter target)
	{
		// Restarts the launch clip from frame 0, because the projectile comes from the pool.
		projectile.animator.PlayFromFrame("launch", 0);

		AEAnimationTk2d anim = projectile.animator.currentAnim;
		while (anim.currentFrame < 15)
		{
			yield return null;
		}

		GFAudioManager.instance.PlayClip(fireSound, 1f, false, 0f);
		// The flight lasts for the frames left in the launch clip, so it ends with the clip.
		Tweener tween = HOTween.To(projectile.transform, anim.frameDuration * (anim.lastFrame - anim.currentFrame), new TweenParms().Prop("position",
			target.transform.position).Ease(EaseType.Linear));
		float blockStartTime = tween.duration - DEFENSE_TIME;

		while (tween.position < blockStartTime)
		{
			yield return null;
		}

		float overflow = tween.position - blockStartTime;

		// For paralyzed targets no bonus check is started and no tap star is shown.
		if (!target.properties.isParalyzed)
		{
			blockTarget = target;
			StartBonusCheck(DEFENSE_TIME - overflow, true);

			if (checkForBonusTap)
			{
				tapStar.Show(target, DEFENSE_TIME - overflow, this, TapStarType.Defensive);
			}
		}

		yield return StartCoroutine(tween.WaitForCompletion());

		// HitTarget sets lastHitBlocked. It is read immediately after, in the same step, before
		// any other launch can run.
		HitTarget(_caster, target, damageModifier);

		if (lastHitBlocked)
		{
			GFAudioManager.instance.PlayClip(deflectFishSound, 1f, false, 0f);
			// Ownership moves to the whale: taking the fish out of projectiles keeps Reset from
			// pooling it. AddFish must come before the IndexOf below so the fish has a slot.
			projectiles.Remove(projectile);
			whale.AddFish(projectile);
			projectile.animator.Play("blocked", true);

			anim = projectile.animator.currentAnim;
			// Flies for 25 frames to the fishPositions entry that matches the fish's index in
			// fishList.
			tween = HOTween.To(projectile.transform, anim.frameDuration * 25, new TweenParms().Prop("position",
				whale.fishPositions[whale.fishList.IndexOf(projectile)].position).Ease(EaseType.Linear));

			yield return StartCoroutine(tween.WaitForCompletion());

			while (anim.isPlaying)
			{
				yield return null;
			}
		}
		else
		{
			GFAudioManager.instance.PlayClip(hitFishSound, 1f, false, 0f);
			ObjectPool.instance.GetObjectForType("BlueBoss_FishHit_ParticleSystem", false, target.center, true);
			projectile.gameObject.SetActive(false);
			_battleController.sortManager.Remove(projectile.sortable);

			// For DEFENSE_CANCEL_WINDOW_TIME seconds after an unblocked hit, each left click for a
			// target that can block shows TOO_LATE.
			float postBlockCount = DEFENSE_CANCEL_WINDOW_TIME;
			while (postBlockCount > 0)
			{
				if (Input.GetMouseButtonDown(0) && target.properties.canBlock)
				{
					ObjectPool.instance.GetObjectByComponent<BattleMessage>("BattleMessage").Show(BattleMessageType.Negative, "TOO_LATE", target.center);
				}

				postBlockCount -= Time.deltaTime;
				yield return null;
			}
		}
	}

	private IEnumerator LaunchWaterBall(BlueBossProjectile projectile, BattleCharacter target)
	{
		projectile.animator.PlayFromFrame("launch", 0);

		AEAnimationTk2d anim = projectile.animator.currentAnim;
		while (anim.currentFrame < 15)
		{
			yield return null;
		}

		GFAudioManager.instance.PlayClip(fireSound, 1f, false, 0f);
		Tweener tween = HOTween.To(projectile.transform, anim.frameDuration * (anim.lastFrame - anim.currentFrame), new TweenParms().Prop("position",
			target.transform.position).Ease(EaseType.Linear));
		float blockStartTime = tween.duration - DEFENSE_TIME;

		while (tween.position < blockStartTime)
		{
			yield return null;
		}

		float overflow = tween.position - blockStartTime;

		if (!target.properties.isParalyzed)
		{
			blockTarget = target;
			StartBonusCheck(DEFENSE_TIME - overflow, true);

			if (checkForBonusTap)
			{
				tapStar.Show(target, DEFENSE_TIME - overflow, this, TapStarType.Defensive);
			}
		}

		yield return StartCoroutine(tween.WaitForCompletion());

		HitTarget(_caster, target, damageModifier);

		// Unlike a fish, a water ball always splashes and is hidden, whether it was blocked or
		// not.
		ObjectPool.instance.GetObjectForType("BlueBossSplash", false, target.center, true).GetComponent<tk2dSpriteAnimator>().PlayFromFrame(0);
		GFAudioManager.instance.PlayClip(hitBubbleSound, 1f, false, 0f);
		projectile.gameObject.SetActive(false);
		_battleController.sortManager.Remove(projectile.sortable);

		// The late-tap window follows only unblocked hits.
		if (!lastHitBlocked)
		{
			float postBlockCount = DEFENSE_CANCEL_WINDOW_TIME;
			while (postBlockCount > 0)
			{
				if (Input.GetMouseButtonDown(0) && target.properties.canBlock)
				{
					ObjectPool.instance.GetObjectByComponent<BattleMessage>("BattleMessage").Show(BattleMessageType.Negative, "TOO_LATE", target.center);
				}

				postBlockCount -= Time.deltaTime;
				yield return null;
			}
		}
	}

	protected override void EarlyBonusTap()
	{
		base.EarlyBonusTap();
		if (blockTarget != null && blockTarget.properties.canBlock)
		{
			ObjectPool.instance.GetObjectByComponent<BattleMessage>("BattleMessage").Show(BattleMessageType.Negative, "TOO_EARLY", blockTarget.center);
		}
		// Cleared so that a later message needs a launch to set blockTarget again.
		blockTarget = null;
	}

	protected override void LateBonusTap()
	{
		base.LateBonusTap();
		if (blockTarget != null && blockTarget.properties.canBlock)
		{
			ObjectPool.instance.GetObjectByComponent<BattleMessage>("BattleMessage").Show(BattleMessageType.Negative, "TOO_LATE", blockTarget.center);
		}
		blockTarget = null;
	}

	//=================================================================
	// Function Reset():
	// reset variables, do not use constructor since it is recycled
	//=================================================================
	protected override void Reset()
	{
		base.Reset();

		// Pools the remaining projectiles from the end of the list. Blocked fish were already
		// moved to the whale.
		while (projectiles.Count > 0)
		{
			_battleController.sortManager.Remove(projectiles[projectiles.Count - 1].sortable);
			ObjectPool.PoolObject2(projectiles[projectiles.Count - 1].gameObject, false);
			projectiles.RemoveAt(projectiles.Count - 1);
		}

		ObjectPool.PoolObject2(tapStar.gameObject, false);
		tapStar = null;
	}
}
