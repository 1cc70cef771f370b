/// <summary>
/// A knockout blow: the holder loses all its hit points and dies at once.
/// </summary>
public class KnockoutKill : StatusEffect {
	public override void Apply() {
		_character.DoDamage(new DamageResult(_character.stats.hitPoints, false), false);
		_character.MarkAsDead();
	}

	public override bool lasting { get { return false; } }
}
