/// <summary>
/// Five kinds of battle message, valued 0 to 4 in declared order.
/// </summary>
public enum BattleMessageType {
	Positive,
	Negative,
	Lucky,
	Other,
	Escape
}
