/// <summary>
/// Raises the holder's attack modifier by 0.5 for its rounds, through the StatModifier.
/// </summary>
public class AttackUp : StatusEffect {
	public override void Apply() {
		AddStatModifier(CharacterStatsType.Attack, 0.5f);
	}

	public override bool lasting { get { return false; } }

	public override StatusEffectType type { get { return StatusEffectType.Buff; } }
}
