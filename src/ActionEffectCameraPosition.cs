/// <summary>
/// The camera placements an action effect can use: default, caster or target, each also from the
/// front.
/// </summary>
public enum ActionEffectCameraPosition {
	Default,
	Caster,
	Target,
	CasterFront,
	TargetFront
}
