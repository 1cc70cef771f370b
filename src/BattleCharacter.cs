using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;

/// <summary>
/// A fighter, party member or enemy. Hit points and stats live in its CharacterStats, damage
/// arrives through DoDamage and death through MarkAsDead. Its reactions (hit, heal, death,
/// activate, idle) run one at a time as sequences on the BattleController: starting one stops
/// the running one and calls that one's finisher.
/// </summary>
public class BattleCharacter : MonoBehaviour {
	public AEAnimationControllerTk2d animator;
	public CharacterStats stats;
	public Sortable sortable;
	public tk2dUIItem uiItem;
	public Transform frontPositionTransform;
	public string characterName;
	public CharacterColor color;
	public int xpReward;
	public List<Ability> abilities = new List<Ability>();
	public BattleCharacterProperties properties = new BattleCharacterProperties();
	public BattleCharacterAnimations animations = new BattleCharacterAnimations();
	public BattleCharacterSounds sounds = new BattleCharacterSounds();
	public BattleCharacterEffects effects = new BattleCharacterEffects();
	/// <summary>
	/// While set, no new sequence starts (scripted scenes keep the character's pose).
	/// </summary>
	public bool ignoreSequences;

	public event Action<BattleCharacter> Death;
	public event Action<BattleCharacter> DeathComplete;
	public event Action<int, bool> DamageDealt;
	public event Action<int, bool, List<BattleCharacter>, IAction> DamageDealtFrom;
	public event Action<int, bool> DealDamage;
	public event Action<int, bool, BattleCharacter> DealDamageTo;
	public event Action<int> Healed;
	public event Action<StatusEffect> StatusEffectAdded;
	public event Action<StatusEffect> StatusEffectRemoved;

	protected IEnumerator curSequence;
	protected FinishSequence finishSequence;
	protected IEnumerator flashHitEnumerator;
	protected Tweener hurtTween;
	protected Tweener deathTween;
	protected TintTween _curTintTween;
	protected List<TintTween> _tintTweens = new List<TintTween>();
	protected Color hurtTintColor = new Color(0.8f, 0f, 0f, 0.5f);

	private bool _inBattle;
	private List<StatusEffect> _statusEffects = new List<StatusEffect>();
	private Dictionary<Type, int> _resistances = new Dictionary<Type, int>();
	private Dictionary<StatusEffectType, int> _typeResistances = new Dictionary<StatusEffectType, int>();
	private BattleController _battle;

	protected virtual void Awake() {
		if(stats == null) {
			stats = GetComponent<CharacterStats>();
		}
	}

	#region Damage, heal and death

	/// <summary>
	/// Takes the damage off the hit points and tells the listeners; from and action name the
	/// attackers and their action when there are any. Death is left to the caller (MarkAsDead).
	/// </summary>
	public void DoDamage(DamageResult result, bool blocked, List<BattleCharacter> from = null, IAction action = null) {
		stats.hitPoints -= result.damage;
		BattleHelper.ShowDamagePoints(this, result.damage, result.isCritical);
		if(blocked) {
			PlaySound(sounds.blockSounds);
		}
		if(DamageDealt != null) {
			DamageDealt(result.damage, blocked);
		}
		if(from != null && from.Count > 0) {
			if(DamageDealtFrom != null) {
				DamageDealtFrom(result.damage, blocked, from, action);
			}
			foreach(BattleCharacter attacker in from) {
				if(attacker.DealDamage != null) {
					attacker.DealDamage(result.damage, result.isCritical);
				}
				if(attacker.DealDamageTo != null) {
					attacker.DealDamageTo(result.damage, result.isCritical, this);
				}
			}
		}
		UpdateIdleState();
	}

	/// <summary>
	/// Heals up to full hit points; -1 heals to full.
	/// </summary>
	public void Heal(int amount) {
		int missing = stats.calculatedHitPoints - stats.hitPoints;
		if(amount < 0 || amount > missing) {
			amount = missing;
		}
		stats.hitPoints += amount;
		if(amount > 0) {
			BattleHelper.ShowHealPoints(this, amount);
		}
		if(Healed != null) {
			Healed(amount);
		}
		UpdateIdleState();
	}

	/// <summary>
	/// Drops the hit points to 0, marks the character fallen, raises Death and plays the death
	/// sequence, whose end raises DeathComplete. A fallen character is not marked again.
	/// </summary>
	public virtual void MarkAsDead() {
		if(properties.isFallen) {
			return;
		}
		stats.hitPoints = 0;
		properties.isFallen = true;
		properties.isTargetable = false;
		RemoveAllStatusEffects();
		if(Death != null) {
			Death(this);
		}
		// The foe whose fall wins a battle with an end event stays up for it: that event plays its death.
		BattleController battle = BattleController.instance;
		if(battle != null && battle.battleFinished && battle.encounter.endEvent != null && battle.startingEnemies.Contains(this)) {
			return;
		}
		PlayDeath();
	}

	protected void OnDeathComplete() {
		if(DeathComplete != null) {
			DeathComplete(this);
		}
	}

	#endregion

	#region Status effects

	/// <summary>
	/// Adds an effect of the given StatusEffect type for numRounds round ends (-1: until the battle
	/// ends), unless a resistance roll (percent) stops it. Taking an effect again restarts it with
	/// the longer of the two durations.
	/// </summary>
	public virtual void AddStatusEffect(Type type, int numRounds = -1, string iconSprite = "") {
		if(type == null || stats.isDead) {
			return;
		}
		StatusEffect effect = (StatusEffect)Activator.CreateInstance(type);
		int resistance = GetResistance(_resistances, type) + GetResistance(_typeResistances, effect.type);
		if(resistance > 0 && UnityEngine.Random.Range(0, 100) < resistance) {
			return;
		}
		StatusEffect held = _statusEffects.Find(e => e.GetType() == type);
		if(held != null) {
			numRounds = held.rounds < 0 || numRounds < 0 ? -1 : Mathf.Max(held.rounds, numRounds);
			RemoveStatusEffect(held);
		}
		effect.Init(this, numRounds, iconSprite);
		if(effect.lasting) {
			_statusEffects.Add(effect);
			ListenToBattle(true);
			if(StatusEffectAdded != null) {
				StatusEffectAdded(effect);
			}
		}
		effect.Apply();
		RefreshStatusFlags();
	}

	public void AddStatusEffectResistance(Type type, int probability) {
		if(type != null) {
			_resistances[type] = GetResistance(_resistances, type) + probability;
		}
	}

	public void AddStatusEffectTypeResistance(StatusEffectType type, int probability) {
		_typeResistances[type] = GetResistance(_typeResistances, type) + probability;
	}

	public void RemoveStatusEffectsByType(StatusEffectType type) {
		foreach(StatusEffect effect in _statusEffects.FindAll(e => e.type == type)) {
			RemoveStatusEffect(effect);
		}
	}

	public void RemoveAllStatusEffects() {
		while(_statusEffects.Count > 0) {
			RemoveStatusEffect(_statusEffects[_statusEffects.Count - 1]);
		}
	}

	private void RemoveStatusEffect(StatusEffect effect) {
		if(!_statusEffects.Remove(effect)) {
			return;
		}
		effect.Remove();
		RefreshStatusFlags();
		if(StatusEffectRemoved != null) {
			StatusEffectRemoved(effect);
		}
		if(_statusEffects.Count == 0) {
			ListenToBattle(false);
		}
	}

	private void HandleRoundEnded() {
		foreach(StatusEffect effect in new List<StatusEffect>(_statusEffects)) {
			if(_statusEffects.Contains(effect) && effect.Tick()) {
				RemoveStatusEffect(effect);
			}
		}
	}

	private void ListenToBattle(bool listen) {
		if(listen && _battle == null && BattleController.instance != null) {
			_battle = BattleController.instance;
			_battle.RoundEnded += HandleRoundEnded;
			_battle.BattleEnded += RemoveAllStatusEffects;
		} else if(!listen && _battle != null) {
			_battle.RoundEnded -= HandleRoundEnded;
			_battle.BattleEnded -= RemoveAllStatusEffects;
			_battle = null;
		}
	}

	private void RefreshStatusFlags() {
		bool paralyzed = false;
		bool knockedOut = false;
		foreach(StatusEffect effect in _statusEffects) {
			paralyzed |= effect.paralyzes;
			knockedOut |= effect.knocksOut;
		}
		if(paralyzed != properties.isParalyzed || knockedOut != properties.isKnockedOut) {
			properties.isParalyzed = paralyzed;
			properties.isKnockedOut = knockedOut;
			UpdateIdleState();
		}
	}

	private static int GetResistance<T>(Dictionary<T, int> resistances, T key) {
		int value;
		resistances.TryGetValue(key, out value);
		return value;
	}

	#endregion

	#region Abilities

	public Ability GetAbilityByName(string abilityName) {
		return abilities.Find(a => a.name == abilityName);
	}

	public int GetAbilityUpgradeLevel(IAction action) {
		int upgradeLevel = 0;
		foreach(AbilityUpgrade upgrade in GetLearnedUpgrades(action)) {
			upgradeLevel = Mathf.Max(upgradeLevel, upgrade.upgradeLevel);
		}
		return upgradeLevel;
	}

	public float GetAbilityDamageBonus(IAction action) {
		float bonus = 0;
		foreach(AbilityUpgrade upgrade in GetLearnedUpgrades(action)) {
			bonus += upgrade.damageBonus;
		}
		return bonus;
	}

	public int GetAbilityDurationBonus(IAction action) {
		int bonus = 0;
		foreach(AbilityUpgrade upgrade in GetLearnedUpgrades(action)) {
			bonus += upgrade.durationBonus;
		}
		return bonus;
	}

	/// <summary>
	/// An ability's star cost less its learned discounts, plus the battle's pending discount for
	/// the next action (negative lowers it); never below 0. Other actions cost no stars.
	/// </summary>
	public int GetAbilityStarCost(IAction action) {
		Ability ability = action as Ability;
		if(ability == null) {
			return 0;
		}
		int cost = ability.starCost;
		foreach(AbilityUpgrade upgrade in GetLearnedUpgrades(action)) {
			cost -= upgrade.starCostDiscount;
		}
		if(BattleController.instance != null) {
			cost += BattleController.instance.nextActionDiscount;
		}
		return Mathf.Max(0, cost);
	}

	/// <summary>
	/// The upgrades of the ability among the rewards this character's level has given.
	/// </summary>
	private List<AbilityUpgrade> GetLearnedUpgrades(IAction action) {
		List<AbilityUpgrade> upgrades = new List<AbilityUpgrade>();
		Ability ability = action as Ability;
		CharacterLevel characterLevel = level;
		if(ability == null || characterLevel == null) {
			return upgrades;
		}
		foreach(int id in characterLevel.data.rewards) {
			LevelUpReward reward = characterLevel.levelTable.GetReward(id);
			if(reward != null && reward.type == LevelUpRewardType.AbilityUpgrade && reward.ability == ability) {
				upgrades.Add(reward.abilityUpgrade);
			}
		}
		return upgrades;
	}

	#endregion

	#region Sequences

	public void PlayHit() {
		StartSequence(PlayHitSequence(), FinishHit);
	}

	public void PlayHeal() {
		StartSequence(PlayHealSequence(), ReturnToIdle);
	}

	public void PlayDeath() {
		StartSequence(PlayDeathSequence(), FinishDeath);
	}

	/// <summary>
	/// Enters battle (battle idles) and draws weapons.
	/// </summary>
	public void PlayActivate() {
		inBattle = true;
		StartSequence(PlayActivateSequence(), FinishActivate);
	}

	/// <summary>
	/// Leaves battle (explore idle) and puts weapons away.
	/// </summary>
	public void PlayDeactivate() {
		inBattle = false;
		StartSequence(PlayDeactivateSequence(), FinishDeactivate);
	}

	public void PlayIdle(bool forcePlay = true) {
		StartSequence(PlayIdleSequence(forcePlay), null);
	}

	/// <summary>
	/// Stops the running sequence and, with callFinish, calls its finisher.
	/// </summary>
	public void StopCurrentSequence(bool callFinish = true) {
		IEnumerator sequence = curSequence;
		FinishSequence finish = finishSequence;
		curSequence = null;
		finishSequence = null;
		if(sequence != null) {
			host.StopCoroutine(sequence);
		}
		if(callFinish && finish != null) {
			finish();
		}
	}

	public IEnumerator WaitForCurrentSequence() {
		while(curSequence != null) {
			yield return null;
		}
	}

	public void FlashHit(float duration = 0.1f) {
		if(flashHitEnumerator != null) {
			host.StopCoroutine(flashHitEnumerator);
		}
		flashHitEnumerator = FlashHitSequence(duration);
		host.StartCoroutine(flashHitEnumerator);
	}

	protected virtual IEnumerator PlayHitSequence() {
		FlashHit();
		if(effects.hitParticlePrefab != null) {
			ObjectPool.instance.GetObjectForType(effects.hitParticlePrefab.name, false, center);
		}
		PlaySound(sounds.hurtSounds);
		AEAnimationTk2d anim = PlayClip(properties.isParalyzed ? animations.hitParalyzed : animations.hit);
		while(anim != null && anim.isPlaying) {
			yield return null;
		}
		StopCurrentSequence();
	}

	protected virtual void FinishHit() {
		ReturnToIdle();
	}

	protected virtual IEnumerator PlayHealSequence() {
		PlaySound(sounds.healedSounds);
		AEAnimationTk2d anim = PlayClip("healed");
		while(anim != null && anim.isPlaying) {
			yield return null;
		}
		StopCurrentSequence();
	}

	/// <summary>
	/// The death clip plays while the character fades to white; then its death particles appear.
	/// </summary>
	protected virtual IEnumerator PlayDeathSequence() {
		PlaySound(sounds.deathSounds);
		animator.returnToDefault = false;
		AEAnimationTk2d anim = PlayClip(animations.death);
		AEAnimationControllerTk2dNew animatorNew = animator as AEAnimationControllerTk2dNew;
		if(anim != null && animatorNew != null) {
			animatorNew.tintColor = new Color(1f, 1f, 1f, 0f);
			deathTween = HOTween.To(animatorNew, anim.duration, new TweenParms().Prop("tintColor", Color.white).Ease(EaseType.Linear));
		}
		while(anim != null && anim.isPlaying) {
			yield return null;
		}
		if(effects.deathParticlePrefab != null) {
			ObjectPool.instance.GetObjectForType(effects.deathParticlePrefab.name, false, center);
		}
		StopCurrentSequence();
	}

	protected virtual void FinishDeath() {
		if(deathTween != null) {
			deathTween.Kill();
			deathTween = null;
		}
		ClearTints();
		OnDeathComplete();
	}

	protected virtual IEnumerator PlayActivateSequence() {
		PlaySound(sounds.activateSounds);
		AEAnimationTk2d anim = PlayClip(animations.activate);
		while(anim != null && anim.isPlaying) {
			yield return null;
		}
		StopCurrentSequence();
	}

	protected virtual void FinishActivate() {
		ReturnToIdle();
	}

	protected virtual IEnumerator PlayDeactivateSequence() {
		PlaySound(sounds.deactivateSounds);
		AEAnimationTk2d anim = PlayClip(animations.deactivate);
		while(anim != null && anim.isPlaying) {
			yield return null;
		}
		StopCurrentSequence();
	}

	protected virtual void FinishDeactivate() {
		ReturnToIdle();
	}

	protected virtual IEnumerator PlayIdleSequence(bool forcePlay = true) {
		UpdateIdleState();
		animator.PlayDefault(forcePlay);
		StopCurrentSequence();
		yield break;
	}

	protected virtual IEnumerator FlashHitSequence(float duration) {
		AEAnimationControllerTk2dNew animatorNew = animator as AEAnimationControllerTk2dNew;
		if(animatorNew != null) {
			animatorNew.SetTintColor(Color.white);
		}
		yield return new WaitForSeconds(duration);
		if(animatorNew != null && hurtTween == null && _curTintTween == null) {
			animatorNew.UseOriginalMaterial();
		}
		flashHitEnumerator = null;
	}

	private void StartSequence(IEnumerator sequence, FinishSequence finish) {
		if(ignoreSequences) {
			return;
		}
		StopCurrentSequence();
		curSequence = sequence;
		finishSequence = finish;
		host.StartCoroutine(sequence);
	}

	/// <summary>
	/// Plays a clip the animator has and returns its animation; null when it has no such clip.
	/// </summary>
	private AEAnimationTk2d PlayClip(string clip) {
		if(animator.GetClipByName(clip) == null) {
			return null;
		}
		animator.Play(clip, true);
		return animator.currentAnim;
	}

	private void PlaySound(List<AudioClip> clips) {
		if(clips.Count > 0) {
			GFAudioManager.instance.PlayClip(clips[UnityEngine.Random.Range(0, clips.Count)]);
		}
	}

	private void ReturnToIdle() {
		UpdateIdleState();
		animator.PlayDefault();
	}

	/// <summary>
	/// Sequences run on the BattleController so they go on while this object is inactive.
	/// </summary>
	private MonoBehaviour host {
		get { return BattleController.instance != null ? (MonoBehaviour)BattleController.instance : this; }
	}

	#endregion

	#region Idle state and tints

	/// <summary>
	/// Picks the idle clip (explore, hurt at 25% hit points or less, paralyzed or battle idle).
	/// While hurt the tint pulses towards hurtTintColor and a status effect's pulse waits.
	/// </summary>
	protected virtual void UpdateIdleState() {
		bool hurt = !stats.isDead && stats.hitPointsPercent <= 0.25f;
		string clip = !inBattle ? animations.idle : hurt ? animations.idleHurt : properties.isParalyzed ? animations.idleBattleParalyzed : animations.idleBattle;
		AEClipTemplate idle = animator.GetClipByName(clip);
		if(idle != null) {
			animator.defaultClip = idle;
		}
		AEAnimationControllerTk2dNew animatorNew = animator as AEAnimationControllerTk2dNew;
		if(animatorNew == null) {
			return;
		}
		if(hurt) {
			if(_curTintTween != null) {
				_curTintTween.tween.Pause();
			}
			if(hurtTween == null) {
				animatorNew.tintColor = Color.clear;
				hurtTween = HOTween.To(animatorNew, 0.75f, new TweenParms().Prop("tintColor", hurtTintColor).Ease(EaseType.EaseInOutSine).Loops(-1, LoopType.Yoyo));
			}
		} else {
			if(hurtTween != null) {
				hurtTween.Kill();
				hurtTween = null;
			}
			if(_curTintTween == null) {
				animatorNew.UseOriginalMaterial();
			} else if(_curTintTween.tween.isPaused) {
				animatorNew.tintColor = _curTintTween.from;
				_curTintTween.tween.Restart();
			}
		}
	}

	public void ForceUpdateIdleState() {
		UpdateIdleState();
	}

	/// <summary>
	/// Starts a pulse towards pulseColor; the newest pulse shows, the others wait.
	/// </summary>
	public TintTween AddTint(Color pulseColor) {
		AEAnimationControllerTk2dNew animatorNew = animator as AEAnimationControllerTk2dNew;
		if(animatorNew == null) {
			return null;
		}
		if(_curTintTween != null) {
			_curTintTween.tween.Pause();
		}
		TintTween tint = new TintTween(new Color(pulseColor.r, pulseColor.g, pulseColor.b, 0f), pulseColor);
		animatorNew.tintColor = tint.from;
		tint.tween = HOTween.To(animatorNew, tint.time, new TweenParms().Prop("tintColor", tint.to).Ease(EaseType.EaseInOutSine).Loops(-1, LoopType.Yoyo));
		_tintTweens.Add(tint);
		_curTintTween = tint;
		UpdateIdleState();
		return tint;
	}

	public void RemoveTint(TintTween tint) {
		if(tint == null || !_tintTweens.Remove(tint)) {
			return;
		}
		tint.tween.Kill();
		if(_curTintTween == tint) {
			_curTintTween = _tintTweens.Count > 0 ? _tintTweens[_tintTweens.Count - 1] : null;
		}
		UpdateIdleState();
	}

	private void ClearTints() {
		if(hurtTween != null) {
			hurtTween.Kill();
			hurtTween = null;
		}
		while(_tintTweens.Count > 0) {
			_tintTweens[_tintTweens.Count - 1].tween.Kill();
			_tintTweens.RemoveAt(_tintTweens.Count - 1);
		}
		_curTintTween = null;
		AEAnimationControllerTk2dNew animatorNew = animator as AEAnimationControllerTk2dNew;
		if(animatorNew != null) {
			animatorNew.UseOriginalMaterial();
		}
	}

	#endregion

	/// <summary>
	/// Makes a used character ready again: full hit points, no effects, tweens or sequence, not
	/// fallen, out of battle.
	/// </summary>
	public virtual void Reset() {
		StopCurrentSequence(false);
		RemoveAllStatusEffects();
		if(deathTween != null) {
			deathTween.Kill();
			deathTween = null;
		}
		if(flashHitEnumerator != null) {
			host.StopCoroutine(flashHitEnumerator);
			flashHitEnumerator = null;
		}
		ClearTints();
		stats.Reset();
		properties.isFallen = false;
		properties.isTargetable = true;
		properties.isInvincible = false;
		animator.gameObject.SetActive(true);
		animator.enabled = true;
		animator.returnToDefault = true;
		AEAnimationControllerTk2dNew animatorNew = animator as AEAnimationControllerTk2dNew;
		if(animatorNew != null) {
			animatorNew.ResetMaterials();
		}
		inBattle = false;
	}

	public void SetScale(float scale) {
		transform.localScale = new Vector3(scale, scale, 1f);
	}

	public bool inBattle {
		get { return _inBattle; }
		set {
			_inBattle = value;
			UpdateIdleState();
		}
	}

	public bool uiItemEnabled {
		get { return uiItem.enabled; }
		set { uiItem.enabled = value; }
	}

	public DirectionControls direction { get { return GetComponent<DirectionControls>(); } }
	public MovementControls movement { get { return GetComponent<MovementControls>(); } }
	public CharacterLevel level { get { return GetComponent<CharacterLevel>(); } }
	public CharacterBadges badges { get { return GetComponent<CharacterBadges>(); } }
	public LootDropper lootDropper { get { return GetComponent<LootDropper>(); } }
	public ThreatMeter threatMeter { get { return GetComponent<ThreatMeter>(); } }
	public BattleCharacterStatusIcons statusIcons { get { return GetComponentInChildren<BattleCharacterStatusIcons>(true); } }
	public EnemyHealthBar healthBar { get { return GetComponentInChildren<EnemyHealthBar>(true); } }

	/// <summary>
	/// The bounds of the animator's collider.
	/// </summary>
	public virtual Bounds bounds {
		get {
			Collider2D collider = animator.GetComponent<Collider2D>();
			return collider != null ? collider.bounds : new Bounds(transform.position, Vector3.zero);
		}
	}

	public virtual Vector3 center { get { return bounds.center; } }
	public virtual Vector3 top { get { return center + new Vector3(0f, bounds.size.y * 0.5f, 0f); } }
	public Vector3 hitPointsPosition { get { return top; } }
	public Vector3 frontPosition { get { return frontPositionTransform != null ? frontPositionTransform.position : transform.position; } }
}
