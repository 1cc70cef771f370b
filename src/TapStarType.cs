/// <summary>
/// The two kinds of tap star: offensive or defensive.
/// </summary>
public enum TapStarType {
	Offensive,
	Defensive
}
