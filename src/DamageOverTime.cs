/*
 * Deals 2 damage to the BattleCharacter on the same object at the end of each round. It stops
 * after numRounds rounds, when the character dies, or when the battle ends. Stopping removes both
 * event handlers and destroys the component, and OnDestroy removes them again unless the
 * application is quitting.
 */
using UnityEngine;

public class DamageOverTime : MonoBehaviour {
		
	BattleController _battleController;
	BattleCharacter _battleCharacter;
	
	int _numRounds = 3;
	int _damage = 2;

	void Awake() {
		_battleCharacter = GetComponent<BattleCharacter>();
	}

	public void Init(BattleController battleController, int numRounds) {	
		
		_battleController = battleController;
		_numRounds = numRounds;
		
		_battleController.RoundEnded += HandleRoundEnded;
		_battleController.BattleEnded += HandleBattleEnded;
	}

	protected virtual void HandleRoundEnded() {
		// A count of -1 leaves the component subscribed but deals no damage.
		if (_numRounds == -1) {
			return;
		}
		
		_numRounds --;
		
		_battleCharacter.DoDamage(new DamageResult(_damage, false), false);	   
		
		if (_battleCharacter.stats.isDead) {
			_battleCharacter.MarkAsDead();
		}
		
		// With numRounds 3, damage lands at three round ends and then the count reaches 0.
		if (_numRounds == 0 || _battleCharacter.stats.isDead) {
			Deactivate();
		}
	}
	
	protected virtual void HandleBattleEnded() {
		Deactivate();
	}
	
	protected virtual void Deactivate() {
		_battleController.RoundEnded -= HandleRoundEnded;
		_battleController.BattleEnded -= HandleBattleEnded;
		
		Destroy (this);
	}
	
	bool _isQuitting = false;
	void OnApplicationQuit() {
		_isQuitting = true;
	}
	
	void OnDestroy() {
		if (_isQuitting) {
			return;
		}
		
		if (_battleController != null) {
			_battleController.RoundEnded -= HandleRoundEnded;
			_battleController.BattleEnded -= HandleBattleEnded;
		}
	}
}
