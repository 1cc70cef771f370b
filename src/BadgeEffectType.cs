/// <summary>
/// What a badge effect does (see CharacterBadge.ProcessEffect).
/// </summary>
public enum BadgeEffectType {
	StatusEffect,
	StatBonus,
	StarPointBonus,
	XPBonus,
	ColorAttackBonus,
	ColorDefenseBonus,
	ColorLuckBonus,
	RestoreHitPoints,
	StatusEffectTypeResistance,
	StatusEffectResistance
}
