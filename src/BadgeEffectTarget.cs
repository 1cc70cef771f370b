/// <summary>
/// Who a badge status effect goes to: the wearer, or the other side of the attack that triggered it.
/// </summary>
public enum BadgeEffectTarget {
	Self,
	Target
}
