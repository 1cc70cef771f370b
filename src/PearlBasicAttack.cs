/*
 * Plays a melee combo against one target: the caster jumps in, and each successful offensive bonus
 * tap chains one more attack. The chain starts with initialAttack, cycles through fillerAttacks
 * and ends with finalAttack. Play drives the chain, while OnEnterFrame, subscribed to each clip,
 * handles the sound, the hit, the shake and the start of the bonus window. A missed tap, a final
 * attack or a target with ReflectDamage ends the chain, and then the caster jumps back.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PearlBasicAttack : ActionEffect
{
	public TimedAttack initialAttack;
	public List<TimedAttack> fillerAttacks;
	public TimedAttack finalAttack;
	/// <summary>
	/// Total attacks in a full chain. With maxAttacks 4, the order is initial, filler, filler,
	/// final.
	/// </summary>
	public int maxAttacks;
	
	public List<AudioClip> bonusStarSounds;
	
	private Shaker _cameraShaker;
	private ScreenFlasher _screenFlasher;
	private Vector3 _startPosition;
	private BattleCharacter _target;
	/// <summary>
	/// Counts attacks started in this Play; it picks the bonus sound and decides when the final
	/// attack comes.
	/// </summary>
	private int curNumAttacks;
	private int curFillerAttackIndex;
	private TimedAttack curAttack;
	private bool isFinalAttack;
	private AfterEffectAnimation anim;
	/// <summary>
	/// Set in OnEnterFrame when the target has ReflectDamage. It makes the caster play its hit
	/// reaction after the chain.
	/// </summary>
	private bool isInterrupted;
	
	private TapStar tapStar;

	//Cached attack data
	private AudioClip animationSound;
	/// <summary>
	/// Copied from curAttack at the start of each attack, because OnEnterFrame compares frames
	/// against these values.
	/// </summary>
	private int animationSoundFrame;
	private int hitFrame;
	private float bonusTime;
	
	void Start()
	{
		// Camera helpers are cached once, because OnEnterFrame uses them on every hit.
		_cameraShaker = GameCamera.instance.screenShaker;
		_screenFlasher = GameCamera.instance.screenFlasher;
	}
	
	public override void Init(BattleCharacter caster, List<BattleCharacter> targets, BattleController battleController, IAction action)
	{
		base.Init(caster, targets, battleController, action);

		// prep tap star
		tapStar = ObjectPool.instance.GetObjectForType("Gui_Star_Tap").GetComponent<TapStar>();
		
		isInterrupted = false;
		// Keeps the animator from switching to its default clip between chained attacks; it is
		// restored after the jump back.
		_caster.animator.returnToDefault = false;
		_startPosition = _caster.transform.position;
		_target = _targets[0];
	}
	
	public override IEnumerator Play()
	{
		StartCoroutine(base.Play());
		
		_battleController.StartCoroutine(_actionCamera.In());

		//Move in
		yield return StartCoroutine(_caster.movement.JumpToTimed(_target.frontPosition, true, true, 1f));

		curAttack = initialAttack;
		curFillerAttackIndex = 0;
		curNumAttacks = 0;

		//Attack loop
		while (curAttack != null)
		{
			curNumAttacks++;

			//Cache attack data - so we can change it later if needs be
			animationSound = curAttack.animationSound;
			animationSoundFrame = curAttack.animationSoundFrame;
			// hitSound is an inherited field, so it is overwritten for each attack before
			// HitTarget uses it.
			hitSound = curAttack.hitSound;
			hitFrame = curAttack.hitFrame;
			bonusTime = curAttack.bonusTime;

			_caster.animator.Play(curAttack.animationName);
			anim = _caster.animator.currentClip.anim;
			// Subscribed for each attack and removed at the end of each loop pass, so handlers
			// never stack on a reused clip.
			anim.OnEnterFrame += OnEnterFrame;
			
			if (animationSound != null && animationSoundFrame == 0)
			{
				GFAudioManager.instance.PlayClip(animationSound, 1f, false, 0f, 128, GFAudioManager.SFX_GROUP);
			}
			
			if (!isFinalAttack)
			{
				// The star-appear sound plays when the clip reaches the hit frame's time plus an
				// offset; the final attack gets none.
				float soundTime = (anim.frameDuration * hitFrame) + GameSettings.instance.starAppearStartOffsetOffense;
				while (anim.currentTime < soundTime)
				{
					yield return null;
				}
				
				GFAudioManager.instance.PlayClip(GameSettings.instance.starAppearSound, 1f, false, 0f, 128, GFAudioManager.SFX_GROUP);
			}
			
			// Waits until OnEnterFrame opens a bonus window at the hit frame, or until the clip
			// ends without one.
			while (!checkForBonusTap && anim.isPlaying)
				yield return null;

			if (checkForBonusTap)
			{
				tapStar.Show(_target, bonusTime, this, TapStarType.Offensive);

				// Stays until a correct tap lands or the window closes.
				while (checkForBonusTap && !isBonusTap)
					yield return null;

				if (isBonusTap && !isFinalAttack)
				{
					if (bonusStarSounds.Count > 0)
					{
						// The sound index follows the attack count and is clamped at the last
						// sound. With 3 sounds, the fifth attack uses index 2.
						GFAudioManager.instance.PlayClip(bonusStarSounds[Mathf.Min(curNumAttacks - 1, bonusStarSounds.Count - 1)], 1f, false, 0f, 128, GFAudioManager.SFX_GROUP);
					}
					
					// curNumAttacks below maxAttacks - 1 chains a filler; otherwise the next
					// attack is the final one.
					if (curNumAttacks < maxAttacks - 1)
					{
						curAttack = fillerAttacks[curFillerAttackIndex];
						curFillerAttackIndex++;

						// Wraps around, so fillers repeat in order when the chain is longer than
						// the filler list.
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
				else // did not bonus tap successfully
				{
					// A missed tap, or any tap on the final attack, ends the chain after this
					// clip.
					curAttack = null;

					if (_target.stats.isDead)
					{
						_target.MarkAsDead();
					}
					
					while (anim.isPlaying)
					{
						yield return null;
					}
				}
			}
			else
			{
				// No window opened, as happens when a reflected hit returned before
				// StartBonusCheck, so the chain ends here.
				curAttack = null;

				if (_target.stats.isDead)
				{
					_target.MarkAsDead();
				}
				
				if (isInterrupted)
				{
					// The caster plays its hit reaction and waits for it before the camera pulls
					// out.
					_caster.PlayHit();
					yield return StartCoroutine(_caster.WaitForCurrentSequence());
				}
			}
			
			anim.OnEnterFrame -= OnEnterFrame;
		}
		
		_battleController.StartCoroutine(_actionCamera.Out());

        yield return StartCoroutine(_caster.movement.JumpToTimed(_startPosition, false, true, 1f));
		
        _caster.animator.returnToDefault = true;
        _caster.animator.PlayDefault();
	}

	protected override void EarlyBonusTap()
	{
		base.EarlyBonusTap();

		ObjectPool.instance.GetObjectByComponent<BattleMessage>("BattleMessage").Show(BattleMessageType.Negative, "TOO_EARLY", _target.center);
	}
	
	protected override void BonusTap()
	{
		base.BonusTap();

		ObjectPool.instance.GetObjectByComponent<BattleMessage>("BattleMessage").Show(BattleMessageType.Positive, _target.center);
	}
	
	protected override void LateBonusTap()
	{
		base.LateBonusTap();
		
		ObjectPool.instance.GetObjectByComponent<BattleMessage>("BattleMessage").Show(BattleMessageType.Negative, "TOO_LATE", _target.center);
		
	}
	
	protected void OnEnterFrame(int frame)
	{
		if (frame == animationSoundFrame)
		{
			GFAudioManager.instance.PlayClip(animationSound, 1f, false, 0f, 128, GFAudioManager.SFX_GROUP);
		}


		// Every hit deals curAttack's modifier plus the ability damage bonus and shakes the
		// camera.
		if (frame == hitFrame)
		{
			HitTarget(_caster, _target, curAttack.damageModifier + _caster.GetAbilityDamageBonus(_action));
			_cameraShaker.Shake(curAttack.shakeTime, curAttack.shakeIntensity, true, 1f);
			if (isFinalAttack)
			{
				_screenFlasher.FlashScreen(0.05f, new Color(1f, 1f, 1f, 0.75f), false);
			}
			else
			{
				//If the target reflects damage, this attack gets interrupted
				if (_target.GetComponent<ReflectDamage>() != null)
				{
					// Returning here skips StartBonusCheck, so no bonus window opens and Play ends
					// the chain.
					isInterrupted = true;
					return;
				}
			}
			// Opens the offensive bonus window after every hit, including the final one.
			StartBonusCheck(curAttack.bonusTime);
		}
	}
	
	/// <summary>
	/// Returns the pooled tap star and clears the chain state, so the next Play starts from
	/// initialAttack with isFinalAttack false.
	/// </summary>
	protected override void Reset()
	{
		ObjectPool.PoolObject2(tapStar.gameObject, false);
		tapStar = null;

		curNumAttacks = 0;
		curFillerAttackIndex = 0;
		curAttack = null;
		isFinalAttack = false;

		anim = null;
	}
}
