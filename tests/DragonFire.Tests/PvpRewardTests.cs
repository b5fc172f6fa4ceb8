using System;
using System.Collections.Generic;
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
	/// What PvP wins bring: the card pack of the board game store once its wins are in, and the
	/// reward of a rank the player is promoted from. The matches' results reach the server through
	/// the game's own cheat requests.
	/// </summary>
	public class PvpRewardTests : BehindTheLicenceTest
	{
		private static void OpenTheStore()
		{
			RunUntil(() => !MenuManager.IsDoingTransition(false));
			Press("BoardGameStoreButton");
			RunUntil(() => SceneManager.GetActiveScene().name == "BoardGameStoreScene" && !MenuManager.IsDoingTransition(false), 6000);
		}

		/// <summary>
		/// The store reads the player's rank, then back on the map the results arrive, and the
		/// store is opened again.
		/// </summary>
		internal static void PlayMatches(params bool[] wins)
		{
			LogInToTheMap();
			OpenTheStore();
			RunUntil(() => PVP.Instance.Init());
			Press("ReturnButton");
			RunUntil(() => SceneManager.GetActiveScene().name == "MapScene" && !MenuManager.IsDoingTransition(false));
			foreach (bool win in wins)
			{
				RDVService.Error? result = null;
				if (win)
				{
					Online.Instance.rdvPvPClient.RequestCheatWin(e => result = e);
				}
				else
				{
					Online.Instance.rdvPvPClient.RequestCheatLoss(e => result = e);
				}
				RunUntil(() => result != null);
			}
			OpenTheStore();
		}

		internal static JObject ServerPvp()
		{
			return (JObject)Game.Server.Backend.GetPlayerData(Email)["pvp"];
		}

		/// <summary>
		/// The client's wallet and cards, the same on both sides when they agree.
		/// </summary>
		private static string ClientWallet()
		{
			return ClientMetaGame.MetaPlayer.inventory.GetItemAmount(ItemId.SoftCurrency) + " " + ClientMetaGame.MetaPlayer.inventory.GetItemAmount(ItemId.PVPCurrency) + " " + ClientMetaGame.MetaPlayer.inventory.GetItemAmount(ItemId.HardCurrency) + " | " + StoreTests.ClientCards();
		}

		private static string ServerWallet()
		{
			JObject data = Game.Server.Backend.GetPlayerData(Email);
			return StoreServices.Balance(data, "SC") + " " + StoreServices.Balance(data, "PC") + " " + StoreServices.Balance(data, "HC") + " | " + StoreTests.ServerCards();
		}

		[Fact]
		public void APromotionShowsTheRewardOfTheRankLeftWhichLandsWhenClaimed()
		{
			PlayMatches(true, true, true);
			RunUntil(() => MenuManager.instance.GetTopmostState() is PvPSeasonRewardsPopup);
			PvPSeasonRewardsPopup popup = (PvPSeasonRewardsPopup)MenuManager.instance.GetTopmostState();
			Assert.Equal(2, (int)ServerPvp()["rank"]);
			Assert.Equal("2", popup.rewardRanksUI.rankNumber.Text);
			int coins = ClientMetaGame.MetaPlayer.SoftCurrency;
			int copies = ClientMetaGame.MetaPlayer.FindCard(6)?.duplicateCount ?? 0;

			Press("ClaimRewardButton");
			RunUntil(() => MenuManager.instance.GetTopmostState() is CardPackPopup);
			CardPackPopup pack = (CardPackPopup)MenuManager.instance.GetTopmostState();
			RunUntil(() => pack.packController.state == PackOpeningController.State.Done);
			StoreTests.TurnAndCollectTheCards(pack);
			RunUntil(() => MenuManager.instance.GetTopmostState() is DailyShopUIMenuState);

			Assert.False(popup.gameObject.activeInHierarchy);
			Assert.Equal(coins + 200, ClientMetaGame.MetaPlayer.SoftCurrency);
			Assert.Equal(copies + 2, ClientMetaGame.MetaPlayer.FindCard(6).duplicateCount);
			Assert.Equal(ServerWallet(), ClientWallet());
		}

		[Fact]
		public void ThreeWinsOpenThePvPCardPackAndStartItsTimer()
		{
			PlayMatches(false, true, true, true);
			string wallet = ClientWallet();
			Press("OpenPackButton");
			RunUntil(() => MenuManager.instance.GetTopmostState() is CardPackPopup);
			CardPackPopup pack = (CardPackPopup)MenuManager.instance.GetTopmostState();
			RunUntil(() => pack.packController.state == PackOpeningController.State.Done);
			Assert.Equal(2, pack.packController.realCards.Count);
			StoreTests.TurnAndCollectTheCards(pack);
			RunUntil(() => MenuManager.instance.GetTopmostState() is DailyShopUIMenuState);

			Assert.NotEqual(wallet, ClientWallet());
			Assert.Equal(ServerWallet(), ClientWallet());
			Assert.Equal(0, (int)ServerPvp()["cardpack"]["wins"]);
			Assert.True((long)ServerPvp()["cardpack"]["unlock_time"] > DateTimeOffset.UtcNow.ToUnixTimeSeconds());
			Assert.Equal(PVPPackUI.State.TimerIsRunning, UnityEngine.Object.FindObjectOfType<BoardGameStorePVPPackUI>().state);
		}

		/// <summary>
		/// Rank 40 is reached by the cheat wins, three a rank.
		/// </summary>
		[Fact]
		public void APlayerOfRankFortyFinishingAMatchIsReportedTheSeasonedVeteranAchievement()
		{
			PlayMatches(Enumerable.Repeat(true, 117).ToArray());
			Assert.Equal(40, (int)ServerPvp()["rank"]);
			List<string> reported = new List<string>();
			Application.logMessageReceived += (text, stack, type) => reported.Add(text);
			Press("StartPVPBattleButton");
			PvpTests.PlayCardsUntilTheEnd(PvpTests.MatchOn());
			Assert.Contains(reported, line => line.EndsWith(" com.valdemex.privotro.southpark.seasoned_veteran"));
		}
	}
}
