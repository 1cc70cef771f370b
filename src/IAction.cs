public enum TargetType {
	Enemy,
	Ally,
	AllyPlusSelf,
	FallenAlly,
	Self
}

public enum TargetCount {
	Single,
	All
}

public enum TargetDistance {
	Melee,
	Ranged
}

/// <summary>
/// Where a target may stand for the action to reach it.
/// </summary>
[System.Flags]
public enum TargetPositionNew {
	Surface = 1,
	Flying = 2,
	Underground = 4,
	Stealthed = 8
}

/// <summary>
/// Anything a character can do in battle or on the field: an Ability or a Consumable item.
/// </summary>
public interface IAction {
	string actionName { get; }
	string actionNameKey { get; }
	string iconSpriteName { get; }
	string useDescription { get; }
	string useDescriptionKey { get; }
	string selectorPath { get; }
	TargetCount targetCount { get; }
	TargetType targetType { get; }
	TargetPositionNew targetPositionNew { get; }
	TargetDistance targetDistance { get; }
	ActionEffect effect { get; }
}
