using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The level-up screen: Show offers a party member's reward choices on the reward buttons and ends once one
/// is picked and given (and its button has played for closeDelay).
/// </summary>
public class LevelUpPopup : MonoBehaviour {
	public List<LevelUpRewardButton> rewardButtons = new List<LevelUpRewardButton>();
	public float closeDelay = 1f;

	private PlayerCharacter _playerCharacter;
	private LevelUpReward _chosen;

	public PlayerCharacter playerCharacter {
		get { return _playerCharacter; }
	}

	public IEnumerator Show(PlayerCharacter playerCharacter) {
		_playerCharacter = playerCharacter;
		_chosen = null;
		gameObject.SetActive(true);
		List<LevelUpReward> choices = playerCharacter.level.GetRewardChoices();
		for (int i = 0; i < rewardButtons.Count; i++) {
			LevelUpRewardButton button = rewardButtons[i];
			button.gameObject.SetActive(i < choices.Count);
			if (i < choices.Count) {
				button.popup = this;
				// Cleared first so the button lays itself out again for this character.
				button.reward = null;
				button.reward = choices[i];
				button.uiItem.enabled = true;
				button.OnSelect += HandleSelect;
			}
		}
		while (_chosen == null) {
			yield return null;
		}
		yield return new WaitForSeconds(closeDelay);
	}

	// The reward is given at once, so the button shows the new stat value; the other buttons are shut.
	private void HandleSelect(LevelUpReward reward) {
		foreach (LevelUpRewardButton button in rewardButtons) {
			button.OnSelect -= HandleSelect;
			button.uiItem.enabled = false;
		}
		_chosen = reward;
		_playerCharacter.level.ChooseReward(reward);
	}
}
