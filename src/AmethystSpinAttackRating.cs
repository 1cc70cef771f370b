/// <summary>
/// Three ratings in rising order, Bad, Good and Great, valued 0 to 2.
/// </summary>
public enum AmethystSpinAttackRating {
	Bad,
	Good,
	Great
}
