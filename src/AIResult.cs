using System.Collections.Generic;

/// <summary>
/// An enemy's choice for its turn: the ability and whom it is used on.
/// </summary>
public class AIResult {
	public Ability action;
	public List<BattleCharacter> targets;

	public AIResult(Ability action, List<BattleCharacter> targets) {
		this.action = action;
		this.targets = targets;
	}
}
