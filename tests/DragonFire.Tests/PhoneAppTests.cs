using System.Linq;
using DragonFireHost;
using Newtonsoft.Json.Linq;
using PrivoTro.DragonFire;
using UnityEngine;
using Xunit;

namespace DragonFire.Tests
{
	/// <summary>
	/// The phone's apps and its settings' promo code, as the player opens them from the map.
	/// </summary>
	public class PhoneAppTests : BehindTheLicenceTest
	{
		private static string Shown(string name)
		{
			return Object.FindObjectsOfType<DragonFireText>().Last(t => t.name == name && t.isActiveAndEnabled).Text;
		}

		private static int ServerCoins()
		{
			return (int)Game.Server.Backend.GetPlayerData(Email)["inventory"]["balance"].First(b => (string)b["code"] == "SC")["value"];
		}

		/// <summary>
		/// The player touches the promo code field and types the code on the keyboard.
		/// </summary>
		private static void EnterPromoCode(string code)
		{
			RunUntil(() => !MenuManager.IsDoingTransition(false));
			Press("PromoCodeInput");
			TouchScreenKeyboard.current.Type(code);
		}

		[Fact]
		public void APromoCodeIsRefusedEmptyAndGivesItsRewardOnce()
		{
			PhoneTests.OpenThePhone();
			Press("SettingsApp");
			RunUntil(() => MenuManager.instance.GetTopmostState() is SettingsMenuState);
			EnterPromoCode("");
			RunUntil(() => MenuManager.instance.GetTopmostState() is ErrorScenePopup && Shown("Description") == "This promo code is not valid.");
			Press("CloseButton");
			int coins = ClientMetaGame.MetaPlayer.SoftCurrency;

			EnterPromoCode("DRAGONGIFT");
			RunUntil(() => MenuManager.instance.GetTopmostState() is CardPackPopup);
			CardPackPopup pack = (CardPackPopup)MenuManager.instance.GetTopmostState();
			RunUntil(() => pack.packController.state == PackOpeningController.State.Done);
			StoreTests.TurnAndCollectTheCards(pack);
			RunUntil(() => MenuManager.instance.GetTopmostState() is SettingsMenuState);
			Assert.Equal(coins + 250, ClientMetaGame.MetaPlayer.SoftCurrency);
			Assert.Equal(coins + 250, ServerCoins());
			Assert.Equal(2, ClientMetaGame.MetaPlayer.FindCard(6).duplicateCount);

			EnterPromoCode("DRAGONGIFT");
			RunUntil(() => MenuManager.instance.GetTopmostState() is ErrorScenePopup && Shown("Description") == "This promo code is not valid.");
			Assert.Equal(coins + 250, ServerCoins());
		}
	}
}
