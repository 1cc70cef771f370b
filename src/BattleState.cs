/// <summary>
/// Twelve battle states; NullState is 0 and so the enum's default.
/// </summary>
public enum BattleState {
	NullState,
	PreparingForBattle,
	StartRound,
	SelectingAction,
	SelectingTargets,
	WaitingForAction,
	WaitingForEnemyTurn,
	EndTurn,
	EndRound,
	Victory,
	Loss,
	Escape
}
