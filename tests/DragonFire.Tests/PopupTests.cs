using System.Linq;
using DragonFireHost;
using PrivoTro.DragonFire;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace DragonFire.Tests
{
	/// <summary>
	/// Popups the game pushes over the map and the deck builder.
	/// </summary>
	public class PopupTests : BehindTheLicenceTest
	{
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

		private static void ToTheDeckBuilder()
		{
			RunUntil(() => !MenuManager.IsDoingTransition(false));
			Press("DeckBuilderButton");
			RunUntil(() => SceneManager.GetActiveScene().name == "DeckBuilder" && DeckBuilderUI.instance != null && !MenuManager.IsDoingTransition(false), 6000);
		}

		/// <summary>
		/// The offers are loaded when the map comes back ten minutes after the store's last
		/// catalog: the starter offer pops up once, then waits behind the map's offer button;
		/// short of cash it is refused, with cash its coins and card pack are the player's.
		/// </summary>
		[Fact]
		public void TheStarterOfferPopsUpOnTheMapAfterTenMinutesAndIsBoughtFromTheOfferButton()
		{
			LogInToTheMap();
			RunFrames(18100);
			ToTheDeckBuilder();
			Press("BackButton");
			OfferPopup popup = Shown<OfferPopup>();
			Assert.Equal("Starter offer", popup.title.Text);
			Assert.Equal("Coins and a card pack", popup.offerContent.contentLayouts[1].descriptionText.Text);
			Assert.Equal("50", Touch.FindButton("CashPriceButton").GetComponentInChildren<DragonFireText>().Text);
			Press("CloseButton");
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
			Shown<CardPackPopup>();
			Assert.Equal(50, ClientMetaGame.MetaPlayer.inventory.GetItemAmount(ItemId.HardCurrency));
			Assert.Equal(coins + 2000, ClientMetaGame.MetaPlayer.inventory.GetItemAmount(ItemId.SoftCurrency));
			Assert.Equal(1, (int)Game.Server.Backend.GetPlayerData(Email)["store"]["offers"]["701"]["purchased"]);
		}
	}
}
