/*
 * A plain serializable record for one badge effect. It holds a type, condition and target, typed
 * value slots, parallel colour and bonus lists, and a probability that defaults to 100.
 */
using System;
using System.Collections.Generic;
[Serializable]
public class BadgeEffect
{
    public BadgeEffectType type;

    public BadgeEffectCondition condition;

    public BadgeEffectTarget target;

    public CharacterStatsType characterStatType;

    public CharacterColor characterColor;

    public int intValue;

    public float floatValue;

    public bool boolValue;

    public StatusEffectType statusType;

    public string statusEffectType = string.Empty;

    public List<CharacterColor> colors = new List<CharacterColor>();

    public List<int> colorBonuses = new List<int>();

    public int probability = 100;
}
