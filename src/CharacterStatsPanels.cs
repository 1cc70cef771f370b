using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The pause screen's party panels, one per member, each with the member's first badge slot. A tap on a slot
/// puts the badge selected in the badge collection on that member (if the badge allows it), or takes the
/// worn badge off when none is selected.
/// </summary>
public class CharacterStatsPanels : MonoBehaviour {
	public class Panel : MonoBehaviour {
		public CharacterStatsPanelBadgeSlot badgeSlot1;
		[System.NonSerialized]
		public PlayerCharacter playerCharacter;
	}

	public List<Panel> panels = new List<Panel>();
	public BadgeCollectionGUI badgeCollection;
	public tk2dUIAppleTVButtonGroup buttonGroup;

	void OnEnable() {
		List<PlayerCharacter> party = GameController.instance.party;
		for (int i = 0; i < panels.Count; i++) {
			panels[i].gameObject.SetActive(i < party.Count);
			panels[i].playerCharacter = i < party.Count ? party[i] : null;
			panels[i].badgeSlot1.uiItem.OnClickUIItem += HandleSlotClick;
			Refresh(panels[i]);
		}
	}

	void OnDisable() {
		foreach (Panel panel in panels) {
			panel.badgeSlot1.uiItem.OnClickUIItem -= HandleSlotClick;
		}
	}

	public void EnableInput(bool enable) {
		foreach (Panel panel in panels) {
			panel.badgeSlot1.uiItem.enabled = enable;
		}
	}

	private void Refresh(Panel panel) {
		if (panel.playerCharacter != null) {
			panel.badgeSlot1.badge = panel.playerCharacter.battleChar.badges.GetBadgeBySlot(0);
		}
	}

	private void HandleSlotClick(tk2dUIItem item) {
		Panel panel = panels.Find(p => p.badgeSlot1.uiItem == item);
		CharacterBadges badges = panel.playerCharacter.battleChar.badges;
		Badge worn = badges.GetBadgeBySlot(0);
		Badge selected = badgeCollection.selectedBadge;
		if (selected != null && !selected.canBeEquippedBy.Contains(panel.playerCharacter.character)) {
			return;
		}
		if (worn != null) {
			badges.UnequipBadge(0);
			worn.isEquipped = false;
		}
		if (selected != null) {
			badges.EquipBadge(0, selected);
			selected.isEquipped = true;
			badgeCollection.ForceDeselectBadge();
		}
		// The grid (when shown) dims the badge now worn and frees the one taken off.
		if (badgeCollection.scrollableArea.gameObject.activeSelf) {
			badgeCollection.ForceListUpdate();
		}
		Refresh(panel);
	}
}
