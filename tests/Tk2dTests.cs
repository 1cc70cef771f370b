using System.Linq;
using UnityEngine;
using Xunit;

// What comes in with the 2D Toolkit stand-in, run through the game's own code.
public class Tk2dTests : EngineTest {
	[Fact]
	public void TermsPageThroughWrappedParagraphsWithTheButtons() {
		// One paragraph wraps to two lines at the camera's width less 40; then three short paragraphs.
		string paragraph = string.Join(" ", Enumerable.Repeat("abcdefghi", 30));
		Resource("terms_of_use.txt", paragraph + "\n\nB\n\nC\n\nD");
		ToUPPText terms = Placeholder.Create<ToUPPText>("Terms");
		terms.ShowTermsOfUse();
		Assert.Equal("1/2", terms.pageCounter.text);
		// Page one takes the wrapped paragraph and B, keeping the blank line after B; page two
		// ends at D with no trailing break.
		Assert.Equal(paragraph + "\n\nB\n\n", terms.pagedText.textMesh.text);
		terms.nextPageButton.SimulateClick();
		Assert.Equal("2/2", terms.pageCounter.text);
		Assert.Equal("C\n\nD", terms.pagedText.textMesh.text);
		// Next on the last page and Previous on the first change nothing, and showing the terms
		// again goes back to page one.
		terms.nextPageButton.SimulateClick();
		Assert.Equal("2/2", terms.pageCounter.text);
		terms.ShowTermsOfUse();
		Assert.Equal("1/2", terms.pageCounter.text);
		terms.prevPageButton.SimulateClick();
		Assert.Equal("1/2", terms.pageCounter.text);
	}

	[Fact]
	public void FlickerSwapsAlphaEveryDelayAndRestartsOpaque() {
		GameObject go = new GameObject("Glow");
		go.SetActive(false);
		tk2dSprite sprite = go.AddComponent<tk2dSprite>();
		sprite.color = Color.red;
		tk2dSpriteFlicker flicker = go.AddComponent<tk2dSpriteFlicker>();
		flicker.delay = 0.1f;
		flicker.alpha2 = 0.5f;
		go.SetActive(true);
		// Elapsed time adds up to 0.05, 0.15, 0.30 and 0.40 s, so with a 0.1 s delay alpha reads
		// 1, 0.5, 1, 0.5; red stays 1 because only alpha is swapped.
		EngineHost.Run(0.05f);
		Assert.Equal(1f, sprite.color.a);
		EngineHost.Run(0.1f);
		Assert.Equal(0.5f, sprite.color.a);
		Assert.Equal(1f, sprite.color.r);
		EngineHost.Run(0.15f);
		Assert.Equal(1f, sprite.color.a);
		EngineHost.Run(0.1f);
		Assert.Equal(0.5f, sprite.color.a);
		go.SetActive(false);
		go.SetActive(true);
		Assert.Equal(1f, sprite.color.a);
	}

	/// <summary>
	/// Builds a logo sprite showing current; a null wanted keeps that name, otherwise
	/// LocalizedSprite is told to use wanted.
	/// </summary>
	static tk2dSprite LocalizedLogo(string current, string wanted) {
		GameObject go = new GameObject("Logo");
		go.SetActive(false);
		tk2dSprite sprite = go.AddComponent<tk2dSprite>();
		sprite.SetSprite(current);
		LocalizedSprite localized = go.AddComponent<LocalizedSprite>();
		localized.useSpriteName = wanted != null;
		localized.spriteName = wanted ?? "";
		go.SetActive(true);
		return sprite;
	}

	[Fact]
	public void LocalizedSpriteTakesTheLanguagesCollection() {
		// The collection lists logo at index 0 and logo_small at index 1, which gives the expected
		// spriteId values; under English no collection is assigned.
		Resource("Collections/JP_SpriteCollection.json", "{\"spriteNames\": [\"logo\", \"logo_small\"]}");
		tk2dSprite english = LocalizedLogo("logo", null);
		Assert.Null(english.Collection);
		Language.SwitchLanguage(LanguageCode.JA);
		tk2dSprite kept = LocalizedLogo("logo", null);
		Assert.Equal("JP_SpriteCollection", kept.Collection.name);
		Assert.Equal(0, kept.spriteId);
		tk2dSprite named = LocalizedLogo("logo", "logo_small");
		Assert.Equal("logo_small", named.spriteName);
		Assert.Equal(1, named.spriteId);
	}

	[Fact]
	public void XPBarFillFollowsProgressAndShrinksBelowItsMinimumWidth() {
		XPBar bar = Placeholder.Create<XPBar>("XPBar");
		bar.width = 200f;
		bar.fill.minWidth = 20f;
		CharacterLevel level = Placeholder.Create<CharacterLevel>("Level");
		level.levelTable.xpToNextLevel.AddRange(new[] { 100, 400 });
		bar.level = level;
		// 35 of the first 100 XP is 0.35 of the 200 width, so 70 at full scale. 85 more makes 120,
		// which is 20 into the next 400, so 10 wide and below the 20 minimum: the sprite stays 20
		// wide at scale 0.5. Adding 400 more passes the table's last entry and hides the fill.
		level.AddXP(35);
		Assert.Equal(70f, bar.fill.slicedSprite.dimensions.x);
		Assert.Equal(1f, bar.fill.slicedSprite.scale.x);
		level.AddXP(85);
		Assert.Equal(20f, bar.fill.slicedSprite.dimensions.x);
		Assert.Equal(0.5f, bar.fill.slicedSprite.scale.x);
		level.AddXP(400);
		Assert.False(bar.fill.gameObject.activeSelf);
	}

	[Fact]
	public void SettingsTogglesShowAndSetTheMutedGroupsAndTheNextRunKeepsThem() {
		GFAudioManager audio = GFAudioManager.instance;
		audio.Init();
		// 441000 samples at 44100 Hz mono is a 10 s clip; music loops in MUSIC_GROUP and sound
		// plays in the default group, which the SFX toggle mutes.
		AudioClip clip = AudioClip.Create("music", 441000, 1, 44100, false);
		AudioSource music = audio.PlayClip(clip, 1f, true, 0f, 128, GFAudioManager.MUSIC_GROUP);
		AudioSource sound = audio.PlayClip(clip);
		audio.MuteGroup(GFAudioManager.MUSIC_GROUP, true);
		SettingsMenu settings = Placeholder.Create<SettingsMenu>("Settings");
		settings.languages.Add(LanguageCode.EN);
		EngineHost.Frame();
		Assert.False(settings.musicToggle.IsOn);
		Assert.True(settings.sfxToggle.IsOn);
		Assert.False(sound.mute);
		settings.sfxToggle.uiItem.SimulateClick();
		Assert.True(sound.mute);
		settings.musicToggle.uiItem.SimulateClick();
		Assert.False(music.mute);
		Assert.True(audio.IsGroupMuted(GFAudioManager.SFX_GROUP));
		Assert.False(audio.IsGroupMuted(GFAudioManager.MUSIC_GROUP));

		// The program quits and starts again on the same save.
		EngineHost.Reset(dataPath);
		// After the restart, Init restores the SFX mute from the save, and a clip played in the
		// default group starts muted.
		GFAudioManager.instance.Init();
		Assert.True(GFAudioManager.instance.IsGroupMuted(GFAudioManager.SFX_GROUP));
		Assert.True(GFAudioManager.instance.PlayClip(clip).mute);
	}
}
