/*
 * A shield attached to a battle character: Init links a pooled bubble display, and the character's
 * death or the controller's round or battle end pops that display and removes this component.
 * Handlers are added in OnEnable and dropped in OnDisable, Deactivate and OnDestroy, which also
 * returns the display to the pool. Init must run before any deactivation, since popping uses the
 * stored display.
 */
using System.Collections;
using UnityEngine;

public class BlueAnglerFishBubble : MonoBehaviour
{
	private BattleCharacter _battleCharacter;
	private BattleController _battleController;
	/// <summary>
	/// -1 means no round limit, and HandleRoundEnded ignores it; a positive count deactivates the
	/// bubble on reaching 0.
	/// </summary>
	private int _numRoundsRemaining = -1;
	
	private BlueAnglerFishBubbleDisplay bubble = null;
	
	private bool isQuitting = false;
	 
	private void Awake()
	{
		_battleCharacter = GetComponent<BattleCharacter>();
		_battleController = BattleController.instance;
	}
	
	private void OnEnable()
	{
		_battleCharacter.Death += HandleDeath;
		
		_battleController.RoundEnded += HandleRoundEnded;
		_battleController.BattleEnded += HandleBattleEnded;
	}
	
	private void HandleDeath(BattleCharacter character)
	{
		// Runs on the controller, so the coroutine is not tied to this component's object.
		_battleController.StartCoroutine(Deactivate());
	}
	
	private void OnDisable()
	{
		_battleCharacter.Death -= HandleDeath;
		
		_battleController.RoundEnded -= HandleRoundEnded;
		_battleController.BattleEnded -= HandleBattleEnded;
	}
	
	private void OnApplicationQuit()
	{
		isQuitting = true;
	}
	
	private void OnDestroy()
	{
		// Skipped during shutdown, when the controller and pool may already be gone.
		if(isQuitting)
		{
			return;
		}
		
		if(bubble != null)
		{
			ObjectPool.PoolObject2(bubble.gameObject, false);
		}
		
		_battleController.RoundEnded -= HandleRoundEnded;
		_battleController.BattleEnded -= HandleBattleEnded;
	}
	
	public void Init(BlueAnglerFishBubbleDisplay bubbleDisplay)
	{
		bubble = bubbleDisplay;
		bubble.animator.Play("loop", true, true, false);
	}
	
	public IEnumerator Show()
	{
		yield break;
	}
	
	public IEnumerator Use()
	{
		yield return _battleController.StartCoroutine(Deactivate());
	}

	private IEnumerator Deactivate()
	{
		//Since something is deactivating the bubble, make sure we don't have this defense up when we revert.
		_battleController.RoundEnded -= HandleRoundEnded;
		_battleController.BattleEnded -= HandleBattleEnded;
		_battleCharacter.Death -= HandleDeath;
		
		yield return StartCoroutine(bubble.Pop());
		
		// Removes only this component; the character stays.
		Destroy(this);
	}
	
	private void HandleRoundEnded()
	{
		if(_numRoundsRemaining == -1)
		{
			return;
		}
		
		_numRoundsRemaining--;
		
		if(_numRoundsRemaining == 0)
		{
			StartCoroutine(Deactivate());
		}
	}
	
	private void HandleBattleEnded()
	{
	  StartCoroutine(Deactivate());
	}
	
	public int numRoundsRemaining
	{
		get
		{
			return _numRoundsRemaining;
		}
	}
}
