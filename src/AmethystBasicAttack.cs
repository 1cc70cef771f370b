/*
 * Runs a chain of timed melee hits in which each well-timed tap extends the combo. Play hops
 * toward the targets and plays the current attack. OnEnterFrame, reading the attack settings
 * copied into fields, damages every target on the hit frame and opens a bonus window. A successful
 * tap queues the next filler attack, or the final one once the cap is near, while a missed window
 * or the final attack ends the chain and the caster jumps back. Reset returns the tap stars to the
 * pool and clears the chain state so the effect can run again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AmethystBasicAttack : ActionEffect
{
	public List<AudioClip> bonusStarSounds;
	public TimedAttack initialAttack;
	public List<TimedAttack> fillerAttacks;
	public TimedAttack finalAttack;
	public float hopDistance = 10.0f;
	/// <summary>
	/// Caps the chain. With maxAttacks 4, successful taps after attacks 1 and 2 queue fillers, and
	/// after attack 3 (since 3 &lt; 3 is false) the final attack becomes the fourth.
	/// </summary>
	public int maxAttacks;

	protected bool isFinalAttack;
	protected int hitFrame;
	protected float bonusTime;

	Shaker _cameraShaker;
	ScreenFlasher _screenFlasher;

	Vector3 _startPosition;

	List<TapStar> tapStars;

	int curNumAttacks;
	int curFillerAttackIndex;
	TimedAttack curAttack;
	AfterEffectAnimation anim;
	AudioClip animationSound;
	int animationSoundFrame;

	void Start()
	{
		_cameraShaker = GameCamera.instance.screenShaker;
		_screenFlasher = GameCamera.instance.screenFlasher;
	}

	public override void Init(BattleCharacter caster, List<BattleCharacter> targets, BattleController battleController, IAction action)
	{
		base.Init(caster, targets, battleController, action);
		// Keeps the animator on the attack clips between attacks; Play restores default playback
		// at the end.
		_caster.animator.returnToDefault = false;
		_startPosition = _caster.transform.position;

		// One pooled tap star per target, matched to _targets by index.
		tapStars = new List<TapStar>();
		int len = targets.Count;
		for (int i = 0; i < len; i++)
		{
			tapStars.Add(ObjectPool.instance.GetObjectByComponent<TapStar>("Gui_Star_Tap"));
		}
	}

	public override IEnumerator Play()
	{
		yield return _battleController.StartCoroutine(_caster.movement.JumpToTimed(_caster.direction.direction, hopDistance));
		curAttack = initialAttack;
		curFillerAttackIndex = 0;
		curNumAttacks = 0;
		while (curAttack != null)
		{
			++curNumAttacks;
			// The current attack's settings are copied into fields because OnEnterFrame reads them
			// from there.
			animationSound = curAttack.animationSound;
			animationSoundFrame = curAttack.animationSoundFrame;
			hitSound = curAttack.hitSound;
			hitFrame = curAttack.hitFrame;
			bonusTime = curAttack.bonusTime;
			_caster.animator.Play(curAttack.animationName);
			anim = _caster.animator.currentClip.anim;
			anim.OnEnterFrame += OnEnterFrame;
			if (animationSound != null && animationSoundFrame == 0)
			{
				GFAudioManager.instance.PlayClip(animationSound);
			}
			if (!isFinalAttack)
			{
				// The star-appear cue is timed to the hit frame plus an offset; for example, a
				// frameDuration of 1/30, hitFrame 12 and offset -0.1 give 0.3 s.
				float soundTime = anim.frameDuration * hitFrame + GameSettings.instance.starAppearStartOffsetOffense;
				while (anim.currentTime < soundTime)
				{
					yield return null;
				}
				GFAudioManager.instance.PlayClip(GameSettings.instance.starAppearSound);
			}
			// Waits for OnEnterFrame to open a bonus window or for the clip to end; the final
			// attack never opens one, so it goes to the else branch.
			while (!checkForBonusTap && anim.isPlaying)
			{
				yield return null;
			}
			if (checkForBonusTap)
			{
				int len = _targets.Count;
				for (int i = 0; i < len; i++)
				{
					tapStars[i].Show(_targets[i], bonusTime, this, TapStarType.Offensive);
				}
				while (checkForBonusTap && !isBonusTap)
				{
					yield return null;
				}
				if (isBonusTap)
				{
					if (bonusStarSounds.Count > 0)
					{
						// Later taps reuse the last clip once curNumAttacks exceeds the list; with
						// 2 clips, the third tap plays index min(2, 1) = 1.
						GFAudioManager.instance.PlayClip(bonusStarSounds[Mathf.Min(curNumAttacks - 1, bonusStarSounds.Count - 1)]);
					}
					if (curNumAttacks < maxAttacks - 1)
					{
						// Filler attacks cycle back to the first after the last one.
						curAttack = fillerAttacks[curFillerAttackIndex];
						++curFillerAttackIndex;
						if (curFillerAttackIndex >= fillerAttacks.Count)
						{
							curFillerAttackIndex = 0;
						}
					}
					else
					{
						curAttack = finalAttack;
						isFinalAttack = true;
					}
					while (anim.isPlaying)
					{
						yield return null;
					}
				}
				else
				{
					// A missed window ends the chain; targets at zero hit points are marked dead
					// from last to first, stopping if the battle is finished.
					curAttack = null;
					len = _targets.Count - 1;
					for (int i = len; i >= 0; --i)
					{
						if (_battleController.battleFinished)
						{
							break;
						}
						if (_targets[i].stats.hitPoints == 0)
						{
							_targets[i].MarkAsDead();
						}
					}
					while (anim.isPlaying)
					{
						yield return null;
					}
				}
			}
			else
			{
				curAttack = null;
				int len = _targets.Count - 1;
				for (int i = len; i >= 0; --i)
				{
					if (_battleController.battleFinished)
					{
						break;
					}
					if (_targets[i].stats.hitPoints == 0)
					{
						_targets[i].MarkAsDead();
					}
				}
			}
			anim.OnEnterFrame -= OnEnterFrame;
		}
		yield return _battleController.StartCoroutine(_caster.movement.JumpToTimed(_startPosition, false, true, 1f));
		_caster.animator.returnToDefault = true;
		_caster.animator.PlayDefault(true);
	}

	protected override void EarlyBonusTap()
	{
		base.EarlyBonusTap();
		Vector3 targetCenter = new Vector3();
		int len = _targets.Count;
		for (int i = 0; i < len; i++)
		{
			targetCenter += _targets[i].center;
		}
		// Messages appear at the average of the target centres.
		targetCenter /= len;
		ObjectPool.instance.GetObjectByComponent<BattleMessage>("BattleMessage").Show(BattleMessageType.Negative, "TOO_EARLY", targetCenter);
	}
	
	protected override void BonusTap()
	{
		base.BonusTap();
		Vector3 targetCenter = new Vector3();
		int len = _targets.Count;
		for (int i = 0; i < len; i++)
		{
			targetCenter += _targets[i].center;
		}
		targetCenter /= len;
		ObjectPool.instance.GetObjectByComponent<BattleMessage>("BattleMessage").Show(BattleMessageType.Positive, targetCenter);
	}
	
	protected override void LateBonusTap()
	{
		base.LateBonusTap();
		Vector3 targetCenter = new Vector3();
		int len = _targets.Count;
		for (int i = 0; i < len; i++)
		{
			targetCenter += _targets[i].center;
		}
		targetCenter /= len;
		ObjectPool.instance.GetObjectByComponent<BattleMessage>("BattleMessage").Show(BattleMessageType.Negative, "TOO_LATE", targetCenter);
	}
	protected virtual void OnEnterFrame(int frame)
	{
		if (frame == animationSoundFrame)
		{
			GFAudioManager.instance.PlayClip(animationSound);
		}

		// Every hit except the final one opens the next bonus window with the current attack's
		// bonusTime.
		if (frame == hitFrame)
		{
			// The hit uses the current attack's shake, and the final attack adds a 0.05 s white
			// flash at 75% alpha.
			_cameraShaker.Shake(curAttack.shakeTime, curAttack.shakeIntensity, true);
			if (isFinalAttack)
			{
				_screenFlasher.FlashScreen(0.05f, new Color(1f, 1f, 1f, 0.75f));
			}
			int len = _targets.Count;
			for (int i = 0; i < len; ++i)
			{
				// Damage is the attack's own modifier plus the caster's ability bonus for this
				// action.
				HitTarget(_caster, _targets[i], curAttack.damageModifier + _caster.GetAbilityDamageBonus(_action));
			}
			if (!isFinalAttack)
			{
				StartBonusCheck(curAttack.bonusTime);
			}
		}
	}

	protected override void Reset()
	{
		int len = tapStars.Count;
		for (int i = 0; i < len; ++i)
		{
			ObjectPool.PoolObject2(tapStars[i].gameObject, false);
		}
		tapStars = null;
		curNumAttacks = 0;
		curFillerAttackIndex = 0;
		curAttack = null;
		// Clearing isFinalAttack matters because Play's star cue and OnEnterFrame's bonus window
		// both depend on it for the next run.
		isFinalAttack = false;
		anim = null;
	}
}
