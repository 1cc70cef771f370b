/// <summary>
/// Auto: the currency counter hides itself after a change; Manual: it stays until hidden (as in a shop).
/// </summary>
public enum CurrencyCounterMode {
	Auto,
	Manual
}
