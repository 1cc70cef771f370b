/// <summary>
/// One step of the battle. BattleController enters it with the arguments of ChangeState and exits
/// it on the next change.
/// </summary>
public interface IBattleState {
	void Enter(BattleController controller, params object[] args);
	void Exit();
	BattleState type { get; }
}
