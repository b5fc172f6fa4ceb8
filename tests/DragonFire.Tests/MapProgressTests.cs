using System.Linq;
using DragonFireHost;
using PrivoTro.DragonFire;
using PrivoTro.DragonFire.SinglePlayerEpisodes;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace DragonFire.Tests
{
	/// <summary>
	/// Behind the licence step, logged in by e-mail: the map's levels, their cards, loot and
	/// progress, and what the map shows besides (news, the rating prompt).
	/// </summary>
	public class MapProgressTests : BehindTheLicenceTest
	{
		private const int Knight = 2;
		private const int Robot = 6;
		private const int Bat = 8;

		/// <summary>
		/// From the map (past its continue button when it shows) through a level's pre-battle popup
		/// into the level, once the hero walks.
		/// </summary>
		internal static void StartLevel(string levelId)
		{
			RunUntil(() => !MenuManager.IsDoingTransition(false) && MapManager.Instance != null);
			RunFrames(30);
			if (Touch.FindButton("ContinueButton") != null)
			{
				Press("ContinueButton");
			}
			RunUntil(() => GameObject.Find(levelId) != null && !MenuManager.IsDoingTransition(false));
			Touch.Press(GameObject.Find(levelId).GetComponentInChildren<ClickableNode>().gameObject);
			Press("PlayButton");
			RunUntil(() => BattleField.Instance != null && BattleField.Instance.handler != null && BattleField.Instance.handler.Logic.CurrentState == GameState.State.MovingBattle);
		}

		/// <summary>
		/// The player logs in to the map again on another phone, which holds nothing of the first.
		/// </summary>
		private void LogInOnAnotherPhone()
		{
			Start(NewRunFolder(), true);
			LogIn("dragonfire");
			Press("TapToContinue");
			RunUntil(() => MapManager.Instance != null && SceneManager.GetActiveScene().name == "MapScene" && !MenuManager.IsDoingTransition(false));
		}

		/// <summary>
		/// Fireballs cast on the level's boss, once it comes, until it falls.
		/// </summary>
		private static void KillTheBoss()
		{
			BattleLogic logic = BattleField.Instance.handler.Logic;
			RunUntil(() => logic.units.Values.Any(u => u.isBoss && u.isReadyToPlay), 6000);
			Unit boss = logic.units.Values.First(u => u.isBoss);
			for (int cast = 0; boss.alive; cast++)
			{
				Assert.True(cast < 20 && logic.LocalPlayer.Hero.alive);
				logic.LocalPlayer.ActivateCardEffect(new Card(CardConfigs.GetCardById(9)), boss.position, null);
				RunFrames(10);
			}
		}

		/// <summary>
		/// The level played from the map until its boss falls to fireballs, its loot taken if it
		/// has any, and back on the map.
		/// </summary>
		private static void WinLevel(string levelId)
		{
			StartLevel(levelId);
			KillTheBoss();
			Press("ContinueButton");
			RunUntil(() => (SceneManager.GetActiveScene().name == "LootScene" || SceneManager.GetActiveScene().name == "MapScene") && !MenuManager.IsDoingTransition(false), 6000);
			if (SceneManager.GetActiveScene().name == "LootScene")
			{
				RunUntil(() => Object.FindObjectOfType<CardItemUI>() != null);
				RewardItemLoot reward = Object.FindObjectOfType<RewardItemLoot>();
				Press("Locker1");
				RunUntil(() => reward.collectedCheck.gameObject.activeSelf);
				Press("NextButton");
			}
			RunUntil(() => MapManager.Instance != null && SceneManager.GetActiveScene().name == "MapScene" && !MenuManager.IsDoingTransition(false), 6000);
		}

		[Fact]
		public void AKnightAndABatPlayedFromTheHandTakeTheirPlaceAndFight()
		{
			LogInToTheMap();
			DeckBuilderTests.ToTheDeckBuilder();
			DeckBuilderUI ui = DeckBuilderUI.instance;
			DeckBuilderTests.DragOnto(ui.cardBrowser.cardContainer.First(s => !s.isEmpty && s.card.config.Id == Bat).gameObject, ui.playerDeckBrowser.expanderDeck.slots.First(s => !s.isEmpty && s.card.config.Id == Robot).gameObject);
			Press("BackButton");
			RunUntil(() => ui.playerDeckBrowser.isWidgetActive && !ui.playerDeckBrowser.inTransition);
			RunFrames(40);
			Press("BackButton");
			StartLevel("Level_Episode1_Gen_1");
			BattleLogic logic = BattleField.Instance.handler.Logic;

			// Cards are played as the game lets them (not while a unit of the same character is on
			// the field, so the enemy's fall; one let go where it can't be played goes back to the
			// hand), the Knight or the Bat first, until each is out; each brings one unit, and that
			// unit fights.
			foreach (int cardId in new[] { Knight, Bat })
			{
				RunUntil(() =>
				{
					Unit blocker = logic.units.Values.FirstOrDefault(u => u.team == Team.PlayerB && u.card.config.Id == cardId);
					if (blocker != null)
					{
						blocker.TakeDamageInternal(-1, blocker.HitPoints, false, false);
						RunFrames(10);
					}
					IngameCardDrag drag = Object.FindObjectsOfType<IngameCardDrag>().Where(d => d.draggable && (d.metaCard.config.Id == cardId || (d.metaCard.config.Id != Knight && d.metaCard.config.Id != Bat))).OrderByDescending(d => d.metaCard.config.Id == cardId).FirstOrDefault();
					if (drag != null)
					{
						Touch.Drag(drag.GetComponent<CardUI>().hitBox, new Vector2(300f, 1100f));
						RunFrames(10);
					}
					return logic.units.Values.Any(u => u.team == Team.PlayerA && u.card.config.Id == cardId);
				}, 6000);
				Unit unit = logic.units.Values.Single(u => u.team == Team.PlayerA && u.card.config.Id == cardId);
				RunUntil(() => unit.CurrentState == Unit.State.Attacking || unit.CurrentState == Unit.State.AttackingWhileHurt);
				Assert.Single(logic.units.Values, u => u.team == Team.PlayerA && u.card.config.Id == cardId);
			}
		}

		[Fact]
		public void ThreeLevelsWonAreKeptByTheServerAndShownOnTheMapAfterTheNextLogin()
		{
			LogInToTheMap();
			foreach (string levelId in new[] { "Level_Episode1_Gen_1", "Level_Episode1_Gen_2", "Level_Episode1_Mys_3" })
			{
				WinLevel(levelId);
			}
			Assert.Equal("[{\"id\":1,\"node\":5,\"state\":1}]", Game.Server.Backend.GetPlayerData(Email)["episodes"].ToString(Newtonsoft.Json.Formatting.None));

			// The player logs in again on another phone, which holds nothing of the first; the map
			// shows the three levels passed and the fourth to play.
			LogInOnAnotherPhone();
			EpisodeHandler route = MapManager.Instance.episodeHandler;
			Assert.All(new[] { 1, 2, 3 }, level => Assert.Equal(LevelSlot.LevelState.Passed, route.GetLevelSlot(1, level).levelState));
			Assert.Equal(LevelSlot.LevelState.Unlocked, route.GetLevelSlot(1, 4).levelState);
		}

		[Fact]
		public void APaidLockerGivesTheSameCoinsOnTheClientAndTheServer()
		{
			LogInToTheMap();
			StartLevel("Level_Episode1_Gen_1");
			KillTheBoss();
			Press("ContinueButton");
			RunUntil(() => SceneManager.GetActiveScene().name == "LootScene" && Object.FindObjectOfType<CardItemUI>() != null);
			Press("Locker1");
			RunUntil(() => Object.FindObjectOfType<RewardItemLoot>().collectedCheck.gameObject.activeSelf);

			// One more locker bought with coins, then opened: its reward is the server's draw.
			int coins = ClientMetaGame.MetaPlayer.inventory.GetItemAmount(ItemId.SoftCurrency);
			Press("BuyLockerButton");
			RunUntil(() => ClientMetaGame.MetaPlayer.inventory.GetItemAmount(ItemId.SoftCurrency) < coins);
			Press("Locker2");
			RunUntil(() => OnDemandSingletonMonoBehaviour<LootManager>.Instance.GetRewardForLocker(1) != null);
			Assert.Equal(DragonFireServer.StoreServices.Balance(Game.Server.Backend.GetPlayerData(Email), "SC"), ClientMetaGame.MetaPlayer.inventory.GetItemAmount(ItemId.SoftCurrency));
		}

		/// <summary>
		/// A walk begun while the hero enters the map towards a level stops that walk: the hero
		/// stays at the later walk's level, and the level entered towards is not started.
		/// </summary>
		[Fact]
		public void AWalkBegunWhileTheHeroEntersTowardsALevelStopsThatWalk()
		{
			LogInToTheMap();
			MapHero hero = MapManager.Instance.hero;
			EpisodeHandler route = MapManager.Instance.episodeHandler;
			bool reached = false;
			hero.WalkToTargetFromOutsideScreen(route.GetLevelSlot(1, 1), route.GetLevelSlot(1, 4), () => reached = true);
			RunFrames(20);
			hero.WalkToTarget(route.GetLevelSlot(1, 4), route.GetLevelSlot(1, 2));
			RunFrames(300);
			Assert.Equal(route.GetLevelSlot(1, 2).transform.position, hero.transform.position);
			Assert.False(reached);
		}

		[Fact]
		public void TheRatingPromptShowsAtLevelTwelveAndAskMeLaterKeepsItAwayForNow()
		{
			// The player's progress, as the game writes it after a level: level 12 reached (its
			// node, after eleven levels and the requirement between each two).
			LogInToTheMap();
			ClientMetaPlayer.EpisodeMetaDataContainer progress = new ClientMetaPlayer.EpisodeMetaDataContainer();
			progress.nodeData[22] = new ClientMetaPlayer.EpisodeMetaDataContainer.NodeData { started = true };
			Online.Instance.rdvGameStateClient.RequestWriteEpisode(null, 1, progress);
			RunUntil(() => (int)Game.Server.Backend.GetPlayerData(Email)["episodes"][0]["node"] == 22);
			Assert.Null(GameObject.Find("RatingPopup"));

			LogInOnAnotherPhone();
			RunUntil(() => GameObject.Find("RatingPopup") != null && !MenuManager.IsDoingTransition(false));
			Assert.Equal("12", MapManager.Instance.episodeHandler.GetLevelSlot(1, 12).levelNumber.text);
			// Its answers: no thanks, ask me later (the neutral one), rate.
			Press("NeutralButton");
			RunUntil(() => GameObject.Find("RatingPopup") == null || !GameObject.Find("RatingPopup").activeInHierarchy);
			Assert.NotEqual(string.Empty, PlayerPrefs.GetString("LAST_SHOWN_TIME", string.Empty));
			Assert.Equal(0, PlayerPrefs.GetInt("DONT_SHOW_REVIEW_POPUP", 0));

			// Back on the map later the same day: not asked again.
			DeckBuilderTests.ToTheDeckBuilder();
			Press("BackButton");
			RunUntil(() => MapManager.Instance != null && SceneManager.GetActiveScene().name == "MapScene" && !MenuManager.IsDoingTransition(false), 6000);
			RunFrames(60);
			Assert.True(GameObject.Find("RatingPopup") == null || !GameObject.Find("RatingPopup").activeInHierarchy);
		}

		[Fact]
		public void TheBossEntersWithItsNameWhileTheBattleWaitsThenFightsWithItsHealthBar()
		{
			LogInToTheMap();
			StartLevel("Level_Episode1_Gen_1");
			BattleLogic logic = BattleField.Instance.handler.Logic;
			RunUntil(() => logic.CurrentState == GameState.State.BossEntrance, 6000);
			Unit boss = logic.units.Values.Single(u => u.isBoss);
			Assert.False(logic.bossOnBattleField);
			RunUntil(() => Object.FindObjectOfType<BossName>() != null);
			Assert.Equal("Brawler", Object.FindObjectOfType<BossName>().nameText.Text);
			Assert.Equal(GameState.State.BossEntrance, logic.CurrentState);
			RunUntil(() => logic.CurrentState == GameState.State.MovingBattle);
			Assert.True(logic.bossOnBattleField);
			Assert.False(boss.HasTag(StringHash.NotValidForTargeting));
		}
	}
}
