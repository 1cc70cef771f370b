/*
 * Draws a bubble shield as a back and a front animated layer around a battle character. Show plays
 * the intro, and Remove plays the outro and hides the layers while keeping the object. Use plays
 * break or outro just once, then detaches the shield and returns it to the pool. Assigning
 * battleCharacter moves the layers' sort links from the old character to the new one and clears
 * the used flag, which lets a pooled shield be used again.
 */
using UnityEngine;
using System.Collections;

public class BubbleShieldDisplay : MonoBehaviour {

	public AEAnimationControllerTk2dNew backController;
	public AEAnimationControllerTk2dNew frontController;
	
	public Sortable backSortable;
	public Sortable frontSortable ;
	
	public AudioClip appearSound;
	public AudioClip breakSound;
	public AudioClip burstSound;
	
	bool isUsed;

	BattleCharacter _battleCharacter;

	/// <summary>
	/// Both layers start hidden until Show. The Sortable references fall back to components on the
	/// controllers when none are assigned.
	/// </summary>
	void Awake () {
		backController.gameObject.SetActive(false);
		frontController.gameObject.SetActive(false);

		if (backSortable == null) {
			backSortable = backController.GetComponent<Sortable>();
		}
		if (frontSortable == null) {
			frontSortable = frontController.GetComponent<Sortable>();
		}
	
		isUsed = false;
	}

	public IEnumerator Show() {
		if (!gameObject.activeSelf) {
			gameObject.SetActive(true);
		}

		backController.gameObject.SetActive(true);
		frontController.gameObject.SetActive(true);
		GFAudioManager.instance.PlayClip(appearSound, 1f, false, 0f, 128, GFAudioManager.SFX_GROUP);
		backController.Play("intro", true, true, false);
		frontController.Play("intro", true, true, false);
		while (backController.currentAnim.isPlaying || frontController.currentAnim.isPlaying) {
			yield return null;
		}
	}

	public IEnumerator Remove() {
		GFAudioManager.instance.PlayClip(burstSound, 1f, false, 0f, 128, GFAudioManager.SFX_GROUP);
		backController.Play("outro", true, true, false);
		frontController.Play("outro", true, true, false);
		while (backController.currentAnim.isPlaying || frontController.currentAnim.isPlaying) {
			yield return null;
		}
		backController.gameObject.SetActive(false);
		frontController.gameObject.SetActive(false);
	}

	public IEnumerator Use(bool removeOnly = false) {
		// A second call while the first is running, or after it, ends at once, so the sound and
		// animation play only once per assignment.
		if (isUsed) {
			yield break;
		}
		isUsed = true;
		GFAudioManager.instance.PlayClip(removeOnly ? burstSound : breakSound, 1f, false, 0f, 128, GFAudioManager.SFX_GROUP);
		backController.Play(removeOnly ? "outro" : "break", true, true, false);
		frontController.Play(removeOnly ? "outro" : "break", true, true, false);
		while (backController.currentAnim.isPlaying || frontController.currentAnim.isPlaying) {
			yield return null;
		}
		backController.gameObject.SetActive(false);
		frontController.gameObject.SetActive(false);
		// Setting null removes the sort links from the character and resets isUsed before the
		// object goes back to the pool.
		battleCharacter = null;
		ObjectPool.PoolObject2(gameObject);
	}

	/// <summary>
	/// Links the back layer at -1 and the front at +1 so they sort behind and in front of the
	/// character. This needs a PlayerCharacter on the character for its offset.
	/// </summary>
	void Refresh() {
		if (_battleCharacter != null) {
			_battleCharacter.sortable.AddLinkedSortable(backSortable, -1);
			_battleCharacter.sortable.AddLinkedSortable(frontSortable, 1);

			PlayerCharacter pc = _battleCharacter.GetComponent<PlayerCharacter>();
			
			// With actionSelectorOffset (0, 40), the shield sits 37.5 units above the character's
			// position.
			transform.position = _battleCharacter.transform.position + new Vector3(pc.actionSelectorOffset.x, pc.actionSelectorOffset.y - 2.5f);
		}
	}

	public BattleCharacter battleCharacter {
		get {
			return _battleCharacter;
		} 
		set {
			// Reassigning the same character does nothing, so isUsed is not reset and links are
			// not added twice.
			if (value == _battleCharacter) {
				return;
			}

			if (_battleCharacter != null) {
				_battleCharacter.sortable.RemoveLinkedSortable(backSortable);
				_battleCharacter.sortable.RemoveLinkedSortable(frontSortable);
			}

			_battleCharacter = value;

			isUsed = false;

			Refresh();
		}
	}
}
