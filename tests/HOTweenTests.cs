/*
 * Creates UI components from placeholders and steps engine time with EngineHost.Run to check
 * tweened positions, tint alphas and sprite names. Most tests set Time.timeScale to 0 first, so
 * any movement seen afterwards must come from time the pause does not stop. The cursor test
 * contrasts this by moving only once the scale is 1. The last two tests switch languages and check
 * which sprite or text each component shows.
 */
using UnityEngine;
using Xunit;

// What comes in with the HOTween, Language and other asset stand-ins, run through the game's own code.
public class HOTweenTests : EngineTest {
	[Fact]
	public void SimpleBounceBouncesWhilePausedAndRestsWhenDisabled() {
		SimpleBounce bounce = Placeholder.Create<SimpleBounce>("Arrow");
		Time.timeScale = 0f;
		// The checks trace a half sine of height 6: peak 6 at 0.3 s, 6·sin(π/4) at 0.45 s and 0 at
		// 0.6 s, all while paused.
		EngineHost.Run(0.3f);
		Assert.Equal(6f, bounce.transform.localPosition.y, 1);
		EngineHost.Run(0.15f);
		Assert.Equal(6f * Mathf.Sin(Mathf.PI / 4f), bounce.transform.localPosition.y, 1);
		EngineHost.Run(0.15f);
		Assert.Equal(0f, bounce.transform.localPosition.y, 1);
		bounce.enabled = false;
		// Once disabled, the bounce is expected back at the origin and not moving.
		EngineHost.Run(0.2f);
		Assert.Equal(Vector3.zero, bounce.transform.localPosition);
	}

	[Fact]
	public void TargetCursorBouncesInGameTimeAndStopsGreyWhenDisabled() {
		TargetCursor cursor = Placeholder.Create<TargetCursor>("Cursor");
		Transform arrow = cursor.sprite.transform;
		Time.timeScale = 0f;
		// The cursor follows game time, so at scale 0 it stays at 0.
		EngineHost.Run(0.2f);
		Assert.Equal(0f, arrow.localPosition.y);
		Time.timeScale = 1f;
		// After 0.15 s at scale 1 it is 6·sin(π/4) high, the same curve as SimpleBounce.
		EngineHost.Run(0.15f);
		Assert.Equal(6f * Mathf.Sin(Mathf.PI / 4f), arrow.localPosition.y, 1);
		cursor.isEnabled = false;
		EngineHost.Run(0.2f);
		Assert.Equal("gui_select_arrow_grey", cursor.sprite.spriteName);
		Assert.Equal(Vector3.zero, arrow.localPosition);
		cursor.isEnabled = true;
		// Re-enabling restarts the bounce and swaps the sprite back, reaching the peak of 6 after
		// 0.3 s.
		EngineHost.Run(0.3f);
		Assert.Equal("gui_select_arrow", cursor.sprite.spriteName);
		Assert.Equal(6f, arrow.localPosition.y, 1);
	}

	[Fact]
	public void TutorialHighlighterFadesTheTintInWhilePausedAndHideStopsIt() {
		TutorialHighlighter highlighter = Placeholder.Create<TutorialHighlighter>("Highlighter");
		Time.timeScale = 0f;
		highlighter.Show(0.5f);
		Assert.Equal(0f, highlighter.tintSprite.color.a);
		EngineHost.Run(0.25f);
		// Show(0.5f) fades alpha from 0 to 0.5 in 0.25 s of paused time.
		Assert.Equal(0.5f, highlighter.tintSprite.color.a, 2);
		highlighter.Show();
		EngineHost.Run(0.1f);
		highlighter.Hide();
		float alpha = highlighter.tintSprite.color.a;
		// Hide mid-fade must freeze alpha somewhere in this range, and the next check shows it no
		// longer changes while the object is inactive.
		Assert.InRange(alpha, 0.1f, 0.7f);
		EngineHost.Run(0.3f);
		Assert.Equal(alpha, highlighter.tintSprite.color.a);
		Assert.False(highlighter.gameObject.activeSelf);
	}

	[Fact]
	public void TutorialCameraDarkensAroundAHighlightAndClearsAfterIt() {
		TutorialCamera tutorialCamera = Placeholder.Create<TutorialCamera>("TutorialCamera");
		GameObject chest = new GameObject("Chest");
		new GameObject("Lid").transform.SetParent(chest.transform, false);
		Time.timeScale = 0f;
		tutorialCamera.AddHighlight(chest);
		// Highlighting moves the chest's child onto the Tutorial layer as well, not just the
		// chest.
		Assert.Equal(LayerMask.NameToLayer("Tutorial"), chest.transform.GetChild(0).gameObject.layer);
		Assert.True(tutorialCamera.tintSprite.gameObject.activeSelf);
		EngineHost.Run(0.2f);
		// The tint reaches alpha 0.7 within 0.2 s while paused.
		Assert.Equal(0.7f, tutorialCamera.tintSprite.color.a, 2);
		tutorialCamera.RemoveHighlight(chest);
		Assert.Equal(0, chest.transform.GetChild(0).gameObject.layer);
		EngineHost.Run(0.1f);
		// After removal the tint fades out: still active at 0.1 s, inactive and clear by 0.25 s.
		Assert.True(tutorialCamera.tintSprite.gameObject.activeSelf);
		EngineHost.Run(0.15f);
		Assert.False(tutorialCamera.tintSprite.gameObject.activeSelf);
		Assert.Equal(Color.clear, tutorialCamera.tintSprite.color);
	}

	[Fact]
	public void WatchShowsTheSpriteInEnglishAndTheTextInAnotherLanguage() {
		WatchCN watch = Placeholder.Create<WatchCN>("Watch");
		Assert.True(watch.sprite.gameObject.activeSelf);
		Assert.False(watch.textMesh.gameObject.activeSelf);
		// Hide takes up to 0.25 s before the object is deactivated.
		watch.Hide();
		EngineHost.Run(0.25f);
		Assert.False(watch.gameObject.activeSelf);
		Language.SwitchLanguage(LanguageCode.FR);
		watch.Show();
		Assert.False(watch.sprite.gameObject.activeSelf);
		Assert.True(watch.textMesh.gameObject.activeSelf);
	}

	[Fact]
	public void ChestItemShowsTheNameFromTheCurrentLanguageSheet() {
		// A French sheet maps the item's name key to its display text.
		Resource("Languages/FR/ITEMS.json", "{\"ITEM_BAGEL_NAME\": \"Sandwich bagel\"}");
		TreasureChestItem chestItem = Placeholder.Create<TreasureChestItem>("ChestItem");
		chestItem.itemCountText.transform.localPosition = new Vector3(0f, -20f, 0f);
		Item bagel = ScriptableObject.CreateInstance<Item>();
		bagel.itemName = "Bagel Sandwich";
		bagel.itemNameKey = "ITEM_BAGEL_NAME";
		bagel.spriteName = "item_bagel";
		chestItem.SetItem(bagel, 3);
		// Before the switch, the key itself is shown as the name.
		Assert.Equal("ITEM_BAGEL_NAME", chestItem.itemNameText.text);
		Assert.Equal("x3", chestItem.itemCountText.text);
		Language.SwitchLanguage(LanguageCode.FR);
		chestItem.SetItem(bagel, 1);
		// After switching to French, the sheet's text is shown in upper case.
		Assert.Equal("SANDWICH BAGEL", chestItem.itemNameText.text);
		Assert.Equal("item_bagel", chestItem.itemSprite.spriteName);
		// A count of 1 hides the count text, and the name is expected at y −15.
		Assert.False(chestItem.itemCountText.gameObject.activeSelf);
		Assert.Equal(-15f, chestItem.itemNameText.transform.localPosition.y);
	}
}
