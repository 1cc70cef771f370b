/*
 * Plays a scripted fusion super-attack as one long coroutine, with camera moves, pooled overlay
 * animations, timed hits and status debuffs. Init must run before Play. It gathers every party
 * member except Steven as a gem, keeps the camera position and pulls the pooled overlays that Play
 * later shows, animates and returns to the pool. Play hides the gems, runs the dance, fuse and
 * big-animation stages in order by polling animation frames, and hands hit timing to
 * HandleOnEnterFrame while that handler is subscribed. At the end it revives the gems and restores
 * the targets' sorting.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;


public class AlexandriteFusionAttack : ActionEffect
{

	/// <summary>
	/// Maps each gem character to the pooled effect that BeamOutGem spawns at the gem's position; a
	/// gem whose character is not one of these keys makes the lookup throw.
	/// </summary>
	private static Dictionary<Character, string> beamOuts = new Dictionary<Character, string>() {
		{ Character.Garnet, "Garnet_Alexandrite_Intro" },
		{ Character.Pearl, "Pearl_Alexandrite_Intro" },
		{ Character.Amethyst, "Amethyst_Alexandrite_Intro" }
	};

	/// <summary>
	/// Frame of the big animation at which the one-shot landing shake fires.
	/// </summary>
	public int landFrame;

	/// <summary>
	/// Frame of the big animation at which continuous shaking starts.
	/// </summary>
	public int roarFrame;

	/// <summary>
	/// Frame numbers that deal damage, but only when they are entered while HandleOnEnterFrame is
	/// subscribed, which lasts from frame 60 until frame 157 is reached.
	/// </summary>
	public List<int> hitFrames;

	public AudioClip attackSound;

	public float attackSoundDelay;

	/// <summary>
	/// Snapshot of the targets taken in Init; the final restore loop walks this copy rather than
	/// _targets.
	/// </summary>
	private List<BattleCharacter> allTargets;

	private GemBC _garnet;

	private GemBC _pearl;

	private GemBC _amethyst;

	private List<GemBC> _gems;

	/// <summary>
	/// The same gems in party order, unsorted; used as the attacker list for every hit.
	/// </summary>
	private List<BattleCharacter> _gemsAsBC;

	/// <summary>
	/// Camera position saved in Init; Play tweens the camera 20 units up from it and later back to
	/// it.
	/// </summary>
	private Vector3 _originalCameraPos;

	private Shaker _cameraShaker;

	private Animator _background1;

	private Animator _background2;

	private AlexandriteGemsDance _gemsDance;

	private AlexandriteFuse _fuse;

	private AEAnimationControllerTk2dNew _stevenFace;

	private AEAnimationControllerTk2dNew _bigAlexandrite;

	public float damageModifier = 1f;

	public override void Init(BattleCharacter caster, List<BattleCharacter> targets, BattleController battleController, IAction action)
	{
		base.Init(caster, targets, battleController, action);
		allTargets = new List<BattleCharacter>(_targets);
		_gems = new List<GemBC>();
		_gemsAsBC = new List<BattleCharacter>();
		// Steven is skipped and every other member goes into both lists; Garnet and Pearl get
		// their own fields, and any other member is stored as _amethyst.
		int count = _battleController.party.Count;
		for (int i = 0; i < count; i++)
		{
			if (_battleController.party[i].character.Equals(Character.Steven))
			{
				continue;
			}
			_gems.Add(_battleController.party[i].battleChar as GemBC);
			_gemsAsBC.Add(_battleController.party[i].battleChar);
			if (_battleController.party[i].character.Equals(Character.Garnet))
			{
				_garnet = (_battleController.party[i].battleChar as GemBC);
			}
			else if (_battleController.party[i].character.Equals(Character.Pearl))
			{
				_pearl = (_battleController.party[i].battleChar as GemBC);
			}
			else
			{
				_amethyst = (_battleController.party[i].battleChar as GemBC);
			}
		}
		// Sorting by the enum name puts the gems in alphabetical order (Amethyst, Garnet, Pearl),
		// which fixes the order of the staggered fade-in and beam-out.
		_gems.Sort((GemBC x, GemBC y) => x.character.ToString().CompareTo(y.character.ToString()));
		_originalCameraPos = GameCamera.instance.position;
		_cameraShaker = GameCamera.instance.screenShaker;
		// The first background, dance, fuse and Steven overlays are centred on the GUI camera's
		// middle anchor; the second background and the big animation are positioned in world space
		// during Play instead.
		_background1 = ObjectPool.instance.GetObjectByComponent<Animator>("Alexandrite_BG1");
		_background1.transform.parent = GUICamera.instance.anchorMiddleCenter;
		_background1.transform.localPosition = Vector3.zero;
		_background2 = ObjectPool.instance.GetObjectByComponent<Animator>("Alexandrite_BG2");
		_gemsDance = ObjectPool.instance.GetObjectByComponent<AlexandriteGemsDance>("Alexandrite_GemsDance");
		_gemsDance.transform.parent = GUICamera.instance.anchorMiddleCenter;
		_gemsDance.transform.localPosition = Vector3.zero;
		_fuse = ObjectPool.instance.GetObjectByComponent<AlexandriteFuse>("Alexandrite_Fuse");
		_fuse.transform.parent = GUICamera.instance.anchorMiddleCenter;
		_fuse.transform.localPosition = Vector3.zero;
		_stevenFace = ObjectPool.instance.GetObjectByComponent<AEAnimationControllerTk2dNew>("Alexandrite_Steven");
		_stevenFace.transform.parent = GUICamera.instance.anchorMiddleCenter;
		_stevenFace.transform.localPosition = Vector3.zero;
		_bigAlexandrite = ObjectPool.instance.GetObjectByComponent<AEAnimationControllerTk2dNew>("Alexandrite_BigAlexandrite");
	}

	public override IEnumerator Play()
	{
		// The base coroutine runs on its own and is not awaited.
		StartCoroutine(base.Play());
		// The caster must be a GemBC; one of its success clips is picked at random when any exist.
		if ((_caster as GemBC).alexandriteSuccessSounds.Count > 0)
		{
			GFAudioManager.instance.PlayClip((_caster as GemBC).alexandriteSuccessSounds[Random.Range(0, (_caster as GemBC).alexandriteSuccessSounds.Count)]);
		}
		GFAudioManager.instance.PlayClip(attackSound, 1f, false, attackSoundDelay, 129, GFAudioManager.SFX_GROUP);
		// Targets leave the sort manager and are drawn on the Effects layer so they stay visible
		// over the cutscene; the end of Play puts them back.
		int len = _targets.Count;
		for (int i = 0; i < len; i++)
		{
			_battleController.sortManager.sortList.Remove(_targets[i].sortable);
			_targets[i].animator.sortingLayer = "Effects";
			_targets[i].sortable.sortingOrder = 1;
		}
		GUICamera.instance.battleGUI.Hide();
		yield return new WaitForSeconds(0.5f);
		Sequence seq = new Sequence();
		Tweener tween = null;
		len = _gems.Count;
		float startTime = 0f;
		// Each gem starts fully transparent and fades to white over 1 s, starting 1/15 s after the
		// previous one; with three gems the fades start at 0, about 0.067 and about 0.133 s.
		for (int i = 0; i < len; i++)
		{
			(_gems[i].animator as AEAnimationControllerTk2dNew).tintColor = new Color(1f, 1f, 1f, 0f);
			seq.Insert(startTime, HOTween.To(_gems[i].animator, 1f, new TweenParms().Prop("tintColor", Color.white).Ease(EaseType.Linear)));
			startTime += 1f / 15f;
		}
		seq.Play();
		yield return new WaitForSeconds(1f);
		CoroutineJoin join = new CoroutineJoin();
		// Beam-outs also start 1/15 s apart, and the join waits until every BeamOutGem coroutine
		// has finished.
		for (int i = 0; i < len; i++)
		{
			join.Add(BeamOutGem(_gems[i]), true, this);
			yield return new WaitForSeconds(1f / 15f);
		}
		yield return StartCoroutine(join.Wait());
		tween = HOTween.To(GameCamera.instance, 0.25f, new TweenParms().Prop("position", _originalCameraPos + new Vector3(0f, 20f, 0f)).Ease(EaseType.EaseInSine));
		_background1.gameObject.SetActive(true);
		yield return new WaitForSeconds(0.5f);
		_gemsDance.gameObject.SetActive(true);
		_gemsDance.dance.PlayFromFrame("default", 0);
		_gemsDance.gems.PlayFromFrame("default", 0);
		AEAnimationTk2d anim = _gemsDance.dance.currentAnim;
		// Stages are synchronised by polling the current frame once per rendered frame.
		while (anim.currentFrame < 46)
		{
			yield return null;
		}
		_stevenFace.gameObject.SetActive(true);
		_stevenFace.PlayFromFrame("default", 0);
		_gemsDance.dance.tintColor = Color.clear;
		// Over 23 frames of the dance the dancer darkens from clear to black; this tween is not
		// awaited.
		HOTween.To(_gemsDance.dance, anim.frameDuration * 23f, new TweenParms().Prop("tintColor", Color.black).Ease(EaseType.Linear));
		while (anim.currentFrame < 77)
		{
			yield return null;
		}
		// From frame 77 the dancer and gems fade to white together over 11 frames, and only after
		// that do they get their original materials back and return to the pool.
		_gemsDance.gems.tintColor = new Color(1f, 1f, 1f, 0f);
		seq = new Sequence();
		seq.Insert(0f, HOTween.To(_gemsDance.dance, anim.frameDuration * 11f, new TweenParms().Prop("tintColor", Color.white).Ease(EaseType.Linear)));
		seq.Insert(0f, HOTween.To(_gemsDance.gems, anim.frameDuration * 11f, new TweenParms().Prop("tintColor", Color.white).Ease(EaseType.Linear)));
		seq.Play();
		yield return StartCoroutine(seq.WaitForCompletion());
		_gemsDance.dance.UseOriginalMaterial();
		_gemsDance.gems.UseOriginalMaterial();
		ObjectPool.PoolObject2(_gemsDance.gameObject, false);
		_fuse.alexandrite.tintColor = Color.black;
		_fuse.gameObject.SetActive(true);
		_fuse.alexandrite.PlayFromFrame("default", 0);
		_fuse.gems.PlayFromFrame("default", 0);
		// The fused figure starts black, fades to clear over 19 frames from frame 33, and the
		// stage ends at frame 75.
		anim = _fuse.alexandrite.currentAnim;
		while (anim.currentFrame < 33)
		{
			yield return null;
		}
		tween = HOTween.To(_fuse.alexandrite, anim.frameDuration * 19f, new TweenParms().Prop("tintColor", Color.clear).Ease(EaseType.Linear));
		yield return StartCoroutine(tween.WaitForCompletion());
		while (anim.currentFrame < 75)
		{
			yield return null;
		}
		ObjectPool.PoolObject2(_background1.gameObject, false);
		_fuse.alexandrite.UseOriginalMaterial();
		_fuse.gems.UseOriginalMaterial();
		ObjectPool.PoolObject2(_fuse.gameObject, false);
		ObjectPool.PoolObject2(_stevenFace.gameObject, false);
		_background2.transform.position = new Vector3(_originalCameraPos.x, _originalCameraPos.y, -100f);
		_background2.gameObject.SetActive(true);
		// The camera drops back to its saved position over 0.125 s before the big animation
		// starts.
		tween = HOTween.To(GameCamera.instance, 0.125f, new TweenParms().Prop("position", _originalCameraPos).Ease(EaseType.Linear));
		yield return StartCoroutine(tween.WaitForCompletion());
		_bigAlexandrite.transform.position = new Vector3(_originalCameraPos.x, _originalCameraPos.y, -200f);
		_bigAlexandrite.gameObject.SetActive(true);
		_bigAlexandrite.PlayFromFrame("default", 0);
		// The big animation is mirrored when the caster faces west; the flip is reset before
		// pooling.
		_bigAlexandrite.flipH = _caster.direction.direction == Direction.West;
		anim = _bigAlexandrite.currentAnim;
		while (anim.currentFrame < landFrame)
		{
			yield return null;
		}
		_cameraShaker.Shake(0.5f, new Vector3(2f, 10f, 0f), true);
		while (anim.currentFrame < roarFrame)
		{
			yield return null;
		}
		_cameraShaker.StartShaking(new Vector3(8f, 8f, 0f));
		while (anim.currentFrame < 60)
		{
			yield return null;
		}
		_cameraShaker.intensityDecay = 0.85f;
		// Damage is frame-driven only inside this window, so the handler is removed at frame 157.
		anim.OnEnterFrame += HandleOnEnterFrame;
		while (anim.currentFrame < 157)
		{
			yield return null;
		}
		anim.OnEnterFrame -= HandleOnEnterFrame;
		// The figure fades from transparent to white over 25 frames while the remaining frames
		// play.
		_bigAlexandrite.tintColor = new Color(1f, 1f, 1f, 0f);
		tween = HOTween.To(_bigAlexandrite, anim.frameDuration * 25f, new TweenParms().Prop("tintColor", Color.white).Ease(EaseType.Linear));
		// Targets are walked from last to first and the loop stops once the battle is finished;
		// dead targets are marked as dead, and living ones get AttackDown and DefenseDown with an
		// argument of 2.
		int start = _targets.Count - 1;
		for (int i = start; i >= 0; i--)
		{
			if (_battleController.battleFinished)
			{
				break;
			}
			if (_targets[i].stats.isDead)
			{
				_targets[i].MarkAsDead();
			}
			else
			{
				_targets[i].AddStatusEffect(typeof(AttackDown), 2);
				_targets[i].AddStatusEffect(typeof(DefenseDown), 2);
			}
		}
		_cameraShaker.StartShaking(new Vector3(8f, 8f, 0f), true);
		while (anim.isPlaying)
		{
			yield return null;
		}
		_bigAlexandrite.UseOriginalMaterial();
		_bigAlexandrite.flipH = false;
		ObjectPool.PoolObject2(_bigAlexandrite.gameObject, false);
		ObjectPool.PoolObject2(_background2.gameObject, false);
		_cameraShaker.intensityDecay = 0.85f;
		GUICamera.instance.battleGUI.Reveal();
		yield return new WaitForSeconds(0.5f);
		// Each revived gem tweens from the average of the three gems' positions back to its own
		// position over 2 s.
		Vector3 averagePosition = (_amethyst.transform.position + _garnet.transform.position + _pearl.transform.position) / 3f;
		AEAnimationTk2d maxReviveAnim = null;
		len = _gems.Count;
		for (int i = 0; i < len; i++)
		{
			_gems[i].animator.gameObject.SetActive(true);
			_gems[i].statusIcons.gameObject.SetActive(true);
			_gems[i].animator.Play("revive", false, true);
			// The longest revive clip is tracked so the restore step waits until every gem has
			// finished reviving.
			if (maxReviveAnim == null || _gems[i].animator.currentAnim.actualDuration > maxReviveAnim.actualDuration)
			{
				maxReviveAnim = _gems[i].animator.currentAnim;
			}
			HOTween.From(_gems[i].transform, 2f, new TweenParms().Prop("position", averagePosition).Ease(EaseType.EaseInOutSine));
		}
		SocialSystem.UnlockAchievementId("SUATL_reallyreallygiantwoman");
		yield return new WaitForSeconds(2f);
		for (int i = 0; i < len; i++)
		{
			// After 2 s the gems' tint tweens to zero alpha over 0.25 s.
			HOTween.To(_gems[i].animator, 0.25f, new TweenParms().Prop("tintColor", new Color(1f, 1f, 1f, 0f)).Ease(EaseType.EaseInOutSine));
		}
		while (maxReviveAnim.isPlaying)
		{
			yield return null;
		}
		len = allTargets.Count;
		for (int j = 0; j < len; j++)
		{
			// Every original target returns to the Character layer, but only living ones rejoin
			// the sort list before the forced re-sort.
			allTargets[j].animator.sortingLayer = "Character";
			if (!allTargets[j].stats.isDead)
			{
				_battleController.sortManager.sortList.Add(allTargets[j].sortable);
			}
		}
		_battleController.sortManager.ForceReSort();
	}

	/// <summary>
	/// Every gem, passed as the attacker list, hits each target once for each listed hit frame, and
	/// each such frame also adds a short vertical-heavy shake.
	/// </summary>
	private void HandleOnEnterFrame(int frame)
	{
		if (hitFrames.Contains(frame))
		{
			int end = _targets.Count;
			for (int i = 0; i < end; i++)
			{
				HitTarget(_gemsAsBC, _targets[i], damageModifier, false, false);
			}
			_cameraShaker.Shake(0.5f, new Vector3(2f, 10f, 0f), true);
		}
	}

	/// <summary>
	/// Spawns the beam effect and hides the gem's sprite and status icons 0.05 s later; the extra
	/// 0.117 s wait keeps the coroutine alive so the join in Play also covers it.
	/// </summary>
	private IEnumerator BeamOutGem(GemBC gem)
	{
		ObjectPool.instance.GetObjectForType(beamOuts[gem.character], false, gem.transform.position, true);
		yield return new WaitForSeconds(1f / 20f);
		gem.animator.gameObject.SetActive(false);
		gem.statusIcons.gameObject.SetActive(false);
		yield return new WaitForSeconds(0.117f);
	}
}
