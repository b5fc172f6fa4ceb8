using System.Linq;
using DragonFireHost;
using PrivoTro.DragonFire;
using UnityEngine;
using Xunit;

namespace DragonFire.Tests
{
	/// <summary>
	/// Popups the game pushes over the map and the deck builder.
	/// </summary>
	public class PopupTests : BehindTheLicenceTest
	{
		private const int Knight = 2;
		private const int Cowboy = 4;
		private const int Robot = 6;

		private static T Shown<T>() where T : MenuState
		{
			RunUntil(() => MenuManager.instance.GetTopmostState() is T && !MenuManager.IsDoingTransition(false), 6000);
			return (T)MenuManager.instance.GetTopmostState();
		}

		/// <summary>
		/// Waits for a confirmation popup with that message (past any "Connecting" one).
		/// </summary>
		private static void Told(string message)
		{
			RunUntil(() => MenuManager.instance.GetTopmostState() is UserConfirmationPopup popup && popup.GetComponentsInChildren<DragonFireText>().Any(t => t.name == "Message" && t.Text == message));
		}

		/// <summary>
		/// The offers are loaded when the map first opens, and come in order from the
		/// catalog: the offer for players who reached episode 2 stays hidden though it comes
		/// first; the starter offer pops up once, then waits behind the map's offer button;
		/// short of cash it is refused, with cash its coins and card pack are the player's.
		/// </summary>
		[Fact]
		public void TheStarterOfferPopsUpWhenTheMapOpensAndIsBoughtFromTheOfferButton()
		{
			LogIn("dragonfire");
			Press("TapToContinue");
			OfferPopup popup = Shown<OfferPopup>();
			Assert.Equal("Starter offer", popup.title.Text);
			StoreProduct hidden = Store.Instance.products.GetProducts()[702];
			Assert.True(hidden.priority > Store.Instance.products.GetProducts()[701].priority);
			Assert.False(ConditionChecker.Instance.CheckConditions(hidden.conditions));
			Assert.Equal("Coins and a card pack", popup.offerContent.contentLayouts[1].descriptionText.Text);
			Assert.Equal("50", Touch.FindButton("CashPriceButton").GetComponentInChildren<DragonFireText>().Text);
			Press("CloseButton");
			Press("NewsCloseButton");
			Shown<MapState>();
			Press("OfferButton");
			Shown<OfferPopup>();

			Press("CashPriceButton");
			Told("You don't have enough cash.");
			Press("NeutralButton");
			Shown<OfferPopup>();
			Online.Instance.rdvWalletClient.RequestCheatBalance(ItemId.HardCurrency, 100);
			RunUntil(() => ClientMetaGame.MetaPlayer.inventory.GetItemAmount(ItemId.HardCurrency) == 100);
			int coins = ClientMetaGame.MetaPlayer.inventory.GetItemAmount(ItemId.SoftCurrency);
			Press("CashPriceButton");
			Told("You bought Starter offer.");
			Press("NeutralButton");
			CardPackPopup pack = Shown<CardPackPopup>();
			Assert.Equal(50, ClientMetaGame.MetaPlayer.inventory.GetItemAmount(ItemId.HardCurrency));
			Assert.Equal(coins + 2000, ClientMetaGame.MetaPlayer.inventory.GetItemAmount(ItemId.SoftCurrency));
			Assert.Equal(1, (int)Game.Server.Backend.GetPlayerData(Email)["store"]["offers"]["701"]["purchased"]);
			// The pack is opened and its cards collected, which closes it.
			GameObject background = pack.transform.Find("Background").gameObject;
			RunUntil(() =>
			{
				Touch.Press(background);
				RunFrames(150);
				return !pack.gameObject.activeInHierarchy;
			}, 20);
		}

		/// <summary>
		/// An offer's reward of three copies of one card shows their number beside it and on it.
		/// </summary>
		[Fact]
		public void AnOffersRewardOfCopiesOfOneCardShowsHowManyCopies()
		{
			LogIn("dragonfire");
			Press("TapToContinue");
			OfferPopup popup = Shown<OfferPopup>();
			ItemList contents = new ItemList();
			contents.cards.Add(new ItemList.CardPile(Knight, 3));
			popup.offerContent.SetupContent(OfferPopupContent.OfferContentLayout.Items_1, new[] { Knight }, contents, string.Empty);
			OfferLootItem item = popup.offerContent.contentLayouts[0].mainOfferItem;
			RunUntil(() => item.GetComponentInChildren<CardUI>() != null);
			Assert.Equal("3x", item.itemAmountText.Text);
			Assert.Equal("<size=80%>x</size>3", item.GetComponentInChildren<CardUI>().amountInDescription.Text);
		}

		/// <summary>
		/// A deck down to two themes: a card of a third dropped on it asks first which theme goes;
		/// yes drops every card of the replaced card's theme for the new one.
		/// </summary>
		[Fact]
		public void ACardOfAThirdThemeAsksToDropATheme()
		{
			LogInToTheMap();
			DeckBuilderTests.ToTheDeckBuilder();
			PlayerDeckBrowser deck = DeckBuilderUI.instance.playerDeckBrowser;
			System.Func<int, GameObject> opened = id =>
			{
				RunUntil(() => deck.isWidgetActive && !deck.inTransition);
				Touch.Press(GameObject.Find("PlayerDeckButton"));
				RunUntil(() => !deck.isWidgetActive && !deck.inTransition);
				return deck.expanderDeck.slots.First(s => !s.isEmpty && s.card.config.Id == id).gameObject;
			};
			DeckBuilderTests.DragOnto(opened(Cowboy), null);
			DeckBuilderTests.DragOnto(opened(Robot), null);
			DeckBuilderTests.DragOnto(DeckBuilderUI.instance.cardBrowser.cardContainer.First(s => !s.isEmpty && s.card.config.Id == Robot).gameObject, opened(Knight));
			ThemeLimitPopup popup = Shown<ThemeLimitPopup>();
			Assert.Equal("Fan Sci Mys", popup.discardTheme.text.Text + " " + popup.selectedThemes[0].text.Text + " " + popup.selectedThemes[1].text.Text);
			Press("YesButton");
			RunUntil(() => MenuManager.instance.GetTopmostState() is DeckBuilderUI);
			Assert.Equal(new[] { 5, 7, Robot }, DeckBuilder.activeDeck.Select(c => c.config.Id));
		}
	}
}
