/// <summary>
/// What a LevelUpReward gives (see CharacterLevel.ApplyReward).
/// </summary>
public enum LevelUpRewardType {
	Stat,
	StatBonus,
	Ability,
	AbilityUpgrade,
	Item,
	LightBits,
	BadgeSlot,
	WalletUpgrade
}
