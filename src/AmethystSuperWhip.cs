/*
 * Runs a timed swipe attack: the caster hops forward, then Update reads mouse drags while Play
 * polls every frame for a finished swipe. Update sets swipeOccurred and the swipe's world
 * endpoints once a drag covers swipeDistance, and starts a cooldown shown by delaySprite. Play
 * consumes that flag, raycasts along the swipe, damages each living enemy it crosses once per
 * swipe, and spawns a slash effect. The loop ends when swipeTimer, which only counts down after
 * the first swipe, runs out or every target is dead. After that the caster jumps back and its
 * original default clip is restored.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;

public class AmethystSuperWhip : ActionEffect
{
	public List<AudioClip> whipSounds;
	public List<AudioClip> voSounds;
	
	public float hopDistance = 50f;
	public float swipeDistance = 50f;
	/// <summary>
	/// Seconds of swiping allowed in total; the countdown starts only after the first swipe.
	/// </summary>
	public float swipeTime = 3f;
	/// <summary>
	/// Cooldown in seconds after each swipe, during which Update ignores new drags.
	/// </summary>
	public float swipeDelay = 0.25f;
	/// <summary>
	/// Length of the hit raycast; the slash effect is also centered at half of this along the
	/// swipe.
	/// </summary>
	public float swipeLength = 100f;
	/// <summary>
	/// Delay before the tutorial hand is shown again after a swipe.
	/// </summary>
	public float handDelay = 0.25f;
	public Vector3 handOffset = new Vector3(60, 20f, 0f);
	public float damageModifier = 0.75f;
	public Color delaySpriteColor = Color.white;
	
	ScreenFlasher _screenFlasher;
	Vector3 startPosition;
	string startDefaultClip;
	/// <summary>
	/// waitingForSwipe goes false when a swipe is detected and returns to true only when the mouse
	/// button is released, so each swipe needs its own press.
	/// </summary>
	bool waitingForSwipe,
		 checkForSwipes,
		 isPressedDown;
	float swipeTimer;
	float swipeDelayTimer;
	bool swipeOccurred;
	int numSwipes;
	Vector3 swipeStartPosition,
			swipeStartWorldPosition,
			swipeEndPosition,
			swipeEndWorldPosition;
	
	tk2dSprite timerSprite,
				delaySprite;
	
	float handDelayTimer;
	/// <summary>
	/// Compared with _targets.Count to end the attack early once all targets are dead.
	/// </summary>
	int numEnemiesKilled;
	
	void Start()
	{
		// cache reference
		_screenFlasher = GameCamera.instance.screenFlasher;
	}
	
	public override void Init(BattleCharacter caster, List<BattleCharacter> targets, BattleController battleController, IAction action)
	{
		base.Init(caster, targets, battleController, action);
		
		startPosition = _caster.transform.position;
		// Stored by name and looked up again at the end of Play to restore the idle clip.
		startDefaultClip = _caster.animator.defaultClip.name;
		// init vars
		waitingForSwipe = false;
		checkForSwipes = false;
		isPressedDown = false;
		swipeTimer = swipeTime;
		swipeDelayTimer = 0f;
		swipeOccurred = false;
		numSwipes = 0;
		numEnemiesKilled = 0;
		
		// create sprites
		timerSprite = ObjectPool.instance.GetObjectForType("GUISprite", false).GetComponent<tk2dSprite>();
		timerSprite.SetSprite("color_white_100");
		timerSprite.scale = new Vector3(100f, 4f, 1f);
		// The timer bar sits 125 units below the camera center, and the delay bar sits 14 units
		// above it.
		timerSprite.transform.position = new Vector3(Camera.main.transform.position.x, Camera.main.transform.position.y - 125f, 0f);
		
		delaySprite = ObjectPool.instance.GetObjectForType("GUISprite", false).GetComponent<tk2dSprite>();
		delaySprite.SetSprite("color_white_100");
		delaySprite.scale = new Vector3(100f, 1f, 1f);
		delaySprite.color = delaySpriteColor;
		delaySprite.transform.position = timerSprite.transform.position + new Vector3(0, 14f, 0f);
		
		handDelayTimer =  0f;
	}
	
	public override IEnumerator Play()
	{
		StartCoroutine(base.Play());
		
		if (voSounds.Count > 0)
			GFAudioManager.instance.PlayClip(voSounds[Random.Range(0, voSounds.Count)], 1f, false, 0f, 128, GFAudioManager.SFX_GROUP);
		
		// jump up
		yield return StartCoroutine(_caster.movement.JumpToTimed(_caster.direction.direction, hopDistance, true));
		// play idle anim
		_caster.animator.defaultClip = _caster.animator.GetClipByName("attack2_idle");
		_caster.animator.PlayDefault(true);
		
		// show timer sprite
		timerSprite.gameObject.SetActive(true);
		
		// show hand
		GUILabelManager.instance.ShowGameHand(TutorialHandType.Slice, BattleHelper.GetAveragePosition(_targets) + handOffset, null, TutorialHandDirection.Left);
		
		// let player start swiping, keep track of swipe timer
		checkForSwipes = true;
		waitingForSwipe = true;
		while (true)
		{
			// The bar width is 100 times the fraction of time left; with swipeTime 3 and 1.5 s
			// remaining it is 50.
			if (numSwipes > 0)
			{
				// update timer sprite
				swipeTimer -= Time.deltaTime;
				timerSprite.scale = new Vector3(100f * (swipeTimer / swipeTime), 4f, 1f);
			}
			
			// time is out
			if (swipeTimer <= 0f)
			{
				// hide timer
				timerSprite.gameObject.SetActive(false);
				
				// hide hand
				GUILabelManager.instance.RemoveGameHand();
				
				// Leaves the loop on timeout or after the last kill, which also zeroes swipeTimer.
				break;
			}
			
			// swipe occurred
			if (swipeOccurred == true)
			{
				// hide hand
				GUILabelManager.instance.RemoveGameHand();
				
				// delay next swipe
				handDelayTimer = handDelay;
				
				// check if any enemies are hit
				swipeStartWorldPosition.z = 0f;
				// Flattening z keeps the direction in the 2D plane that the Physics2D raycast
				// uses.
				swipeEndWorldPosition.z = 0f;
				Vector3 direction = (swipeEndWorldPosition - swipeStartWorldPosition).normalized;
				Vector2 startPosition2D = new Vector2(swipeStartWorldPosition.x, swipeStartWorldPosition.y),
						direction2D = new Vector2(direction.x, direction.y);
				// Pulling the ray start back 50 units along the swipe also catches colliders just
				// behind the press point.
				startPosition2D -= direction2D * 50f;
				RaycastHit2D[] allRaycastHits = Physics2D.RaycastAll(startPosition2D, direction2D, swipeLength, 1 << LayerMask.NameToLayer("HitTargets"));
				RaycastHit2D hit;
				HitTarget hitTarget = null;
				// Tracks who has already been hit, so a character with several colliders on the
				// ray takes damage only once per swipe.
				List<BattleCharacter> hitBattleCharacters = new List<BattleCharacter>();
				for (int i = 0, count = allRaycastHits.Length; i < count; i++)
				{
					hit = allRaycastHits[i];
					hitTarget = hit.collider.GetComponent<HitTarget>();
					
					// hit enemy
					if (hitTarget != null && hitTarget.battleCharacter.stats.isDead == false && hitTarget.battleCharacter.tag.Equals("Enemy") == true && hitBattleCharacters.Contains(hitTarget.battleCharacter) == false)
					{
						// damage it
						hitBattleCharacters.Add(hitTarget.battleCharacter);
						HitTarget(_caster, hitTarget.battleCharacter, damageModifier);
						if (hitTarget.battleCharacter.stats.isDead == true)
						{
							hitTarget.battleCharacter.MarkAsDead();
							numEnemiesKilled++;
							// Zeroing swipeTimer makes the loop exit on its next pass, and
							// clearing checkForSwipes stops Update from reading input.
							if (numEnemiesKilled >= _targets.Count)
							{
								swipeTimer = 0;
								checkForSwipes = false;
								isPressedDown = false;
								delaySprite.gameObject.SetActive(false);
							}
						}
					}
				}
				// hitTarget holds the component from the last raycast result, so the whip sound
				// and jab play when that collider carried a HitTarget.
				if (hitTarget != null)
				{
					// play sound
					GFAudioManager.instance.PlayClip(whipSounds[Random.Range(0, whipSounds.Count)], 1f, false, 0f, 128, GFAudioManager.SFX_GROUP);
					
					// do hit anim
					_caster.animator.PlayFromFrame("attack1_p1", 19, true);
				}
				
				// screen flash
				_screenFlasher.FlashScreen(0.05f, new Color(1f, 1f, 1f, 0.75f), false);
				
				// add slash
				float slashAngle = Mathf.Atan2(swipeStartWorldPosition.y - swipeEndWorldPosition.y, swipeStartWorldPosition.x - swipeEndWorldPosition.x) * Mathf.Rad2Deg + 180f;
				// Adding 180 degrees to the end-to-start angle aligns the slash with the swipe
				// direction; it runs as a coroutine on _battleController.
				_battleController.StartCoroutine(AddSlash(swipeStartWorldPosition + direction * (swipeLength * 0.5f), slashAngle));
				
				// swipe processed
				swipeOccurred = false;
			}
			
			yield return null;
		}
		// disable swiping
		checkForSwipes = false;
		delaySprite.gameObject.SetActive(false);
		
		// wait for jab clip to end
		AEClipTemplate jabClip = _caster.animator.GetClipByName("attack1_p1");
		// The jab may still be running from the last hit, so the jump back waits for it.
		while (jabClip.anim.isPlaying == true) 
			yield return null;
		
		// jump back
		yield return StartCoroutine(_caster.movement.JumpToTimed(startPosition, false, true));
		
		// play idle defaultClip
		_caster.animator.defaultClip = _caster.animator.GetClipByName(startDefaultClip);
		_caster.animator.PlayDefault(true);
	}
	
	/// <summary>
	/// Grows the slash along x from 0 to 1 over 0.1 s, then fades it while scaling to 3 over
	/// another 0.1 s, and returns it to the pool.
	/// </summary>
	IEnumerator AddSlash(Vector3 position, float angle)
	{
		// create slash sprite
		tk2dSprite slashSprite = ObjectPool.instance.GetObjectForType("GUISprite", false).GetComponent<tk2dSprite>();
		slashSprite.SetSprite("amethyst_attack02_slash_effect");
		slashSprite.transform.position = position;
		slashSprite.scale = new Vector3(0f, 0.1f, 1f);
		slashSprite.transform.rotation = Quaternion.Euler(new Vector3(0f, 0f, angle));
		slashSprite.gameObject.SetActive(true);
		
		// animate it
		Tweener tween = HOTween.To(slashSprite, 0.1f, new TweenParms().Prop("scale", new Vector3(1f, 0.1f, 1f)));
		while (tween.isComplete == false)
			yield return null;
		tween = HOTween.To(slashSprite, 0.1f, new TweenParms().Prop("color", new Color(1f, 1f, 1f, 0f)).Prop("scale", new Vector3(3f, 3f, 1f)).Ease(EaseType.Linear));
		while (tween.isComplete == false)
			yield return null;
		
		// return sprite to pool
		slashSprite.scale = Vector3.one;
		slashSprite.color = Color.white;
		slashSprite.transform.rotation = Quaternion.identity;
		ObjectPool.PoolObject2(slashSprite.gameObject, false);
	}
	
	protected override void Update ()
	{
		base.Update();
		
		// Input is read only while Play's swipe loop has enabled it and the game is not paused.
		if (checkForSwipes == false || PauseManager.instance.isPaused == true)
			return;
		
		// update delay timer
		if (swipeDelayTimer > 0f)
		{
			swipeDelayTimer -= Time.deltaTime;
			if (swipeDelayTimer <= 0f)
			{
				delaySprite.gameObject.SetActive(false);
			} else
			{
				Vector3 scale = delaySprite.scale;
				// The delay bar shrinks with the remaining cooldown; with swipeDelay 0.25 and 0.1
				// s left it is 40 wide.
				scale.x = 100f * (swipeDelayTimer / swipeDelay);
				delaySprite.scale = scale;
			}
		}
		
		// check swipe
		if (waitingForSwipe == true && swipeDelayTimer <= 0f)
		{
			// check while waiting for hand delay
			if (handDelayTimer > 0f)
			{
				handDelayTimer -= Time.deltaTime;
				// The tutorial hand reappears once handDelay has fully elapsed after a swipe.
				if (handDelayTimer < 0f)
				{
					handDelayTimer = 0f;
					
					// show hand
					GUILabelManager.instance.ShowGameHand(TutorialHandType.Slice, BattleHelper.GetAveragePosition(_targets) + handOffset, null, TutorialHandDirection.Left);
				}
			}
			
		    if (Input.GetMouseButtonDown(0))
			{
				isPressedDown = true;
				swipeStartPosition = Input.mousePosition;
				swipeStartWorldPosition = Camera.main.ScreenToWorldPoint(swipeStartPosition);
		    } else if (isPressedDown == true && Input.GetMouseButtonUp(0) == false)
			{
				// While the button is held, the drag counts as a swipe once the world distance
				// from the press point reaches swipeDistance.
				Vector3 swipeEnd = Camera.main.ScreenToWorldPoint(Input.mousePosition);
				float swipeDis = Vector3.Distance(swipeStartWorldPosition, swipeEnd);
				if (swipeDis >= swipeDistance)
				{
					swipeOccurred = true;
					numSwipes++;
					waitingForSwipe = false;
					swipeEndWorldPosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
					// time delay between each swipe
					swipeDelayTimer = swipeDelay;
					// Registering a swipe starts the cooldown, and the delay bar counts it down in
					// the block above.
					delaySprite.gameObject.SetActive(true);
				}
		    } else if (Input.GetMouseButtonUp(0))
				isPressedDown = false;
		} else if (Input.GetMouseButtonUp(0))
		{
		    // A release during the cooldown or after a swipe re-arms detection for the next press.
		    isPressedDown = false;
			waitingForSwipe = true;
		}
	}
	
	protected override void Reset ()
	{
		base.Reset();
		
		// return to pool
		timerSprite.scale = Vector3.one;
		ObjectPool.PoolObject2(timerSprite.gameObject, false);
		delaySprite.scale = Vector3.one;
		delaySprite.color = Color.white;
		ObjectPool.PoolObject2(delaySprite.gameObject, false);
		timerSprite = null;
		delaySprite = null;
	}
}
