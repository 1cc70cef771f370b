/*
 * Runs a guided badge tutorial on the pause screen after a conversation plays: it points at the
 * pause button, then walks the player through selecting a badge, reading its speech bubble,
 * equipping it on a character, and pressing resume. Each step shows a localized label and a
 * pointing hand, highlights objects through a pooled tutorial camera, and then waits frame by
 * frame for a mouse press or for a flag set by one of the three handlers at the bottom. Prepare
 * must run before Enter, because Enter uses the pause screen and camera that Prepare stores. Pause
 * screen input is switched off while the steps run and restored at the end.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BadgeTutorialEvent : RoomEvent
{
	/// <summary>
	/// Played to completion at the start of Enter, before any tutorial step is shown.
	/// </summary>
	public Conversation conversation;

	private PauseScreen _pauseScreen;
	private TutorialCamera _tutorialCamera;
	/// <summary>
	/// Stays null until HandleBadgeSelected stores the first badge the player picks, and Enter
	/// polls it to leave the selection step.
	/// </summary>
	private Badge _selectedBadge;
	/// <summary>
	/// Set by HandleBadgeEquipped when any subscribed character equips a badge; Enter waits on it.
	/// </summary>
	private bool _isBadgeEquipped;
	/// <summary>
	/// Set once by HandleResumeClick; the final wait in Enter ends on it.
	/// </summary>
	private bool _isResumeClicked;

	// Constructor
	public BadgeTutorialEvent() {
		
	}
	
	/// <summary>
	/// Takes the tutorial camera from the pool and parents it at zero local offset under the game
	/// camera, so it moves with that camera.
	/// </summary>
	public override void Prepare()
	{
		_pauseScreen = GUICamera.instance.pauseScreen;
		_tutorialCamera = ObjectPool.GetObjectFromResource<TutorialCamera>("Prefabs/GUI/Tutorial/TutorialCamera",Vector3.zero);
		_tutorialCamera.transform.parent = GameCamera.instance.transform;
		_tutorialCamera.transform.localPosition = Vector3.zero;
	}
	
	public override IEnumerator Enter()
	{
		yield return _gameController.StartCoroutine(DialogueTree.Play(conversation));
		// Records the tutorial as seen; CollectItemEvent reads this key and plays this event only
		// while it is still 0.
		SaveUtility.SetInt("seenBadges",1);
		// point to the pause button
		GUILabelManager.instance.ShowLabel(Language.Get("TUTORIAL_BADGE_1","TUTORIALS"),TextAnchor.LowerCenter,new Vector3(0,10,0),-1,false,"Tutorial","Tutorial");
		GUILabelManager.instance.ShowHand(TutorialHandType.Point,new Vector3(6,-70,0),GUICamera.instance.pauseButton.buttonSprite.transform,TutorialHandDirection.Up,"Tutorial","Tutorial");
		
		while(!_pauseScreen.gameObject.activeSelf) yield return null;
		
		// Input is switched off across the pause screen, so the only controls that respond are the
		// ones individual steps enable later.
		_pauseScreen.EnableInput(false);
		_pauseScreen.characterStatsPanels.EnableInput(false);
				
		_pauseScreen.badgeCollectionGUI.EnableInput(false,true,true);
		
		GUILabelManager.instance.RemoveLabel(Language.Get("TUTORIAL_BADGE_1","TUTORIALS"));
		GUILabelManager.instance.RemoveHand();
		yield return _gameController.StartCoroutine(IndependentTime.WaitForSeconds(0.5f));
		
		_tutorialCamera.AddHighlight(_pauseScreen.badgeCollectionGUI.gameObject);
		GUILabelManager.instance.ShowLabel(Language.Get("TUTORIAL_BADGE_2","TUTORIALS"),TextAnchor.UpperCenter,new Vector3(0,-10,0),-1,false,"Tutorial","Tutorial");
		// The hand sits above the panel's backing: x is half the width minus 6, and y is the
		// height plus 70, so a 200 by 100 backing gives (94, 170).
		GUILabelManager.instance.ShowHand(TutorialHandType.Point,new Vector3(_pauseScreen.badgeCollectionGUI.backing.dimensions.x*0.5f-6,_pauseScreen.badgeCollectionGUI.backing.dimensions.y+70),_pauseScreen.badgeCollectionGUI.backing.transform,TutorialHandDirection.Down,"Tutorial","Tutorial");
		
		// The button is tested before the yield, so a press that is already held when the loop
		// starts ends it on that same frame.
		while(true) {
			if(Input.GetMouseButton(0)) break;
			
			yield return null;
		}
		
		_tutorialCamera.RemoveAllHighlights();
		GUILabelManager.instance.RemoveLabel(Language.Get("TUTORIAL_BADGE_2","TUTORIALS"));
		GUILabelManager.instance.RemoveHand();

		// Takes the first cached item that holds a badge; if no item holds one, badgeItem is left
		// as the last item examined.
		BadgeContentItem badgeItem = null;
		int len = _pauseScreen.badgeCollectionGUI.CachedContentItems.Count;
		for(int c = 0; c < len; ++c) {
			badgeItem = _pauseScreen.badgeCollectionGUI.CachedContentItems[c].GetComponentInChildren<BadgeContentItem>();
			if(badgeItem.badge != null) break;
		}

		// Only this item's uiItem is enabled, so it is the one badge the player can select.
		badgeItem.uiItem.enabled = true;
		_tutorialCamera.AddHighlight(badgeItem.gameObject);
		GUILabelManager.instance.ShowLabel(Language.Get("TUTORIAL_BADGE_3","TUTORIALS"),TextAnchor.UpperCenter,new Vector3(0,-10,0),-1,true,"Tutorial","Tutorial");
		GUILabelManager.instance.ShowHand(TutorialHandType.Point,new Vector3(-70,0,0),badgeItem.transform,TutorialHandDirection.Right,"Tutorial","Tutorial");

		// HandleBadgeSelected unsubscribes itself on its first call, so only the first selection
		// is kept.
		_pauseScreen.badgeCollectionGUI.BadgeSelected += HandleBadgeSelected;
		while(_selectedBadge == null) {
			yield return null;
		}

		GUILabelManager.instance.RemoveHand();
		// Locks the collection again once a badge is chosen, so the selection can't change while
		// the next steps run.
		_pauseScreen.badgeCollectionGUI.EnableInput(false,true,true);

		GUILabelManager.instance.ShowLabel(Language.Get("TUTORIAL_BADGE_3B","TUTORIALS"),TextAnchor.UpperCenter,new Vector3(0,-10,0),-1,true,"Tutorial","Tutorial");
		GUILabelManager.instance.ShowHand(TutorialHandType.Point,new Vector3(80,170,0),GUICamera.instance.pauseScreen.badgeCollectionGUI.speechBubble.transform,TutorialHandDirection.Down,"Tutorial","Tutorial");
		
		_tutorialCamera.AddHighlight(_pauseScreen.badgeCollectionGUI.speechBubble.gameObject);

		// Here the yield comes first, so a press is only checked from the next frame onward.
		while(true) {
			yield return null;
			if(Input.GetMouseButton(0)) break;
		}

		_tutorialCamera.RemoveHighlight(_pauseScreen.badgeCollectionGUI.speechBubble.gameObject);
		GUILabelManager.instance.RemoveHand();

		// Only panels whose character is in the selected badge's canBeEquippedBy list are
		// highlighted, get their first badge slot enabled, and are subscribed for the equip event.
		len = _pauseScreen.characterStatsPanels.panels.Count;
		for(int c = 0; c < len; ++c) {
			if(_selectedBadge.canBeEquippedBy.Contains(_pauseScreen.characterStatsPanels.panels[c].playerCharacter.character)) {
				_tutorialCamera.AddHighlight(_pauseScreen.characterStatsPanels.panels[c].gameObject);
				_pauseScreen.characterStatsPanels.panels[c].badgeSlot1.uiItem.enabled = true;
				_pauseScreen.characterStatsPanels.panels[c].playerCharacter.battleChar.badges.BadgeEquipped += HandleBadgeEquipped;
			}
		}

		GUILabelManager.instance.ShowLabel(Language.Get("TUTORIAL_BADGE_4","TUTORIALS"),TextAnchor.UpperCenter,new Vector3(0,-10,0),-1,true,"Tutorial","Tutorial");
		
		while(!_isBadgeEquipped) yield return null;
		
		// Input on the stats panels is turned off again as soon as one equip lands.
		_tutorialCamera.RemoveHighlight(badgeItem.gameObject);
		_pauseScreen.characterStatsPanels.EnableInput(false);
		len = _pauseScreen.characterStatsPanels.panels.Count;
		for(int c = 0; c < len; ++c) {
			// Runs over every panel, including panels that were never subscribed in the filtered
			// loop above.
			_pauseScreen.characterStatsPanels.panels[c].playerCharacter.battleChar.badges.BadgeEquipped -= HandleBadgeEquipped;
		}

		yield return  _gameController.StartCoroutine(IndependentTime.WaitForSeconds(2f));
		_tutorialCamera.RemoveAllHighlights();
		
		GUILabelManager.instance.ShowLabel(Language.Get("TUTORIAL_BADGE_5","TUTORIALS"),TextAnchor.UpperCenter,new Vector3(0,-10,0),-1,true,"Tutorial","Tutorial");
		
		while(true) {
			if(Input.GetMouseButton(0)) break;
			yield return null;
		}
		GUILabelManager.instance.RemoveLabel(Language.Get("TUTORIAL_BADGE_5","TUTORIALS"));

		// point to main resume button
		_tutorialCamera.AddHighlight(_pauseScreen.resumeButton.gameObject);
		GUILabelManager.instance.ShowLabel(Language.Get("TUTORIAL_BADGE_6","TUTORIALS"),TextAnchor.LowerCenter,new Vector3(0,10,0),-1,false,"Tutorial","Tutorial");
		GUILabelManager.instance.ShowHand(TutorialHandType.Point,new Vector3(6,-80,0),_pauseScreen.resumeButton.transform,TutorialHandDirection.Up,"Tutorial","Tutorial");
		
		// The resume button is enabled directly, because the pause screen's own input is still off
		// at this point.
		_pauseScreen.resumeButton.enabled = true;
		_pauseScreen.resumeButton.OnClick += HandleResumeClick;
		
		while(!_isResumeClicked) yield return null;

		GUILabelManager.instance.RemoveHand();
		GUILabelManager.instance.RemoveLabel(Language.Get("TUTORIAL_BADGE_6","TUTORIALS"));
		
		_tutorialCamera.RemoveAllHighlights();
		
		
		// Returns the tutorial camera to the pool, which balances the fetch in Prepare.
		ObjectPool.PoolObject(_tutorialCamera.gameObject);
		
		// Restores input on the screen, the stats panels and the badge collection, which were
		// disabled at the start.
		_pauseScreen.EnableInput(true);
		_pauseScreen.characterStatsPanels.EnableInput(true);
		_pauseScreen.badgeCollectionGUI.EnableInput(true,true,true);
	}

	/// <summary>
	/// Unsubscribing first keeps later selections from overwriting _selectedBadge.
	/// </summary>
	private void HandleBadgeSelected(Badge obj) {
		_pauseScreen.badgeCollectionGUI.BadgeSelected -= HandleBadgeSelected;
		_selectedBadge = obj;
	}

	/// <summary>
	/// The slot and badge are ignored: any equip on any subscribed character ends the wait.
	/// </summary>
	private void HandleBadgeEquipped(int slot, Badge badge) {
		_isBadgeEquipped = true;
	}

	/// <summary>
	/// One-shot handler: it removes itself before setting the flag.
	/// </summary>
	private void HandleResumeClick() {
		_pauseScreen.resumeButton.OnClick -= HandleResumeClick;
		_isResumeClicked = true;
	}
}
