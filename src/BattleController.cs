using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public enum BattleResult {
	None,
	Victory,
	Loss,
	Escape
}

/// <summary>
/// Runs one battle at a time as a machine of IBattleStates: the party, the enemies, the stars the
/// player spends, the turn flags, and the end (Victory, Loss or Escape). An encounter calls Init,
/// then waits on BeginBattle until CleanUp.
/// </summary>
public class BattleController : MonoBehaviour {
	private static BattleController _instance;

	public int starsPerRound = 3;
	public int maxStarCount = 9;
	public float enemyTurnStartDelay = 0.5f;
	public PartyFormation partyFormation;
	public AudioClip defaultBattleStart;
	public AudioClip defaultMusic;
	public AudioClip defaultCharacterSelect;

	public event Action<BattleState> EnterState;
	public event Action<int> StarCountUpdated;
	public event Action BattleStarted;
	public event Action BattleEnded;
	public event Action PlayerTurnStarted;
	public event Action PlayerTurnEnded;
	public event Action EnemyTurnEnded;
	public event Action TurnEnded;
	public event Action RoundEnded;

	public List<PlayerCharacter> party = new List<PlayerCharacter>();
	// The party's fighters and any helpers that join them (AddSecondaryPlayer).
	public List<BattleCharacter> players = new List<BattleCharacter>();
	// Enemies still standing; a fallen one leaves at its Death.
	public List<BattleCharacter> enemies = new List<BattleCharacter>();
	public List<BattleCharacter> startingEnemies = new List<BattleCharacter>();
	public Encounter encounter;
	public SortManager sortManager;

	public int starCount;
	// Added to the next ability's star cost, then cleared.
	public int nextActionDiscount;
	public bool itemUsed;
	public bool enemyFirst;
	public bool playerTurnComplete;
	public bool enemyTurnComplete;
	public Dictionary<IAction, int> actionUseCounts = new Dictionary<IAction, int>();
	public Dictionary<Character, int> numFalls = new Dictionary<Character, int>();

	private Dictionary<BattleState, IBattleState> _states = new Dictionary<BattleState, IBattleState>();
	private IBattleState _curState;
	private BattleState _stateType;
	private BattleResult _battleResult;
	private bool _battleRunning;
	private bool _battleFinished;

	public static BattleController instance {
		get { return _instance; }
	}

	public BattleState stateType {
		get { return _stateType; }
	}

	public BattleResult battleResult {
		get { return _battleResult; }
	}

	public bool battleRunning {
		get { return _battleRunning; }
	}

	/// <summary>
	/// True from the moment the battle is decided, before its end state plays out.
	/// </summary>
	public bool battleFinished {
		get { return _battleFinished; }
	}

	void Awake() {
		_instance = this;
	}

	/// <summary>
	/// Sets up a battle of the party against the encounter's prepared enemies; states replaces some
	/// of the default states for this battle.
	/// </summary>
	public void Init(List<PlayerCharacter> party, Encounter encounter, GameController gameController, Dictionary<BattleState, IBattleState> states = null) {
		this.party = party;
		this.encounter = encounter;
		sortManager = gameController.curRoom.roomMap.sortManager;

		players = new List<BattleCharacter>();
		numFalls.Clear();
		for(int i = 0; i < party.Count; i++) {
			players.Add(party[i].battleChar);
			numFalls[party[i].character] = 0;
			party[i].battleChar.Death += HandlePlayerDeath;
		}
		enemies = new List<BattleCharacter>(encounter.battleChars);
		startingEnemies = new List<BattleCharacter>(encounter.battleChars);

		SetDefaultBattleStates();
		if(states != null) {
			SetBattleState(states);
		}
		_curState = null;
		_stateType = BattleState.NullState;
		_battleResult = BattleResult.None;
		_battleFinished = false;
		// An ambush opening lets the enemies move first.
		enemyFirst = _states[BattleState.PreparingForBattle] is PreparingForAmbushState;
		playerTurnComplete = false;
		enemyTurnComplete = false;
		itemUsed = false;
		nextActionDiscount = 0;
		actionUseCounts.Clear();

		starCount = 0;
		GUICamera.instance.battleGUI.stevenGUI.maxStarCount = maxStarCount;
		GUICamera.instance.battleGUI.stevenGUI.SetStarCount(0);

		if(encounter.endConditions != null) {
			encounter.endConditions.Init(this);
		}
	}

	/// <summary>
	/// Runs the battle from its opening until CleanUp.
	/// </summary>
	public IEnumerator BeginBattle() {
		_battleRunning = true;
		if(BattleStarted != null) {
			BattleStarted();
		}
		ChangeState(BattleState.PreparingForBattle);
		while(_battleRunning) {
			yield return null;
		}
	}

	/// <summary>
	/// Leaves the current state and enters the one installed for type (none for NullState);
	/// EnterState is raised before the new state's Enter.
	/// </summary>
	public void ChangeState(BattleState type, params object[] args) {
		if(_curState != null) {
			_curState.Exit();
		}
		_stateType = type;
		_states.TryGetValue(type, out _curState);
		if(type == BattleState.Victory || type == BattleState.Loss || type == BattleState.Escape) {
			_battleFinished = true;
			_battleResult = type == BattleState.Victory ? BattleResult.Victory : (type == BattleState.Loss ? BattleResult.Loss : BattleResult.Escape);
		}
		if(EnterState != null) {
			EnterState(type);
		}
		if(_curState != null) {
			_curState.Enter(this, args);
		}
	}

	public void SetBattleState(BattleState type, IBattleState state) {
		_states[type] = state;
	}

	public void SetBattleState(Dictionary<BattleState, IBattleState> states) {
		foreach(KeyValuePair<BattleState, IBattleState> pair in states) {
			_states[pair.Key] = pair.Value;
		}
	}

	public void SetDefaultState(BattleState type) {
		switch(type) {
		case BattleState.PreparingForBattle: _states[type] = new PreparingForBattleState(); break;
		case BattleState.StartRound: _states[type] = new StartRoundState(); break;
		case BattleState.SelectingAction: _states[type] = new SelectingActionState(); break;
		case BattleState.SelectingTargets: _states[type] = new SelectingTargetsState(); break;
		case BattleState.WaitingForAction: _states[type] = new WaitingForActionState(); break;
		case BattleState.WaitingForEnemyTurn: _states[type] = new WaitingForEnemyTurnState(); break;
		case BattleState.EndTurn: _states[type] = new EndTurnState(); break;
		case BattleState.EndRound: _states[type] = new EndRoundState(); break;
		case BattleState.Victory: _states[type] = new VictoryState(); break;
		case BattleState.Loss: _states[type] = new LossState(); break;
		case BattleState.Escape: _states[type] = new EscapeState(); break;
		}
	}

	public void SetDefaultBattleStates() {
		foreach(BattleState type in Enum.GetValues(typeof(BattleState))) {
			SetDefaultState(type);
		}
	}

	/// <summary>
	/// Ends the battle when it is decided, otherwise goes on to next (NullState: stays).
	/// </summary>
	public void CheckForBattleComplete(BattleState next, params object[] args) {
		if(isWon) {
			ChangeState(BattleState.Victory);
		} else if(isLost) {
			ChangeState(BattleState.Loss);
		} else if(next != BattleState.NullState) {
			ChangeState(next, args);
		}
	}

	/// <summary>
	/// The encounter's end conditions decide when it has some; otherwise every enemy must be down.
	/// </summary>
	private bool isWon {
		get {
			if(encounter.endConditions != null) {
				return encounter.endConditions.IsBattleComplete();
			}
			for(int i = 0; i < enemies.Count; i++) {
				if(!enemies[i].stats.isDead) {
					return false;
				}
			}
			return true;
		}
	}

	public bool isLost {
		get {
			for(int i = 0; i < party.Count; i++) {
				if(!party[i].battleChar.stats.isDead) {
					return false;
				}
			}
			return true;
		}
	}

	public void AddStars(int amount) {
		starCount = Mathf.Min(starCount + amount, maxStarCount);
		GUICamera.instance.battleGUI.stevenGUI.AddStars(amount);
		if(StarCountUpdated != null) {
			StarCountUpdated(starCount);
		}
	}

	public void RemoveStars(int amount) {
		starCount = Mathf.Max(0, starCount - amount);
		GUICamera.instance.battleGUI.stevenGUI.SetStarCount(starCount);
		if(StarCountUpdated != null) {
			StarCountUpdated(starCount);
		}
	}

	/// <summary>
	/// An enemy that joins mid-battle (spawned by another).
	/// </summary>
	public void AddEnemy(BattleCharacter enemy) {
		enemies.Add(enemy);
		enemy.Death += HandleEnemyDeath;
		enemy.DeathComplete += HandleEnemyDeathComplete;
	}

	/// <summary>
	/// A helper fighting on the party's side (a decoy).
	/// </summary>
	public void AddSecondaryPlayer(BattleCharacter player) {
		players.Add(player);
	}

	public PlayerCharacter GetPlayerCharacter(Character character) {
		return party.Find(obj => obj.character == character);
	}

	public BattleCharacter FindEnemyByName(string characterName) {
		return enemies.Find(obj => obj.characterName.Equals(characterName));
	}

	public void HandleEnemyDeath(BattleCharacter enemy) {
		enemies.Remove(enemy);
		if(isWon) {
			_battleFinished = true;
		}
		CheckAfterRoundEnd();
	}

	/// <summary>
	/// The fallen enemy has faded out and goes back to the pool.
	/// </summary>
	public void HandleEnemyDeathComplete(BattleCharacter enemy) {
		PoolEnemy(enemy);
	}

	/// <summary>
	/// Party members brought to 0 hit points by a hit that didn't fell them (an enemy's attack,
	/// reflected damage) fall now.
	/// </summary>
	public void MarkFallenPlayers() {
		for(int i = 0; i < party.Count; i++) {
			BattleCharacter battleChar = party[i].battleChar;
			if(battleChar.stats.isDead && !battleChar.properties.isFallen) {
				battleChar.MarkAsDead();
			}
		}
	}

	private void HandlePlayerDeath(BattleCharacter battleChar) {
		PlayerCharacter player = party.Find(obj => obj.battleChar == battleChar);
		numFalls[player.character]++;
		CheckAfterRoundEnd();
	}

	/// <summary>
	/// A fall while the player is choosing comes from damage over time at the round's end (raised
	/// after the next turn began); no action will check the battle then, so it is checked here.
	/// </summary>
	private void CheckAfterRoundEnd() {
		if(_stateType == BattleState.SelectingAction) {
			CheckForBattleComplete(BattleState.NullState);
		}
	}

	private void PoolEnemy(BattleCharacter enemy) {
		enemy.Death -= HandleEnemyDeath;
		enemy.DeathComplete -= HandleEnemyDeathComplete;
		enemies.Remove(enemy);
		sortManager.sortList.Remove(enemy.animator.GetComponent<Sortable>());
		enemy.Reset();
		ObjectPool.PoolObject2(enemy.gameObject);
	}

	public void OnPlayerTurnStarted() {
		if(PlayerTurnStarted != null) {
			PlayerTurnStarted();
		}
	}

	public void OnPlayerTurnEnded() {
		if(PlayerTurnEnded != null) {
			PlayerTurnEnded();
		}
	}

	public void OnEnemyTurnEnded() {
		if(EnemyTurnEnded != null) {
			EnemyTurnEnded();
		}
	}

	public void OnTurnEnded() {
		if(TurnEnded != null) {
			TurnEnded();
		}
	}

	public void OnRoundEnded() {
		if(RoundEnded != null) {
			RoundEnded();
		}
	}

	/// <summary>
	/// Ends the battle: BattleEnded is raised, standing enemies (after an escape) go back to the
	/// pool, the party's hooks and GUI are released and BeginBattle returns.
	/// </summary>
	public IEnumerator CleanUp() {
		if(_curState != null) {
			_curState.Exit();
			_curState = null;
		}
		_stateType = BattleState.NullState;
		// Raised before the enemies go back to the pool, so what holds on to them can let go first.
		if(BattleEnded != null) {
			BattleEnded();
		}
		for(int i = enemies.Count - 1; i >= 0; i--) {
			PoolEnemy(enemies[i]);
		}
		encounter.battleChars.Clear();
		for(int i = 0; i < party.Count; i++) {
			party[i].battleChar.Death -= HandlePlayerDeath;
		}
		GUICamera.instance.battleGUI.Reset();
		_battleRunning = false;
		yield break;
	}
}
