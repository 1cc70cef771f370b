/// <summary>
/// Lowers the holder's attack modifier by the game settings' attackDownModifier for its rounds,
/// through the StatModifier.
/// </summary>
public class AttackDown : StatusEffect {
	public override void Apply() {
		AddStatModifier(CharacterStatsType.Attack, GameSettings.instance.attackDownModifier);
	}

	public override bool lasting { get { return false; } }
}
