using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The base of every ability and item effect, taken from the pool for one use: Init, Play, Done.
/// It deals the hits and keeps the timed tap window: a tap inside the window chains the caster's
/// next hit or, for a party member under attack, blocks the hit. A tap just before the window is
/// too early and costs the window; one just after it is too late.
/// </summary>
public class ActionEffect : MonoBehaviour {
	// Taps this long before a window or after it count as early or late.
	public const float DEFENSE_CANCEL_WINDOW_TIME = 0.25f;
	// A blocked hit deals this share of its damage.
	private const float BLOCKED_DAMAGE_MODIFIER = 0.5f;
	private const float ACTION_NAME_TIME = 1.5f;

	// Windows in a row that closed with no tap at all; TapStar shows a hint past a setting.
	public static int noTapAttemptsOffense;
	public static int noTapAttemptsDefense;

	public AudioClip hitSound;

	public event Action BonusTapped;

	protected BattleCharacter _caster;
	protected List<BattleCharacter> _targets;
	protected BattleController _battleController;
	protected IAction _action;
	protected ActionEffectCamera _actionCamera;

	protected bool checkForBonusTap;
	protected bool isBonusTap;
	protected bool lastHitBlocked;

	private bool _isActive;
	private bool _bonusIsDefense;
	private float _bonusTimeLeft;
	private float _lateTimeLeft;
	private float _lastTapTime = float.NegativeInfinity;

	public static float DEFENSE_TIME {
		get { return GameSettings.instance.defenseTime; }
	}

	public BattleCharacter caster {
		get { return _caster; }
	}

	public List<BattleCharacter> targets {
		get { return _targets; }
	}

	public virtual void Init(BattleCharacter caster, List<BattleCharacter> targets, BattleController battleController, IAction action) {
		_caster = caster;
		_targets = targets;
		_battleController = battleController;
		_action = action;
		_actionCamera = GetComponent<ActionEffectCamera>();
		_lastTapTime = float.NegativeInfinity;
		_isActive = true;
	}

	/// <summary>
	/// Shows the action's name over the battle for a moment; special abilities run it beside their
	/// own sequence.
	/// </summary>
	public virtual IEnumerator Play() {
		string text = _action.actionName;
		if(!string.IsNullOrEmpty(_action.actionNameKey)) {
			text = Language.Get(_action.actionNameKey, "ITEMS,ABILITIES,ACHIEVEMENTS");
		}
		GUILabelManager.instance.ShowLabel(text, TextAnchor.UpperCenter, new Vector3(0f, -10f, 0f), ACTION_NAME_TIME, false, "UI", "GUI");
		yield return new WaitForSeconds(ACTION_NAME_TIME);
	}

	/// <summary>
	/// Ends the use, before the effect goes back to the pool.
	/// </summary>
	public virtual void Done() {
		Reset();
		_isActive = false;
		_caster = null;
		_targets = null;
		_battleController = null;
		_action = null;
	}

	protected virtual void Reset() {
		checkForBonusTap = false;
		isBonusTap = false;
		lastHitBlocked = false;
		_lateTimeLeft = 0f;
	}

	protected virtual void Update() {
		if(!_isActive) {
			return;
		}
		if(Input.GetMouseButtonDown(0)) {
			if(checkForBonusTap) {
				checkForBonusTap = false;
				isBonusTap = true;
				BonusTap();
			} else if(_lateTimeLeft > 0f) {
				_lateTimeLeft = 0f;
				LateBonusTap();
			} else {
				_lastTapTime = Time.time;
			}
		}
		if(checkForBonusTap) {
			_bonusTimeLeft -= Time.deltaTime;
			if(_bonusTimeLeft <= 0f) {
				checkForBonusTap = false;
				_lateTimeLeft = DEFENSE_CANCEL_WINDOW_TIME;
				if(_bonusIsDefense) {
					noTapAttemptsDefense++;
				} else {
					noTapAttemptsOffense++;
				}
			}
		} else if(_lateTimeLeft > 0f) {
			_lateTimeLeft -= Time.deltaTime;
		}
	}

	/// <summary>
	/// Opens a tap window of the given length. It stays shut (checkForBonusTap false) when the
	/// player tapped just before it.
	/// </summary>
	protected void StartBonusCheck(float time, bool isDefense = false) {
		_bonusIsDefense = isDefense;
		isBonusTap = false;
		_lateTimeLeft = 0f;
		if(Time.time - _lastTapTime <= DEFENSE_CANCEL_WINDOW_TIME) {
			_lastTapTime = float.NegativeInfinity;
			checkForBonusTap = false;
			EarlyBonusTap();
			return;
		}
		checkForBonusTap = true;
		_bonusTimeLeft = time;
	}

	protected virtual void BonusTap() {
		ClearNoTapAttempts();
		if(BonusTapped != null) {
			BonusTapped();
		}
	}

	protected virtual void EarlyBonusTap() {
		ClearNoTapAttempts();
	}

	protected virtual void LateBonusTap() {
		ClearNoTapAttempts();
	}

	private void ClearNoTapAttempts() {
		if(_bonusIsDefense) {
			noTapAttemptsDefense = 0;
		} else {
			noTapAttemptsOffense = 0;
		}
	}

	protected void HitTarget(BattleCharacter caster, BattleCharacter target, float damageModifier, bool markAsDead = false, bool canBeBlocked = true) {
		HitTarget(new List<BattleCharacter> { caster }, target, damageModifier, markAsDead, canBeBlocked);
	}

	/// <summary>
	/// Damages the target by BattleHelper's formula. A party member who tapped in the window
	/// blocks: half the damage and no hit reaction. markAsDead lets a killed target fall at once.
	/// </summary>
	protected void HitTarget(List<BattleCharacter> casters, BattleCharacter target, float damageModifier, bool markAsDead = false, bool canBeBlocked = true) {
		lastHitBlocked = canBeBlocked && isBonusTap && target.properties.canBlock && _battleController.players.Contains(target);
		DoDamage(casters, target, lastHitBlocked ? damageModifier * BLOCKED_DAMAGE_MODIFIER : damageModifier, lastHitBlocked);
		if(!lastHitBlocked) {
			HitTargetEnemy(target);
		}
		if(markAsDead && target.stats.isDead) {
			target.MarkAsDead();
		}
	}

	/// <summary>
	/// The target's hit reaction and this effect's hit sound, without damage.
	/// </summary>
	protected void HitTargetEnemy(BattleCharacter target) {
		target.PlayHit();
		if(hitSound != null) {
			GFAudioManager.instance.PlayClip(hitSound);
		}
	}

	/// <summary>
	/// Damage without a hit reaction or a block.
	/// </summary>
	protected void DoDamage(BattleCharacter caster, BattleCharacter target, float damageModifier) {
		DoDamage(new List<BattleCharacter> { caster }, target, damageModifier, false);
	}

	private void DoDamage(List<BattleCharacter> casters, BattleCharacter target, float damageModifier, bool blocked) {
		target.DoDamage(BattleHelper.CalculateDamage(casters, target, damageModifier), blocked, casters, _action);
	}
}
