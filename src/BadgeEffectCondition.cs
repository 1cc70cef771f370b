/// <summary>
/// When a badge effect fires; NONE applies it for as long as the badge is worn.
/// </summary>
public enum BadgeEffectCondition {
	NONE,
	OnAttack,
	OnDefend,
	OnBlock,
	OnDefeat,
	OnBattleStart,
	OnTurnStart
}
