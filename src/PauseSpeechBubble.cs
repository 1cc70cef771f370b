/*
 * Shows a badge's name and description in a speech bubble, which starts hidden from Awake.
 * DisplayBadgeInfo hides the bubble for a null badge and otherwise shows it. It prefers localized
 * keys and falls back to the badge's raw fields.
 */
using UnityEngine;

public class PauseSpeechBubble : MonoBehaviour
{
	public tk2dTextMesh titleText;

	public tk2dTextMesh descriptionText;

	public tk2dSprite garnetHead;

	public tk2dSprite pearlHead;

	public tk2dSprite amethystHead;

	public Animator animator;

	private void Awake()
	{
		base.gameObject.SetActive(false);
	}

	public void DisplayBadgeInfo(Badge badge)
	{
		if (badge == null)
		{
			base.gameObject.SetActive(false);
			return;
		}
		if (!base.gameObject.activeSelf)
		{
			base.gameObject.SetActive(true);
		}
		if (!string.IsNullOrEmpty(badge.itemNameKey))
		{
			titleText.text = Language.Get(badge.itemNameKey, "ITEMS,ABILITIES,ACHIEVEMENTS");
		}
		else
		{
			// Without a name key the raw item name is shown upper-cased. The raw description below
			// keeps its case.
			titleText.text = badge.itemName.ToUpper();
		}
		if (!string.IsNullOrEmpty(badge.descriptionKey))
		{
			descriptionText.text = Language.Get(badge.descriptionKey, "ITEMS,ABILITIES,ACHIEVEMENTS");
		}
		else
		{
			descriptionText.text = badge.description;
		}
		// Each head is tinted white when the badge can be equipped by that character and black
		// when it cannot.
		garnetHead.color = ((!badge.canBeEquippedBy.Contains(Character.Garnet)) ? Color.black : Color.white);
		pearlHead.color = ((!badge.canBeEquippedBy.Contains(Character.Pearl)) ? Color.black : Color.white);
		amethystHead.color = ((!badge.canBeEquippedBy.Contains(Character.Amethyst)) ? Color.black : Color.white);
	}
}
