/*
 * A collectible key in a room. Pressing shrinks it to 90 percent and shows its tint, and releasing
 * restores both. A click adds one key of its KeyType to the active inventory, plays the pickup
 * sound and deactivates the key.
 */
using Mystic;
using UnityEngine;

public class LightDoorKey : MonoBehaviour {

	public KeyType type;

	public tk2dUIItem uiItem;

	public tk2dTintAdapter keySpriteTint;

	public AudioClip pickUpSound;

	void Awake() {
		if(keySpriteTint == null) {
			keySpriteTint = GetComponentInChildren<tk2dTintAdapter>();
		}
	}

	void OnEnable() {
		uiItem.OnDown += HandleOnDown;
		uiItem.OnRelease += HandleOnRelease;
		uiItem.OnClick += HandleOnClick;
	}

	void OnDisable() {
		uiItem.OnDown -= HandleOnDown;
		uiItem.OnRelease -= HandleOnRelease;
		uiItem.OnClick -= HandleOnClick;
	}

	void HandleOnDown() {
		transform.localScale = (new Vector3(0.9f,0.9f,0.9f));
		keySpriteTint.tintColor = Color.white;
	}

	void HandleOnRelease() {
		transform.localScale = Vector3.one;
		// Fully transparent white hides the tint again once the press ends.
		keySpriteTint.tintColor = new Color(1f,1f,1f, 0f);
	}

	void HandleOnClick() {
		PlayerGameState.instance.activeInventory.AddKey(type, 1, true);
		GFAudioManager.instance.PlayClip(pickUpSound, 1f, false, 0f, 128, GFAudioManager.SFX_GROUP);
		gameObject.SetActive(false);
	}
}
