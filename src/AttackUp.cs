/// <summary>
/// Raises the holder's attack modifier by the game settings' attackUpModifier for its rounds,
/// through the StatModifier.
/// </summary>
public class AttackUp : StatusEffect {
	public override void Apply() {
		AddStatModifier(CharacterStatsType.Attack, GameSettings.instance.attackUpModifier);
	}

	public override bool lasting { get { return false; } }

	public override StatusEffectType type { get { return StatusEffectType.Buff; } }
}
