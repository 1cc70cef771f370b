/// <summary>
/// Called when a BattleCharacter's current sequence ends or is stopped.
/// </summary>
public delegate void FinishSequence();
