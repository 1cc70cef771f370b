/// <summary>
/// Lowers the holder's defense modifier by 0.5 for its rounds, through the StatModifier.
/// </summary>
public class DefenseDown : StatusEffect {
	public override void Apply() {
		AddStatModifier(CharacterStatsType.Defense, -0.5f);
	}

	public override bool lasting { get { return false; } }
}
