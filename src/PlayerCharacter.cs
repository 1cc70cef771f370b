using System.Collections;
using UnityEngine;

/// <summary>
/// A party member on the map, on the same object as its battle character.
/// </summary>
public class PlayerCharacter : MonoBehaviour {
	public Character character;
	public bool canUseItems;
	/// <summary>
	/// Where the action selector sits relative to the character.
	/// </summary>
	public Vector2 actionSelectorOffset = new Vector2(0f, 40f);

	private BattleCharacter _battleChar;
	private Follow _follow;
	private GemHealthTap _gemHealthTap;
	private bool _usedThisRound;
	private static readonly Color USED_TINT = new Color(0.5f, 0.5f, 0.5f, 1f);

	void Awake() {
		_battleChar = GetComponent<BattleCharacter>();
		_follow = GetComponent<Follow>();
		_gemHealthTap = GetComponentInChildren<GemHealthTap>(true);
	}

	public BattleCharacter battleChar {
		get { return _battleChar; }
	}

	public AEAnimationControllerTk2d animator {
		get { return _battleChar.animator; }
	}

	public Follow follow {
		get { return _follow; }
	}

	/// <summary>
	/// The health tap of a gem; Steven has none.
	/// </summary>
	public GemHealthTap gemHealthTap {
		get { return _gemHealthTap; }
	}

	public CharacterLevel level {
		get { return _battleChar.level; }
	}

	public tk2dUIItem uiItem {
		get { return _battleChar.uiItem; }
	}

	public bool usedThisRound {
		get { return _usedThisRound; }
	}

	/// <summary>
	/// A member that has acted this round is greyed until the next round.
	/// </summary>
	public void SetAsUsed(bool used) {
		_usedThisRound = used;
		(_battleChar.animator as AEAnimationControllerTk2dNew).tintColor = used ? USED_TINT : Color.white;
	}

	/// <summary>
	/// Tints the character with the colour the given number of times.
	/// </summary>
	public void QuickFlash(Color color, int times) {
		StartCoroutine(Flash(color, times));
	}

	private IEnumerator Flash(Color color, int times) {
		AEAnimationControllerTk2dNew tinted = _battleChar.animator as AEAnimationControllerTk2dNew;
		for (int i = 0; i < times; i++) {
			tinted.tintColor = color;
			yield return new WaitForSeconds(0.1f);
			tinted.tintColor = _usedThisRound ? USED_TINT : Color.white;
			yield return new WaitForSeconds(0.1f);
		}
	}
}
