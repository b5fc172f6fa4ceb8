using System.Collections.Generic;
using System.Linq;
using DragonFireHost;
using Newtonsoft.Json.Linq;
using PrivoTro.DragonFire;
using UnityEngine;
using UnityEngine.SceneManagement;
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

		private static void OpenTheApp(string app, string view)
		{
			RunUntil(() => !MenuManager.IsDoingTransition(false));
			Press("PhoneButton");
			RunUntil(() => MenuManager.instance.GetTopmostState() is PhoneUIMenuState && MenuManager.instance.GetTopmostState().GetComponent<Animator>().GetBool("Show"));
			Press(app);
			RunUntil(() => GameObject.Find(view) != null && GameObject.Find(view).GetComponent<PhoneUIView>().visible);
		}

		private static T Row<T>(System.Func<T, bool> which) where T : MonoBehaviour
		{
			return Object.FindObjectsOfType<T>().FirstOrDefault(r => r.isActiveAndEnabled && which(r));
		}

		/// <summary>
		/// The map's first level won, the hero's fireballs finishing its boss, and its loot taken;
		/// back at the map's village. The achievements start as on a fresh device.
		/// </summary>
		private static void WinTheFirstLevel()
		{
			BattleLogic logic = BattleTests.StartLevel();
			GameStatsManager.Instance.GameStats.ResetAllAchievements();
			RunUntil(() => logic.units.Values.Any(u => u.isBoss && u.isReadyToPlay));
			Unit boss = logic.units.Values.First(u => u.isBoss);
			while (boss.alive)
			{
				logic.LocalPlayer.ActivateCardEffect(new Card(CardConfigs.GetCardById(9)), boss.position, null);
				RunFrames(10);
			}
			Press("ContinueButton");
			RunUntil(() => SceneManager.GetActiveScene().name == "LootScene" && Object.FindObjectOfType<CardItemUI>() != null);
			Press("Locker1");
			RunUntil(() => Object.FindObjectOfType<RewardItemLoot>().collectedCheck.gameObject.activeSelf);
			Press("NextButton");
			RunUntil(() => MapManager.Instance != null && SceneManager.GetActiveScene().name == "MapScene");
			Press("CloseButton");
			RunUntil(() => !MenuManager.IsDoingTransition(false));
			Press("BackButton");
		}

		/// <summary>
		/// A won level, its locker opened, and the free card pack opened show in the phone's
		/// statistics; the level counts toward the achievements the phone lists; the one the battle
		/// completes gives its reward once claimed. The settings' Google Play button meets a player
		/// who is not signed in.
		/// </summary>
		[Fact]
		public void AWonLevelShowsInTheStatsAndAchievementsAndACompletedOneIsClaimed()
		{
			WinTheFirstLevel();
			Press("FreePacksView");
			RunUntil(() => MenuManager.instance.GetTopmostState() is CardPackPopup);
			CardPackPopup pack = (CardPackPopup)MenuManager.instance.GetTopmostState();
			RunUntil(() => pack.packController.state == PackOpeningController.State.Done);
			StoreTests.TurnAndCollectTheCards(pack);

			OpenTheApp("StatsApp", "StatsView");
			RunUntil(() => Row<PlayerStatsLine>(l => l.statsName.Text == "Levels won") != null);
			Assert.Equal("1", Row<PlayerStatsLine>(l => l.statsName.Text == "Levels won").statsValue.Text);
			Assert.Equal("1", Row<PlayerStatsLine>(l => l.statsName.Text == "Lockers opened").statsValue.Text);
			Assert.Equal("1", Row<PlayerStatsLine>(l => l.statsName.Text == "Packs opened in all").statsValue.Text);
			Assert.Equal("Stats", PhoneTopBar());

			Press("PhoneBackButton");
			RunUntil(() => AchievementsCallout() == "1");
			Press("AchievementsApp");
			RunUntil(() => Row<PhoneUIAchievementEntry>(a => a.nameText.Text == "Zapper") != null);
			Assert.Equal("10%", Row<PhoneUIAchievementEntry>(a => a.nameText.Text == "Level Master").progressText.Text);
			Assert.False(Row<PhoneUIAchievementEntry>(a => a.nameText.Text == "Level Master").claimButton.activeSelf);
			Assert.Equal("0%", Row<PhoneUIAchievementEntry>(a => a.nameText.Text == "Battle Born").progressText.Text);
			PhoneUIAchievementEntry zapper = Row<PhoneUIAchievementEntry>(a => a.nameText.Text == "Zapper");
			Assert.Equal("100%", zapper.progressText.Text);
			int cash = ClientMetaGame.MetaPlayer.inventory.GetItemAmount(ItemId.HardCurrency);
			Touch.Press(zapper.claimButton);
			RunUntil(() => Row<PhoneUIAchievementEntry>(a => a.nameText.Text == "Zapper" && a.claimedObject.activeSelf) != null);
			Assert.False(Row<PhoneUIAchievementEntry>(a => a.nameText.Text == "Zapper").claimButton.activeSelf);
			Assert.Equal(cash + 5, ClientMetaGame.MetaPlayer.inventory.GetItemAmount(ItemId.HardCurrency));
			Assert.Equal(cash + 5, DragonFireServer.StoreServices.Balance(Game.Server.Backend.GetPlayerData(Email), "HC"));

			Press("PhoneBackButton");
			Assert.Null(AchievementsCallout());
			Press("SettingsApp");
			RunUntil(() => MenuManager.instance.GetTopmostState() is SettingsMenuState && !MenuManager.IsDoingTransition(false));
			List<string> shown = new List<string>();
			Application.logMessageReceived += (text, stack, type) => shown.Add(text);
			Press("GooglePlayGamesButton");
			RunFrames(10);
			Assert.Contains("[platform] sign-in: no account, not signed in", shown);
		}

		/// <summary>
		/// The number the callout on the achievements app shows, or null while none shows.
		/// </summary>
		private static string AchievementsCallout()
		{
			Callout callout = Object.FindObjectsOfType<Callout>().SingleOrDefault(c => c.GetComponentInParent<PhoneUIAchievementsCallout>() != null);
			return callout == null ? null : callout.text.text;
		}

		private static string PhoneTopBar()
		{
			return MenuManager.instance.GetLoadedMenuState<PhoneUIMenuState>().topBarText.Text;
		}

		/// <summary>
		/// The welcome message, shown by the game as a tutorial step shows it, is listed in the
		/// messages app with its sender and opened there.
		/// </summary>
		[Fact]
		public void AMessageTheGameShowedIsListedAndOpenedInTheMessagesApp()
		{
			LogInToTheMap();
			IngameMessages messages = ClientMetaGame.MetaPlayer.ingameMessages;
			RunUntil(() => messages.messageThreads.ContainsKey(1) && messages.messageThreads[1].messages.Count > 0);
			messages.DisplayMessage(1, 1);
			IngameMessage welcome = messages.GetMessageThread(1).messages[0];
			RunUntil(() => welcome.received);

			OpenTheApp("MessagesApp", "MessagesView");
			RunUntil(() => Row<PhoneUIMessageThread>(t => t.messageText.Text == welcome.message) != null);
			PhoneUIMessageThread thread = Row<PhoneUIMessageThread>(t => true);
			Assert.Equal("Welcome", thread.threadName.Text);
			Assert.NotNull(thread.actorIcon.sprite);
			Touch.Press(thread.gameObject);
			RunUntil(() => Row<PhoneUIMessageSingle>(m => m.messageText.Text == welcome.message) != null);
			Assert.Equal("Mayor", Row<PhoneUIMessageSingle>(m => true).actorName.Text);
			Assert.Null(Row<PhoneUIMessageThread>(t => true));
			Assert.Equal(thread.threadName.Text, PhoneTopBar());
			Press("PhoneBackButton");
			RunUntil(() => Row<PhoneUIMessageThread>(t => true) != null);
		}

		/// <summary>
		/// The deck tip, a message without a voicemail, leaves the screen when its 8 seconds are up.
		/// </summary>
		[Fact]
		public void AMessageWithoutAVoicemailLeavesTheScreenAfterItsDelay()
		{
			LogInToTheMap();
			IngameMessages messages = ClientMetaGame.MetaPlayer.ingameMessages;
			RunUntil(() => messages.messageThreads.ContainsKey(2) && messages.messageThreads[2].messages.Count > 0);
			messages.DisplayMessage(2, 1);
			RunUntil(() => Row<IngameMessageView>(v => v.shown) != null);

			RunFrames(8 * 30);
			Assert.Null(Row<IngameMessageView>(v => v.shown));
		}

		/// <summary>
		/// A thread whose last message says another plays next ends on that message and is kept by
		/// the server.
		/// </summary>
		[Fact]
		public void AThreadEndingOnAMessageThatPlaysNextIsKeptByTheServer()
		{
			LogInToTheMap();
			IngameMessages messages = ClientMetaGame.MetaPlayer.ingameMessages;
			RunUntil(() => messages.messageThreads.ContainsKey(2) && messages.messageThreads[2].messages.Count > 0);
			messages.messageThreads[2].messages[0].playNext = true;
			messages.DisplayMessage(2, 1);

			RunUntil(() => Game.Server.Backend.GetPlayerData(Email)["messages"]?["2"] != null, 600);
		}

		/// <summary>
		/// The Facebook app ranks the player among its friends, and each of its requests ends in
		/// the game's own failure text, Facebook never being available.
		/// </summary>
		[Fact]
		public void TheFacebookAppRanksThePlayerAndItsRequestsFail()
		{
			List<string> shown = new List<string>();
			Application.logMessageReceived += (text, stack, type) => shown.Add(text);
			LogInToTheMap();
			OpenTheApp("FacebookApp", "FacebookView");
			RunUntil(() => Row<PhoneUILeaderboardEntry>(e => true) != null);
			PhoneUILeaderboardEntry player = Row<PhoneUILeaderboardEntry>(e => true);
			Assert.Equal("1", player.rankText.Text);
			Assert.Equal(ClientMetaGame.MetaPlayer.Experience.ToString(), player.experienceText.Text);

			Press("FacebookLoginButton");
			Press("FacebookShareButton");
			Press("FacebookInviteButton");
			Press("FacebookFriendsButton");
			RunFrames(5);
			Assert.Equal(new[] { "Facebook login failed.", "The post could not be shared.", "The invitation could not be sent." },
				shown.Where(t => t.StartsWith("[device] _ShowToastMessage")).Select(t => t.Substring("[device] _ShowToastMessage(".Length).Split(',')[0]));
			Assert.Contains(shown, t => t.StartsWith("Error Fetching Facebook Friends."));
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
