using UnityEngine;
using Xunit;

// The boot, started as the program starts it: GamePreparation reads the saved items, currency, keys
// and game state, and only then lets the level (scene 2) start.
public class BootTests : EngineTest {
	[Fact]
	public void TheBootLoadsTheSaveBeforeTheLevelStarts() {
		BattleScene.Stock();
		ItemDatabase items = Resources.Load<ItemDatabase>("ItemDatabase");
		PlayerInventory.instance.AddItem(items.GetItemByName("Star Fruit"), 3, false);
		PlayerInventory.instance.SetMaxCurrency(200, false);
		PlayerInventory.instance.SetCurrency(150, false);
		PlayerInventory.instance.AddKey(KeyType.Blue, 1, false);
		SaveUtility.Save();

		EngineHost.Reset(dataPath);
		Program.Start();
		int levelStarts = 0, currencyAtStart = -1;
		EngineHost.RegisterScene(2, "Level", () => {
			levelStarts++;
			currencyAtStart = PlayerInventory.instance.currency;
		});
		Assert.True(EngineHost.RunUntil(() => levelStarts > 0, 5f));

		Assert.Equal(2, GamePreparation.scale);
		Assert.Equal("2x", tk2dSystem.CurrentPlatform);
		// 150 needs the saved maximum (the default is 100), which caps the currency at 200.
		Assert.Equal(150, currencyAtStart);
		PlayerInventory.instance.AddCurrency(100, false);
		Assert.Equal(200, PlayerInventory.instance.currency);
		// Only the saved item is in the backpack; the reloaded database's item is the one counted.
		Item fruit = ItemDatabase.instance.GetItemByName("Star Fruit");
		Assert.Equal(new[] { fruit }, PlayerInventory.instance.ItemList);
		Assert.Equal(3, PlayerInventory.instance.GetNumItems(fruit));
		Assert.Equal(1, PlayerInventory.instance.GetNumKeys(KeyType.Blue));
		Assert.Same(PlayerInventory.instance, PlayerGameState.instance.activeInventory);
		Assert.Null(EngineHost.Find("Videos"));
		EngineHost.Run(1f);
		Assert.Equal(1, levelStarts);
	}

	// From the start's level, Exit on the pause screen reaches the title screen, which asks a save
	// without the terms accepted to accept them; once accepted, they aren't asked again after a restart.
	[Fact]
	public void TitleScreenShowsTheTermsUntilTheyAreAccepted() {
		for (int run = 0; run < 2; run++) {
			EngineHost.Reset(dataPath);
			Program.Start();
			Assert.True(EngineHost.RunUntil(() => GameController.instance != null && GameController.instance.isInputEnabled, 10f));
			GUICamera.instance.pauseButton.uiItem.SimulateClick();
			GUICamera.instance.pauseScreen.exitButton.SimulateClick();
			Assert.True(EngineHost.RunUntil(() => Object.FindObjectOfType<TitleScreenController>() != null, 2f));
			EngineHost.Frame();
			GameObject popup = EngineHost.Find("ToU_PP_Popup");
			Assert.Equal(run == 0, popup != null);
			if (popup != null) {
				popup.GetComponent<ToUPPPopup>().termsOfUseButton.SimulateClick();
				Assert.NotNull(EngineHost.Find("ToU_PP_Text"));
				popup.GetComponent<ToUPPPopup>().acceptButton.SimulateClick();
				Assert.Equal(1, PlayerPrefs.GetInt("AcceptedTerms", 0));
				EngineHost.Run(0.5f);
				Assert.Null(EngineHost.Find("ToU_PP_Text"));
			}
		}
	}
}
