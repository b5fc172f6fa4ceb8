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
	/// Behind the licence step, logged in by e-mail: a card with copies enough for its next star
	/// level is opened from the loot's upgrade view after a won level and evolved in its tech tree.
	/// </summary>
	public class CardUpgradeTests : BehindTheLicenceTest
	{
		private const int Knight = 2;
		private const int Fireball = 9;

		/// <summary>
		/// The Knight's entry as the server stores it: the tests compare its "s" with the client's
		/// star level and its "c" with the client's copy count.
		/// </summary>
		private static JObject ServerCard()
		{
			return (JObject)Game.Server.Backend.GetPlayerData(Email)["inventory"]["cards"].First(c => (int)c["id"] == Knight);
		}

		/// <summary>
		/// The player has this many Knights (set through the game's cheat request), wins the map's
		/// first level, takes its coins from a locker and goes on to the upgrade view.
		/// </summary>
		private static void ToTheUpgradeView(int knights)
		{
			LogInToTheMap();
			// The cheat request is answered asynchronously, so the test waits until the client
			// sees the new count before moving on.
			Online.Instance.rdvInventoryClient.RequestCheatCardDuplicates(new List<int> { Knight }, new List<int> { knights });
			RunUntil(() => ClientMetaGame.MetaPlayer.FindCard(Knight).duplicateCount == knights);
			Press("ContinueButton");
			RunUntil(() => GameObject.Find("Level_Episode1_Gen_1") != null);
			Touch.Press(GameObject.Find("Level_Episode1_Gen_1").GetComponentInChildren<ClickableNode>().gameObject);
			Press("PlayButton");
			// Cards are cast only once the boss exists and is ready to play.
			RunUntil(() => BattleField.Instance != null && BattleField.Instance.handler != null && BattleField.Instance.handler.Logic.units.Values.Any(u => u.isBoss && u.isReadyToPlay));
			Player player = BattleField.Instance.handler.Logic.LocalPlayer;
			Unit boss = BattleField.Instance.handler.Logic.units.Values.First(u => u.isBoss);
			while (boss.alive)
			{
				// Id 9 is the Fireball, cast at the boss until it dies; the ten frames let each
				// cast land before alive is read again.
				player.ActivateCardEffect(new Card(CardConfigs.GetCardById(9)), boss.position, null);
				RunFrames(10);
			}
			Press("ContinueButton");
			RunUntil(() => SceneManager.GetActiveScene().name == "LootScene" && Object.FindObjectOfType<CardItemUI>() != null);
			Press("Locker1");
			RunUntil(() => Object.FindObjectOfType<RewardItemLoot>().collectedCheck.gameObject.activeSelf);
			Press("NextButton");
		}

		[Fact]
		public void AKnightWithCopiesEnoughIsEvolvedFromTheLootsUpgradeViewAndFightsStronger()
		{
			List<string> missing = MissingAssets();
			ToTheUpgradeView(6);
			Press("CardSlot");
			RunUntil(() => CardPopup.Instance != null && CardPopup.Instance.activeCard != null);
			RunFrames(60);
			// A first visit to the tech tree and back, then the popup closed and reopened, so the
			// evolve below runs in a popup opened a second time.
			Press("TechTreeButton");
			RunUntil(() => TechTreeHandler.Instance.isActive && CardPopup.Instance.state == CardPopup.State.TechTree);
			Press("BackButton");
			RunUntil(() => CardPopup.Instance.state == CardPopup.State.Normal);
			Press("CloseButton");
			RunUntil(() => CardPopup.Instance == null);
			Press("CardSlot");
			RunUntil(() => CardPopup.Instance != null && CardPopup.Instance.activeCard != null);
			RunFrames(60);
			Card knight = CardPopup.Instance.card;
			Assert.Equal(Knight, knight.config.Id);
			// Six copies held, five needed for the first star.
			Assert.Equal("6/5", GameObject.Find("DuplicatesText").GetComponent<DragonFireText>().Text);
			int coins = ClientMetaGame.MetaPlayer.inventory.GetItemAmount(ItemId.SoftCurrency);
			int health = knight.characterConfig.health.value;

			Press("TechTreeButton");
			RunUntil(() => TechTreeHandler.Instance.isActive && CardPopup.Instance.state == CardPopup.State.TechTree);
			Press("EvolveButton");
			// The wait is on the server's copy, because the client's card changes only after the
			// server has answered.
			RunUntil(() => (int?)ServerCard()["s"] == 1);
			Assert.Equal(1, knight.starLevel);
			Assert.Equal(1, knight.duplicateCount);
			Assert.Equal(1, (int)ServerCard()["c"]);
			// The evolve costs 100 coins, taken both on the client and in the server's store.
			Assert.Equal(coins - 100, ClientMetaGame.MetaPlayer.inventory.GetItemAmount(ItemId.SoftCurrency));
			Assert.Equal(coins - 100, DragonFireServer.StoreServices.Balance(Game.Server.Backend.GetPlayerData(Email), "SC"));
			// The first star adds 32 health to the Knight.
			Assert.Equal(health + 32, knight.characterConfig.health.value);

			Press("BackButton");
			// The five copies are spent (6 - 5 = 1), and the next star needs 10.
			RunUntil(() => CardPopup.Instance.state == CardPopup.State.Normal && GameObject.Find("DuplicatesText").GetComponent<DragonFireText>().Text == "1/10");
			Assert.Empty(missing);
		}

		[Fact]
		public void WithTooFewCoinsTheTechTreeSaysSoAndNothingIsSpent()
		{
			ToTheUpgradeView(6);
			Press("CardSlot");
			RunUntil(() => CardPopup.Instance != null && CardPopup.Instance.activeCard != null);
			RunFrames(60);
			// 99 is one coin short of the 100 the evolve costs. It is set after the popup is open
			// and before the tech tree is entered.
			Online.Instance.rdvWalletClient.RequestCheatBalance(ItemId.SoftCurrency, 99);
			RunUntil(() => ClientMetaGame.MetaPlayer.inventory.GetItemAmount(ItemId.SoftCurrency) == 99);
			Press("TechTreeButton");
			RunUntil(() => TechTreeHandler.Instance.isActive && CardPopup.Instance.state == CardPopup.State.TechTree);
			Press("EvolveButton");
			RunUntil(() => GameObject.Find("NotificationText") != null);
			Assert.Equal("Not enough coins.", GameObject.Find("NotificationText").GetComponent<DragonFireText>().Text);
			RunFrames(30);
			Assert.Equal(0, CardPopup.Instance.card.starLevel);
			Assert.Equal(6, CardPopup.Instance.card.duplicateCount);
			Assert.Equal(99, ClientMetaGame.MetaPlayer.inventory.GetItemAmount(ItemId.SoftCurrency));
			// No "s" at all: the server never recorded an evolve.
			Assert.Null(ServerCard()["s"]);
			Assert.Equal(99, DragonFireServer.StoreServices.Balance(Game.Server.Backend.GetPlayerData(Email), "SC"));
		}

		/// <summary>
		/// The Knight tapped in the deck builder's collection, its popup swiped on to a spell, which
		/// has no tech tree, and back: the Knight's tech tree opens again and it evolves there.
		/// </summary>
		[Fact]
		public void AKnightSwipedToASpellAndBackInItsPopupStillOpensItsTechTreeAndEvolves()
		{
			LogInToTheMap();
			Online.Instance.rdvInventoryClient.RequestCheatCardDuplicates(new List<int> { Knight }, new List<int> { 6 });
			RunUntil(() => ClientMetaGame.MetaPlayer.FindCard(Knight).duplicateCount == 6);
			DeckBuilderTests.ToTheDeckBuilder();
			Touch.Press(DeckBuilderUI.instance.cardBrowser.cardContainer.First(s => !s.isEmpty && s.card.config.Id == Knight).gameObject);
			RunUntil(() => CardPopup.Instance != null && CardPopup.Instance.activeCard != null);
			RunFrames(60);
			Press("RightButton");
			RunUntil(() => CardPopup.Instance.card.config.Id == Fireball);
			RunFrames(60);
			Press("LeftButton");
			RunUntil(() => CardPopup.Instance.card.config.Id == Knight);
			RunFrames(60);
			// Outside the tech tree the popup has no evolve button.
			Assert.Null(Touch.FindButton("EvolveButton"));
			Press("TechTreeButton");
			RunUntil(() => TechTreeHandler.Instance.isActive && CardPopup.Instance.state == CardPopup.State.TechTree);
			Press("EvolveButton");
			RunUntil(() => (int?)ServerCard()["s"] == 1);
		}

		[Fact]
		public void TheServerRefusesAnEvolveWithTooFewCopiesAndKeepsTheCardAndCoins()
		{
			// No cheat here, so the Knight lacks the copies for a star, and the balance must still
			// read 500 afterwards.
			LogInToTheMap();
			RDVService.Error? answer = null;
			Online.Instance.rdvTechTree.RequestEvolveCard(error => answer = error, Knight);
			RunUntil(() => answer.HasValue);
			Assert.NotEqual(RDVService.Error.NoError, answer.Value);
			Assert.Null(ServerCard()["s"]);
			Assert.Equal(500, DragonFireServer.StoreServices.Balance(Game.Server.Backend.GetPlayerData(Email), "SC"));
		}
	}
}
