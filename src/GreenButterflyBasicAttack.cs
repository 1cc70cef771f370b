/*
 * Plays the butterfly's attack. The caster tweens onto its target, strikes at each frame in
 * hitFrames until the list runs out or the player has tapped enough to cancel, and then tweens
 * back to where it started. Play advances by polling animation frames, while Update counts taps
 * into tapCount; the two share tapCount and checkForTaps. Init draws the tap count needed at
 * random and takes the tap-tap animator and the projectile target marker from the pool. Reset
 * returns only the tap-tap object.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;

public class GreenButterflyBasicAttack : ActionEffect {
	public AudioClip attackSound;
	public AudioClip attackLoopSound;
	public float damageModifier = 1f;
	public int cancelTapMin = 10;
	public int cancelTapMax = 20;
	public List<int> hitFrames;
	public Vector2 shakeIntensity = new Vector2(3,3);
	public float shakeDuration = 0.5f;
	
	private Vector3 startPosition;
	private BattleCharacter _target;
	private bool checkForTaps;
	private int tapCount;
	private int tapCountTarget;
	private Shaker cameraShaker;
	private Animator tapTap;
	private string tapAnim;
	private ProjectileTarget projectileTarget;
	
	void Start () {
		// The camera shaker is taken once in Start, not per Init.
		cameraShaker = GameCamera.instance.screenShaker;
	}
	
	public override void Init(BattleCharacter caster, List<BattleCharacter> targets, BattleController battleController, IAction action)
	{
		base.Init(caster, targets, battleController, action);
		_target = _targets[0];
		checkForTaps = false;
		// The integer form of Random.Range excludes the maximum, so the defaults require 10 to 19
		// taps.
		tapCount = Random.Range(cancelTapMin, cancelTapMax);
		tapTap = ObjectPool.instance.GetObjectForType("Butterfly_TapTap", false, Vector3.zero, false).GetComponent<Animator>();
		tapAnim = "Idle1";
		projectileTarget = ObjectPool.instance.GetObjectByComponent<ProjectileTarget>("Projectile_Target");
	}
	
	public override IEnumerator Play()
	{
		StartCoroutine(PlayBase());
		startPosition = _caster.transform.position;
		projectileTarget.transform.position = _target.transform.position;
		projectileTarget.Show();
		_caster.animator.Play("attack");
		AfterEffectAnimation anim = _caster.animator.currentAnim;
		while (anim.currentFrame < 14) yield return null;
		GFAudioManager.instance.PlayClip(attackSound);
		while (anim.currentFrame < 24) yield return null;
		// The dive lasts nine frames of the clip and aims 10 units below the target, easing in.
		Tweener tween = HOTween.To(_caster.transform, anim.frameDuration * 9, new TweenParms().Prop("position", _target.transform.position + new Vector3(0, -10, 0)).Ease(EaseType.EaseInCubic));
		int curHitFrameIndex = 0;
		// hitFrames must hold at least one entry. Each entry is matched with >= in list order, so
		// a frame listed after a larger one fires on the very next frame.
		int curHitFrame = hitFrames[curHitFrameIndex];
		yield return _battleController.StartCoroutine(tween.WaitForCompletion());
		// From here on, Update subtracts taps from tapCount.
		checkForTaps = true;
		// The loop sound is tagged butterfly_attack so it can be stopped by id once the hit loop
		// ends.
		GFAudioManager.instance.PlayClip(attackLoopSound, "butterfly_attack", 1f, true, anim.frameDuration * 2f);
		tapTap.transform.position = _target.transform.position;
		tapTap.gameObject.SetActive(true);
		tapTap.Play(tapAnim);
		projectileTarget.Hide();
		while (true) {
			// Enough taps cancel the remaining hits by jumping the clip to frame 163, where the
			// exit part starts.
			if (tapCount <= 0) {
				anim.GoToAndPlay(163);
				break;
			}
			if (anim.currentFrame >= curHitFrame) {
				this.HitTarget(_caster, _target, damageModifier, true, false);
				cameraShaker.positionIntensity.x = shakeIntensity.x;
				cameraShaker.positionIntensity.y = shakeIntensity.y;
				cameraShaker.intensityDecay = 1f;
				cameraShaker.Shake(shakeDuration);
				curHitFrameIndex++;
				// When every hit frame has fired, the loop ends without a jump, and the clip plays
				// on to frame 163 by itself.
				if (curHitFrameIndex >= hitFrames.Count) break;
				curHitFrame = hitFrames[curHitFrameIndex];
			}
			yield return null;
		}
		GFAudioManager.instance.StopById("butterfly_attack");
		while (anim.currentFrame < 163) yield return null;
		tapTap.gameObject.SetActive(false);
		// The return tween spans the frames left after 163. For example, a clip of 190 frames
		// gives 27 frames of travel.
		tween = HOTween.To(_caster.transform, anim.frameDuration * (anim.totalFrames - 163), new TweenParms().Prop("position", startPosition).Ease(EaseType.EaseInOutSine));
		while (!tween.isComplete) yield return null;
		_caster.animator.PlayDefault();
	}

	protected override void Update ()
	{
		base.Update ();
		if (checkForTaps) {
			// On mobile, every touch that began this frame counts, so a two-finger tap lowers
			// tapCount by 2. Elsewhere only a left-button press counts, as one tap.
			if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android) {
				Touch[] touches = Input.touches;
				int tapCountInFrame = 0;
				for (int i = 0; i < touches.Length; i++) {
					if (touches[i].phase == TouchPhase.Began) tapCountInFrame++;
				}
				if (tapCountInFrame > 0) {
					tapCount -= tapCountInFrame;
					if (tapTap != null) {
						// Switching between Idle1 and Idle2 gives each tap a fresh reaction clip.
						tapAnim = (tapAnim.Equals("Idle1") ? "Idle2" : "Idle1");
						tapTap.Play(tapAnim);
					}
				}
			}
			else if (Input.GetMouseButtonDown(0))
			{
				tapCount--;
				if (tapTap != null) {
					tapAnim = (tapAnim.Equals("Idle1") ? "Idle2" : "Idle1");
					tapTap.Play(tapAnim);
				}
			}
		}
	}
	
	protected override void Reset ()
	{
		base.Reset ();
		ObjectPool.PoolObject2(tapTap.gameObject, false);
	}
	IEnumerator PlayBase() {
		return base.Play();
	}
}
