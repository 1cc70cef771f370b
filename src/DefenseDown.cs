/// <summary>
/// Lowers the holder's defense modifier by GameSettings.defenseDownModifier for its rounds, through
/// the StatModifier.
/// </summary>
public class DefenseDown : StatusEffect {
	public override void Apply() {
		AddStatModifier(CharacterStatsType.Defense, GameSettings.instance.defenseDownModifier);
	}

	public override bool lasting { get { return false; } }
}
