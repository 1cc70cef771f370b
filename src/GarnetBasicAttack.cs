/*
 * Runs Garnet's melee combo. Play jumps to the target and runs a chain of TimedAttack steps: the
 * initial attack, then filler attacks cycled in order, then the final attack. Each offensive tap
 * that lands continues the chain. OnEnterFrame, hooked to each step's clip, plays the step's sound
 * and, on the hit frame, deals damage and starts the bonus check that Play waits on. A missed tap,
 * or a ReflectDamage component on the target during a non-final step, ends the chain, after which
 * Garnet jumps back and restores her facing.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GarnetBasicAttack : ActionEffect {
	// Custom Types
	[System.Serializable]
	public class TimedAttack {
		public string animationName;
		public AudioClip animationSound;
		public int animationSoundFrame = 0;
		public int hitFrame = 2;
		public AudioClip hitSound;
		public float bonusTime = 1f;
		public float damageModifier = 0f;
		public float shakeTime = 0f;
		public Vector3 shakeIntensity = Vector3.zero;
	}
	
	// Unity Editor
	public TimedAttack initialAttack;
	public List<TimedAttack> fillerAttacks;
	public TimedAttack finalAttack;
	/// <summary>
	/// The chain length including the initial and final attacks, reached only if every tap lands.
	/// </summary>
	public int maxAttacks;
	public List<AudioClip> bonusStarSounds;
	public List<AudioClip> voSounds;
	
	private Shaker _cameraShaker;
	private ScreenFlasher _screenFlasher;
	private BattleCharacter _target;
	private Vector3 _startPosition;
	private Direction _startDirection;
	
	private TapStar tapStar;
	private int curNumAttacks;
	private int curFillerAttackIndex;
	private TimedAttack curAttack;
	protected bool isFinalAttack;
	private AfterEffectAnimation anim;
	private bool isInterrupted;
	
	/// <summary>
	/// Copies of the current step's fields, installed by Play and read by OnEnterFrame.
	/// </summary>
	protected AudioClip animationSound;
	protected int animationSoundFrame;
	protected int hitFrame;
	protected float bonusTime;
	
	/// <summary>
	/// Caches the camera's shaker and flasher that OnEnterFrame uses on every hit.
	/// </summary>
	void Start() {
		_cameraShaker = GameCamera.instance.screenShaker;
		_screenFlasher = GameCamera.instance.screenFlasher;
	}
	
	public override void Init(BattleCharacter caster, List<BattleCharacter> targets, BattleController battleController, IAction action) {
		base.Init(caster, targets, battleController, action);
		
		_target = _targets[0];

		tapStar = ObjectPool.instance.GetObjectForType("Gui_Star_Tap", false).GetComponent<TapStar>();
		// Cleared on every Init because Reset does not clear it.
		isInterrupted = false;
		
		// HACK: Having to set this to false, probably because of Dust Devil
		caster.animator.returnToDefault = false;
	}
	
	public override IEnumerator Play() {
		// Record positions to allow for returning
		_startPosition = _caster.transform.position;
		_startDirection = _caster.direction.direction;
		
		// Move towards the target
		_battleController.StartCoroutine(_actionCamera.In());
		if (voSounds.Count > 0) GFAudioManager.instance.PlayClip(voSounds[Random.Range(0, voSounds.Count)], 1f, false, 0);
		// Waits for the jump to finish before the first attack starts.
		yield return _battleController.StartCoroutine(_caster.movement.JumpToTimed(_target.frontPosition, true, true, 1f));
		
		// Attack the target
		curAttack = initialAttack;
		curFillerAttackIndex = 0;
		curNumAttacks = 0;
		while (curAttack != null) {
			// Install the current attack's properties
			curNumAttacks++;
			animationSound = curAttack.animationSound;
			animationSoundFrame = curAttack.animationSoundFrame;
			// hitSound is a base-class field, replaced by each step's own sound.
			hitSound = curAttack.hitSound;
			hitFrame = curAttack.hitFrame;
			bonusTime = curAttack.bonusTime;
			
			// Play the appropriate attacking animation
			_caster.animator.Play(curAttack.animationName);
			anim = _caster.animator.currentClip.anim;
			// Subscribed per step and removed at the end of the pass, so a reused clip never calls
			// OnEnterFrame twice.
			anim.OnEnterFrame += OnEnterFrame;
			// A frame-0 sound is started here as the clip begins; other frames are handled in
			// OnEnterFrame.
			if (animationSound != null && animationSoundFrame == 0) GFAudioManager.instance.PlayClip(animationSound, 1f, false, 0);
			
			if (!isFinalAttack) {
				// The star sound leads the hit by the offense offset. With frameDuration 0.05,
				// hitFrame 2 and an offset of 0.1, it plays at 0.2 s.
				float soundTime = anim.frameDuration * hitFrame + GameSettings.instance.starAppearStartOffsetOffense;
				while (anim.currentTime < soundTime) {
					yield return null;
				}
				
				GFAudioManager.instance.PlayClip(GameSettings.instance.starAppearSound, 1f, false, 0);
			}
			
			// Wait until attack hits
			while (!checkForBonusTap && anim.isPlaying) {
				yield return null;
			}
			
			if (checkForBonusTap) {
				// Check for bonus tap
				tapStar.Show(_target, bonusTime, this, TapStarType.Offensive);
				// Waits until the tap lands or the window closes.
				while (checkForBonusTap && !isBonusTap) {
					yield return null;
				}
				
				if (isBonusTap) {
					// The index is clamped to the last sound. The fifth attack with three sounds
					// uses index 2.
					if (bonusStarSounds.Count > 0) GFAudioManager.instance.PlayClip(bonusStarSounds[Mathf.Min(curNumAttacks - 1, bonusStarSounds.Count - 1)], 1f, false, 0);
					
					// Select next attack
					if (curNumAttacks < maxAttacks - 1) {	// Dev Note: -1 here because we just finished an attack (the final attack)
						curAttack = fillerAttacks[curFillerAttackIndex];
						curFillerAttackIndex++;
						// Filler attacks wrap around, so fillerAttacks must be non-empty whenever
						// a filler step is reached.
						if (curFillerAttackIndex >= fillerAttacks.Count) {
							curFillerAttackIndex = 0;
						}
					} else if (!isFinalAttack) {
						curAttack = finalAttack;
						isFinalAttack = true;
					} else {
						curAttack = null;
					}
					
					// Wait until attack hits
					while (anim.isPlaying) {
						yield return null;
					}
				} else {
					// A missed tap ends the chain after this step.
					curAttack = null;
					if (_target.stats.isDead) {
						_target.MarkAsDead();
					}
					
					// Wait until attack hits
					while (anim.isPlaying) {
						yield return null;
					}
				}
			} else {
				// No bonus check was started, either because the counter stopped it or the clip
				// ended, so the chain ends here.
				curAttack = null;
				if (_target.stats.isDead) {
					_target.MarkAsDead();
				}
				
				if (isInterrupted) {
					// A ReflectDamage counter makes Garnet play her hit reaction and wait for it
					// before returning.
					_caster.PlayHit();
					yield return _battleController.StartCoroutine(_caster.WaitForCurrentSequence());
				}
			}
			
			anim.OnEnterFrame -= OnEnterFrame;
		}
		
		// Return
		_battleController.StartCoroutine(_actionCamera.Out());
		yield return _battleController.StartCoroutine(_caster.movement.JumpToTimed(_startPosition, false, false, 1f));
		// Facing is restored after the jump back.
		_caster.direction.direction = _startDirection;
		// Undoes Init's returnToDefault = false.
		_caster.animator.returnToDefault = true;
		_caster.animator.PlayDefault(true);
	}
	
	protected override void EarlyBonusTap() {
		base.EarlyBonusTap();
		ObjectPool.instance.GetObjectByComponent<BattleMessage>("BattleMessage").Show(BattleMessageType.Negative, "TOO_EARLY", _target.center);
	}
	
	protected override void BonusTap() {
		base.BonusTap();
		ObjectPool.instance.GetObjectByComponent<BattleMessage>("BattleMessage").Show(BattleMessageType.Positive, _target.center);
	}
	
	protected override void LateBonusTap() {
		base.LateBonusTap();
		ObjectPool.instance.GetObjectByComponent<BattleMessage>("BattleMessage").Show(BattleMessageType.Negative, "TOO_LATE", _target.center);
	}

	
	// Private/Protected methods
	protected virtual void OnEnterFrame(int frame) {
		if (frame == animationSoundFrame) {
			GFAudioManager.instance.PlayClip(animationSound, 1f, false, 0);
		}
		
		if (frame == hitFrame) {
			_cameraShaker.Shake(curAttack.shakeTime, curAttack.shakeIntensity);
			// Damage is the step's modifier plus the caster's ability bonus for this action.
			HitTarget(_caster, _target, curAttack.damageModifier + _caster.GetAbilityDamageBonus(_action), false, false);
			if (isFinalAttack) {
				_screenFlasher.FlashScreen(0.05f, new Color(1f, 1f, 1f, 0.75f));
				// Mark as dead as early as possible so that we don't wait for graphical effects to play out
				if (_target.stats.isDead) _target.MarkAsDead();
			} else {
				// Stop attacks if counter is hit
				if (_target.GetComponent<ReflectDamage>() != null) {
					// Play hit animation, clean up action, bail
					isInterrupted = true;
					// Returning before StartBonusCheck leaves checkForBonusTap unset. Play's wait
					// then ends when the clip stops, and the interrupted branch runs.
					return;
				}
			}
			StartBonusCheck(curAttack.bonusTime, false);
		}
	}
	
	protected override void Reset() {
		base.Reset();
		// Clears the combo state so the next Init and Play start from the initial attack.
		ObjectPool.PoolObject2(tapStar.gameObject, false);
		tapStar = null;
		curNumAttacks = 0;
		curFillerAttackIndex = 0;
		curAttack = null;
		isFinalAttack = false;
		anim = null;
	}
}
