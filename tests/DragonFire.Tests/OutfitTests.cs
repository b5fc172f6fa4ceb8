using System.Linq;
using DragonFireHost;
using DragonFireServer;
using Newtonsoft.Json.Linq;
using PrivoTro.DragonFire;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace DragonFire.Tests
{
	/// <summary>
	/// A new deck filled, the player's looks: the outfit from the deck builder, and the avatar
	/// maker's pieces bought and coloured.
	/// </summary>
	public class OutfitTests : BehindTheLicenceTest
	{
		/// <summary>
		/// The item id the glasses carry in the inventory and in the server's outfit list.
		/// </summary>
		private const int Glasses = 1558;

		private static int Coins()
		{
			return ClientMetaGame.MetaPlayer.inventory.GetItemAmount(ItemId.SoftCurrency);
		}

		private static JObject ServerData()
		{
			return Game.Server.Backend.GetPlayerData(Email);
		}

		private static void OpenTheAvatarMaker()
		{
			RunUntil(() => !MenuManager.IsDoingTransition(false));
			Press("PhoneButton");
			Press("AvatarMakerApp");
			RunUntil(() => MenuManager.instance.GetTopmostState() is AvatarMakerMenuState && !MenuManager.IsDoingTransition(false), 6000);
		}

		private static void Choose(string piece)
		{
			// Single fails if no piece, or more than one piece, has this name key.
			Touch.Press(Object.FindObjectsOfType<AvatarPiece>().Single(p => p.config != null && p.config.nameKey == piece).gameObject);
		}

		/// <summary>
		/// Glasses for sale chosen, then home: the game asks to buy them at their price.
		/// </summary>
		private static void LeaveWithTheGlassesOn()
		{
			OpenTheAvatarMaker();
			Press("FaceTab");
			Choose("RoundGlasses");
			Press("HomeButton");
			// The popup can be on top before its buttons exist, so the wait also covers the Yes
			// button.
			RunUntil(() => MenuManager.instance.GetTopmostState() is ConfirmPurchasePopup && !MenuManager.IsDoingTransition(false) && Touch.FindButton("YesButton") != null);
			// The price shows on the Yes button's second label. The purchase tests below rely on
			// it being 300.
			Assert.Equal("300", ((ConfirmPurchasePopup)MenuManager.instance.GetTopmostState()).yesBtn.GetComponentsInChildren<DragonFireText>().Single(t => t.name == "Label2").Text);
			Assert.Contains(MenuManager.instance.GetTopmostState().GetComponentsInChildren<TMPro.TextMeshProUGUI>(), t => t.text == "Confirm purchase");
		}

		[Fact]
		public void ANewDeckIsAutoFilledWithTwoThemesAndKept()
		{
			LogInToTheMap();
			DeckBuilderTests.ToTheDeckBuilder();
			Press("NewDeckButton");
			RunFrames(30);
			// A new deck starts empty, which shows that the auto fill adds every card.
			Assert.Empty(DeckBuilder.activeDeck);

			Press("AutoFillButton");
			RunFrames(30);
			// The ids are joined in order, so the client and server comparisons also check the
			// order of the cards.
			string deck = string.Join(",", DeckBuilder.activeDeck.Select(c => c.config.Id));
			Assert.Equal(PlayerConfig.DeckSize, DeckBuilder.activeDeck.Count);
			Assert.Equal(2, ThemeUtil.GetUsedThemes(DeckBuilder.activeDeck).Count);

			Press("BackButton");
			RunUntil(() => SceneManager.GetActiveScene().name == "MapScene" && MapManager.Instance != null && !MenuManager.IsDoingTransition(false), 6000);
			RunFrames(30);
			Assert.Equal(deck, string.Join(",", ClientMetaGame.MetaPlayer.Deck.Select(c => c.config.Id)));
			// The server keeps decks under the deck's index written as a string.
			Assert.Equal(deck, string.Join(",", ServerData()["inventory"]["decks"][DeckBuilder.activeDeckIndex.ToString()]));
		}

		[Fact]
		public void AHatDraggedOnAndColouredIsKeptOnTheServer()
		{
			LogInToTheMap();
			DeckBuilderTests.ToTheDeckBuilder();
			Press("OutfitButton");
			RunUntil(() => OutfitPopupUI.instance != null && !MenuManager.IsDoingTransition(false), 6000);
			OutfitUI outfit = OutfitPopupUI.instance.outfitUI;
			// The palette button appears only once a piece is worn.
			Assert.Null(Touch.FindButton("PaletteButton"));

			DeckBuilderTests.DragOnto(outfit.itemContainer.GetOutfitItemSlot("StarterHat").item.gameObject, outfit.hero.gameObject);
			Assert.Contains(ClientMetaGame.MetaPlayer.ActiveGear, g => g.nameKey == "StarterHat");
			Press("PaletteButton");
			RunFrames(100);
			Touch.Press(Object.FindObjectsOfType<OutfitPaletteColor>().Single(c => c.color.nameKey == "DF_COLOR_RED").gameObject);
			// The colour is stored on the worn piece's customization data, and the same pair of
			// ids is checked on the server below.
			Assert.Equal((ItemId)1346, ClientMetaGame.MetaPlayer.GetGearCustomizationData((ItemId)1401).colorAItemId);

			// Back closes the palette first, then leaves.
			Press("BackButton");
			RunFrames(100);
			Press("BackButton");
			RunUntil(() => DeckBuilderUI.instance != null && !MenuManager.IsDoingTransition(false), 6000);
			RunFrames(30);
			// Worn gear keeps its colour under custom.a, while avatar pieces use "c" on their
			// outfit entry.
			Assert.Contains(ServerData()["active_gear"], g => (int)g["id"] == 1401 && (int)g["custom"]["a"] == 1346);
		}

		[Fact]
		public void APieceForSaleIsBoughtWithCoinsOnLeavingAndWorn()
		{
			LogInToTheMap();
			int coins = Coins();
			LeaveWithTheGlassesOn();

			Press("YesButton");
			RunUntil(() => SceneManager.GetActiveScene().name == "MapScene" && MapManager.Instance != null, 6000);
			RunFrames(50);

			Assert.Equal(coins - 300, Coins());
			Assert.Equal(coins - 300, StoreServices.Balance(ServerData(), "SC"));
			Assert.Equal(1, ClientMetaGame.MetaPlayer.inventory.GetItemAmount((ItemId)Glasses));
			Assert.Contains(ServerData()["avatar"]["outfit"], p => (int)p["id"] == Glasses);
		}

		[Fact]
		public void APieceForSaleIsRefusedWithTooFewCoins()
		{
			LogInToTheMap();
			// LoadCategory returns true once the category is loaded, so RunUntil retries it until
			// then.
			RunUntil(() => Store.Instance.LoadCategory(StoreConstants.Category.CardPacks));
			StoreProduct pack = Store.Instance.products.GetProducts()[301u];
			bool bought = false;
			Messenger<ItemList>.AddListener("StorePurchased", items => bought = true);
			// Card packs are bought until fewer than 300 coins remain, which is below the glasses'
			// price.
			while (Coins() >= 300)
			{
				// Reset before every purchase, so the wait covers only that purchase.
				bought = false;
				Store.Instance.Purchase(pack);
				RunUntil(() => bought);
			}
			// Taken after the packs are bought, so the comparison covers only the refused glasses.
			string server = ServerData()["inventory"].ToString();
			LeaveWithTheGlassesOn();

			Press("YesButton");
			RunUntil(() => MenuManager.instance.GetTopmostState() is UserConfirmationPopup);
			RunFrames(60);

			Assert.Contains(Object.FindObjectsOfType<ConfirmationPopupLayout>(), l => l.gameObject.activeInHierarchy && l.Message.Text == "You can't afford this.");
			// A refused purchase changes neither the client's inventory nor the server's.
			Assert.Equal(0, ClientMetaGame.MetaPlayer.inventory.GetItemAmount((ItemId)Glasses));
			Assert.Equal(server, ServerData()["inventory"].ToString());
		}

		[Fact]
		public void AColouredHairPieceIsKeptOnTheServer()
		{
			LogInToTheMap();
			OpenTheAvatarMaker();
			Press("HairTab");
			Choose("ShortHair");
			Touch.Press(Object.FindObjectsOfType<AvatarPieceGridGroup>().Single(g => g.type == GearType.Hair).paletteButton.Instance);
			Touch.Press(Object.FindObjectsOfType<OutfitPaletteColor>().Single(c => c.color.nameKey == "DF_COLOR_RED").gameObject);
			Press("HomeButton");
			// Leaving with changes asks for confirmation, and the positive button keeps them.
			Press("PositiveButton");
			RunUntil(() => SceneManager.GetActiveScene().name == "MapScene" && MapManager.Instance != null, 6000);
			RunFrames(50);

			Assert.Equal((ItemId)1346, ClientMetaGame.MetaPlayer.GetAvatarPieceColorCustomization(GearType.Hair));
			// Hair keeps its colour as "c" on its outfit entry, not under custom.a as worn gear
			// does.
			Assert.Contains(ServerData()["avatar"]["outfit"], p => (int)p["id"] == 1557 && (int)p["c"] == 1346);
		}
	}
}
