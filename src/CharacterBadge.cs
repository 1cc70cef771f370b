/*
 * Applies one badge's effects to the battle character on the same object. Init applies each
 * unconditional effect at once and subscribes one handler per distinct trigger condition to
 * character or battle events. Each handler calls ProcessEffects, which rolls every effect of that
 * condition against its probability and passes the ones that succeed to ProcessEffect. OnDestroy
 * undoes the lasting unconditional effects and unsubscribes the handlers, and the badge setter
 * runs OnDestroy and then Init, so swapping badges leaves no stale bonuses or subscriptions.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CharacterBadge : MonoBehaviour
{
    public BattleCharacter battleCharacter;

    /// <summary>
    /// Set on quit so that OnDestroy does no unhooking or stat reversal while the application shuts
    /// down.
    /// </summary>
    private bool _applicationQuit;

    [SerializeField]
    private Badge _badge;
    /// <summary>
    /// Assigning the same badge again does nothing; for a different badge, the old one's effects
    /// are reversed and its handlers removed before the new one is applied.
    /// </summary>
    public Badge badge
    {
        get { return _badge; }
        set
        {
            if (value == _badge)
            {
                return;
            }
            OnDestroy();
            _badge = value;
            Init();
        }
    }

    private void Awake()
    {
        // Falls back to a BattleCharacter on the same object when none was assigned, since every
        // effect and subscription goes through battleCharacter.
        if (battleCharacter == null)
        {
            battleCharacter = GetComponent<BattleCharacter>();
        }
        // Applies a badge already set on the component; with none set, Init returns without doing
        // anything.
        Init();
    }

    private void OnApplicationQuit()
    {
        _applicationQuit = true;
    }
    private void OnDestroy()
    {
        if (_applicationQuit || battleCharacter == null || _badge == null)
        {
            return;
        }

        // Undoes the lasting effects that Init applied, with reverse set, and removes the handler
        // for each condition that has one.
        int effectCount = _badge.effects.Count;
        for (int i = 0; i < effectCount; i++)
        {
            switch ((_badge.effects[i] as BadgeEffect).condition)
            {
                case BadgeEffectCondition.NONE:
                    // Passing reverse as true negates what Init added: a StatBonus of 15 added
                    // 0.15 and now adds -0.15.
                    ProcessEffect(_badge.effects[i], null, true);
                    break;

                case BadgeEffectCondition.OnAttack:
                    // This removal runs once for each effect of the condition, although Init
                    // subscribed only once; in C#, removing a handler that is no longer in the
                    // event's list has no effect.
                    battleCharacter.DealDamageTo -= HandleOnDealDamageTo;
                    break;

                case BadgeEffectCondition.OnDefend:
                    battleCharacter.DamageDealtFrom -= HandleOnDamageDealtFrom;
                    break;

                case BadgeEffectCondition.OnBlock:
                    battleCharacter.DamageDealtFrom -= HandleDamageDealtFromBlocked;
                    break;

                case BadgeEffectCondition.OnDefeat:
                    battleCharacter.Death -= HandleOnDeath;
                    break;

                case BadgeEffectCondition.OnBattleStart:
                    BattleController.instance.BattleStarted -= HandleBattleStarted;
                    (battleCharacter as GemBC).ReviveComplete -= HandleReviveComplete;
                    break;

                case BadgeEffectCondition.OnTurnStart:
                    BattleController.instance.PlayerTurnStarted -= HandlePlayerTurnStarted;
                    break;
            }
        }
    }

    private void Init()
    {
        if (_badge == null)
        {
            return;
        }

        // Tracks which conditions already have a handler, so two effects with the same condition
        // share one subscription, and ProcessEffects runs both of them when it fires.
        Dictionary<BadgeEffectCondition, bool> conditionsSet = new Dictionary<BadgeEffectCondition, bool>();

        foreach (BadgeEffect effect in _badge.effects)
        {
            // Unconditional effects are applied once here and stay until OnDestroy reverses them;
            // they never go through the probability roll.
            if (effect.condition == BadgeEffectCondition.NONE)
            {
                ProcessEffect(effect, null);
                continue;
            }
            if (conditionsSet.ContainsKey(effect.condition))
            {
                continue;
            }
            switch (effect.condition)
            {
                case BadgeEffectCondition.OnAttack:
                    battleCharacter.DealDamageTo += HandleOnDealDamageTo;
                    break;

                case BadgeEffectCondition.OnDefend:
                    battleCharacter.DamageDealtFrom += HandleOnDamageDealtFrom;
                    break;

                case BadgeEffectCondition.OnBlock:
                    battleCharacter.DamageDealtFrom += HandleDamageDealtFromBlocked;
                    break;

                case BadgeEffectCondition.OnDefeat:
                    battleCharacter.Death += HandleOnDeath;
                    break;

                case BadgeEffectCondition.OnBattleStart:
                    // Battle-start effects also run again when a revive completes, through
                    // HandleReviveComplete.
                    BattleController.instance.BattleStarted += HandleBattleStarted;
                    (battleCharacter as GemBC).ReviveComplete += HandleReviveComplete;
                    break;

                case BadgeEffectCondition.OnTurnStart:
                    BattleController.instance.PlayerTurnStarted += HandlePlayerTurnStarted;
                    break;
            }

            conditionsSet.Add(effect.condition, true);
        }
    }

    private void HandleReviveComplete(GemBC character)
    {
        // Only a revive that happens while the character is in battle re-runs the battle-start
        // effects.
        if (character.inBattle)
        {
            ProcessEffects(BadgeEffectCondition.OnBattleStart);
        }
    }
    private void HandlePlayerTurnStarted()
    {
        ProcessEffects(BadgeEffectCondition.OnTurnStart);
    }

    private void HandleBattleStarted()
    {
        ProcessEffects(BadgeEffectCondition.OnBattleStart);
    }

    private void HandleOnDealDamageTo(int amount, bool critical, BattleCharacter to)
    {
        // A target already dead when this event is raised gets no on-attack effects.
        if (!to.stats.isDead)
        {
            ProcessEffects(BadgeEffectCondition.OnAttack, to, false, critical);
        }
    }

    private void HandleOnDamageDealtFrom(int amount, bool blocked, List<BattleCharacter> from, IAction action)
    {
        // The first attacker in the list becomes the target of on-defend effects.
        ProcessEffects(BadgeEffectCondition.OnDefend, from[0]);
    }
    private void HandleDamageDealtFromBlocked(int amount, bool blocked, List<BattleCharacter> from, IAction action)
    {
        // Fires only for blocked hits, while HandleOnDamageDealtFrom fires for every hit, so a
        // badge with both conditions runs both sets on a block.
        if (blocked)
        {
            ProcessEffects(BadgeEffectCondition.OnBlock, from[0]);
        }
    }

    private void HandleOnDeath(BattleCharacter obj)
    {
        ProcessEffects(BadgeEffectCondition.OnDefeat);
    }

    /// <summary>
    /// Runs every effect of the given condition that passes its roll. Random.Range(0, 100) returns
    /// 0 to 99 and the effect runs when the roll is below probability, so probability 25 succeeds
    /// on 25 of the 100 values, 100 always succeeds and 0 never does.
    /// </summary>
    private void ProcessEffects(BadgeEffectCondition condition, BattleCharacter target = null, bool reverse = false, bool critical = false)
    {
        int effectCount = _badge.effects.Count;
        for (int i = 0; i < effectCount; i++)
        {
            BadgeEffect effect = _badge.effects[i] as BadgeEffect;
            if (effect.condition != condition || UnityEngine.Random.Range(0, 100) >= effect.probability)
            {
                continue;
            }

            // An on-attack effect with boolValue set runs only on critical hits.
            if (effect.condition == BadgeEffectCondition.OnAttack && !critical && effect.boolValue)
            {
                continue;
            }

            ProcessEffect(effect, target);
        }
    }

    /// <summary>
    /// Applies one effect or, with reverse, undoes it. Percent values are stored as whole numbers
    /// and scaled by 0.01. The reversible types add the negated amount, while status effects, star
    /// point drops and healing do nothing when reversed.
    /// </summary>
    private void ProcessEffect(BadgeEffect effect, BattleCharacter target = null, bool reverse = false)
    {
        switch (effect.type)
        {
            case BadgeEffectType.StatusEffect:
                if (!reverse)
                {
                    // Without a target, or when the effect targets Self, the status goes on the
                    // badge owner; effect.colors lists the colors that are not given the status.
                    if (effect.target == BadgeEffectTarget.Self || target == null)
                    {
                        if (!effect.colors.Contains(battleCharacter.color))
                        {
                            battleCharacter.AddStatusEffect(Type.GetType(effect.statusEffectType), effect.intValue, string.Empty);
                        }
                    }
                    else
                    {
                        if (!effect.colors.Contains(target.color))
                        {
                            target.AddStatusEffect(Type.GetType(effect.statusEffectType), effect.intValue, string.Empty);
                        }
                    }
                }
                break;

            case BadgeEffectType.StatBonus:
                battleCharacter.stats.AddToStatModifier(effect.characterStatType, effect.intValue * 0.01f * (reverse ? -1 : 1));
                break;

            case BadgeEffectType.StarPointBonus:
                if (!reverse)
                {
                    BattleHelper.DropItem(5, effect.intValue, target);
                }
                break;

            case BadgeEffectType.XPBonus:
                battleCharacter.level.xpBonus += effect.intValue * 0.01f * (reverse ? -1 : 1);
                break;

            case BadgeEffectType.ColorAttackBonus:
                // colors and colorBonuses are paired by index: colors [A, B] with bonuses [10, 20]
                // adds 0.10 for A and 0.20 for B.
                int colorCount = effect.colors.Count;
                for (int i = 0; i < colorCount; i++)
                {
                    battleCharacter.stats.AddToColorAttackBonus(effect.colors[i], effect.colorBonuses[i] * 0.01f * (reverse ? -1 : 1));
                }
                break;

            case BadgeEffectType.ColorDefenseBonus:
                colorCount = effect.colors.Count;
                for (int i = 0; i < colorCount; i++)
                {
                    battleCharacter.stats.AddToColorDefenseBonus(effect.colors[i], effect.colorBonuses[i] * 0.01f * (reverse ? -1 : 1));
                }
                break;

            case BadgeEffectType.ColorLuckBonus:
                colorCount = effect.colors.Count;
                for (int i = 0; i < colorCount; i++)
                {
                    battleCharacter.stats.AddToColorLuckBonus(effect.colors[i], effect.colorBonuses[i] * 0.01f * (reverse ? -1 : 1));
                }
                break;

            case BadgeEffectType.RestoreHitPoints:
                if (!reverse && !battleCharacter.stats.isDead)
                {
                    // Checked before Heal, so that a character that was idling is put back into
                    // its idle animation afterwards.
                    bool idling = battleCharacter.animator.currentClip == battleCharacter.animator.defaultClip;
                    battleCharacter.Heal(effect.intValue);
                    if (idling)
                    {
                        battleCharacter.PlayIdle(true);
                    }
                }
                break;

            case BadgeEffectType.StatusEffectTypeResistance:
                // The resistance amount comes from effect.probability, not from intValue.
                battleCharacter.AddStatusEffectTypeResistance(effect.statusType, reverse ? -effect.probability : effect.probability);
                break;

            case BadgeEffectType.StatusEffectResistance:
                battleCharacter.AddStatusEffectResistance(Type.GetType(effect.statusEffectType), reverse ? -effect.probability : effect.probability);
                break;
        }
    }
}
