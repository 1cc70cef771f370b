/*
 * The base end condition stores the controller in Init and reports the battle complete at once
 * unless a subclass overrides IsBattleComplete.
 */
using UnityEngine;

public class EndBattleConditions : MonoBehaviour {
	
	protected BattleController _battleController;

	public virtual void Init(BattleController battleController) {
		_battleController = battleController;
	}
	
	public virtual bool IsBattleComplete() {
		return true;
	}
}
