/// <summary>
/// One hit's outcome: the hit points taken and whether it was a critical hit.
/// </summary>
public class DamageResult {
	public int damage;
	public bool isCritical;

	public DamageResult(int damage, bool isCritical) {
		this.damage = damage;
		this.isCritical = isCritical;
	}
}
