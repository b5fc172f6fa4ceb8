using System;
using System.IO;
using System.Linq;
using DragonFireHost;
using FullSerializer;
using Newtonsoft.Json.Linq;
using PrivoTro.DragonFire;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace DragonFire.Tests
{
	/// <summary>
	/// Behind the licence step, logged in by e-mail: a level is started from the map and played.
	/// </summary>
	public class BattleTests : BehindTheLicenceTest
	{
		private static void ToTheMap()
		{
			LogInToTheMap();
			Press("ContinueButton");
		}

		/// <summary>
		/// From the map's first level node through the pre-battle popup into its scroll level, once
		/// the hero walks.
		/// </summary>
		internal static BattleLogic StartLevel()
		{
			ToTheMap();
			RunUntil(() => GameObject.Find("Level_Episode1_Gen_1") != null);
			Touch.Press(GameObject.Find("Level_Episode1_Gen_1").GetComponentInChildren<ClickableNode>().gameObject);
			RunUntil(() => Touch.FindButton("PlayButton") != null);
			Assert.Equal("Episode 1: level 1 of 1", GameObject.Find("PreBattlePopup/Title").GetComponent<DragonFireText>().Text);
			Press("PlayButton");
			RunUntil(() => BattleField.Instance != null && BattleField.Instance.handler != null && BattleField.Instance.handler.Logic.CurrentState == GameState.State.MovingBattle);
			return BattleField.Instance.handler.Logic;
		}

		[Fact]
		public void ALevelStartedFromTheMapIsFoughtWithTheCardsPlayedAndEndsWithAResult()
		{
			BattleLogic logic = StartLevel();
			Player player = logic.LocalPlayer;
			Assert.IsType<AIPlayer>(logic.OpponentPlayer);
			Assert.Equal(PlayerConfig.HandSize, player.Hand.cards.Count);

			// A card whose character the level's side does not bring, dragged from the hand onto
			// the field once there is mana for it.
			Card card = player.Hand.cards.Select(id => player.FindCardFromDeck(id)).First(c => new[] { "Cowboy", "Robot", "Mystic" }.Contains(c.characterName));
			RunUntil(() => player.Mana.CurrentMana >= card.config.ManaCost);
			// Let go over the hand, the card goes back to it and its mana is kept.
			float mana = player.Mana.CurrentMana;
			Touch.Drag(GameObject.Find("Hitbox" + card.characterName), new Vector2(540f, 150f));
			RunFrames(30);
			Assert.Contains(card.config.Id, player.Hand.cards);
			Assert.True(player.Mana.CurrentMana >= mana);
			Touch.Drag(GameObject.Find("Hitbox" + card.characterName), new Vector2(300f, 1100f));
			Vector3 drop = BattleField.Instance.ScreenPointToBattleFieldXZPlane(new Vector2(300f, 1100f), false);
			RunUntil(() => logic.units.Values.Any(u => u.team == Team.PlayerA && !u.isHero));
			Unit unit = logic.units.Values.First(u => u.team == Team.PlayerA && !u.isHero);
			Assert.Equal(card.config.Id, unit.card.config.Id);
			// It lands where the card was let go, as the battle camera sees that point.
			Assert.InRange(unit.cardCastPosition.x, drop.x - 1f, drop.x + 1f);
			Assert.DoesNotContain(card.config.Id, player.Hand.cards);

			// The units walk into each other and fight until the hero falls; the result popup
			// then offers a retry or the way back to the map.
			RunUntil(() => unit == null || unit.HitPoints < unit.GetProperty<RevertablePropertyInt>(Unit.Property.MaxHealth).value);
			RunUntil(() => logic.CurrentState == GameState.State.Defeated, 6000);
			BattleResults results = ClientMetaGame.MetaPlayer.activeBattleData.results;
			Assert.False(results.victory);
			Assert.True(player.Hero == null || !player.Hero.alive);
			RunUntil(() => Touch.FindButton("ExitButton") != null);
			Assert.True(GameObject.Find("BattleResultPopup/DefeatContainer").activeInHierarchy);
			Assert.NotNull(Touch.FindButton("RetryButton"));
			Assert.Null(Touch.FindButton("ContinueButton"));
			JObject battle = (JObject)Game.Server.Backend.GetPlayerData(Email)["battles"].Single();
			Assert.Equal(101, (int)battle["level_id"]);
			Assert.Equal((int)OnlineBattleData.BattleResult.Loss, (int)battle["result"]);
			Press("ExitButton");
			RunUntil(() => MapManager.Instance != null && SceneManager.GetActiveScene().name == "MapScene");
		}

		[Fact]
		public void ALevelWonFromTheMapEndsWithTheResultThenItsLootCollectedFromALockerAndGoesBackToTheMap()
		{
			BattleLogic logic = StartLevel();
			Player player = logic.LocalPlayer;

			// The last wave brings the boss; fireballs cast on it until it falls finish the level.
			RunUntil(() => logic.units.Values.Any(u => u.isBoss && u.isReadyToPlay));
			Unit boss = logic.units.Values.First(u => u.isBoss);
			for (int cast = 0; boss.alive; cast++)
			{
				Assert.True(cast < 20 && player.Hero.alive);
				player.ActivateCardEffect(new Card(CardConfigs.GetCardById(9)), boss.position, null);
				RunFrames(10);
			}
			RunUntil(() => Touch.FindButton("ContinueButton") != null, 600);
			Assert.True(ClientMetaGame.MetaPlayer.activeBattleData.results.victory);
			Assert.True(GameObject.Find("BattleResultPopup/VictoryContainer").activeInHierarchy);
			Assert.Null(Touch.FindButton("RetryButton"));

			// The level's loot: its coins wait in a locker; opened, they are the player's.
			Press("ContinueButton");
			RunUntil(() => SceneManager.GetActiveScene().name == "LootScene" && UnityEngine.Object.FindObjectOfType<CardItemUI>() != null);
			RewardItemLoot reward = UnityEngine.Object.FindObjectOfType<RewardItemLoot>();
			Assert.Equal("Coins", reward.rewardText.Text);
			Assert.Equal("100", reward.GetComponentInChildren<CardItemUI>().softCurrencyAmount.strechedAmount.Text);
			Assert.False(reward.collectedCheck.gameObject.activeSelf);
			int coins = ClientMetaGame.MetaPlayer.inventory.GetItemAmount(ItemId.SoftCurrency);
			Press("Locker1");
			RunUntil(() => reward.collectedCheck.gameObject.activeSelf);
			Assert.Equal(coins + 100, ClientMetaGame.MetaPlayer.inventory.GetItemAmount(ItemId.SoftCurrency));
			Assert.Equal(coins + 100, DragonFireServer.StoreServices.Balance(Game.Server.Backend.GetPlayerData(Email), "SC"));
			Press("NextButton");
			RunUntil(() => MapManager.Instance != null && SceneManager.GetActiveScene().name == "MapScene");
			Assert.Equal(1, ClientMetaGame.MetaPlayer.GetLevelData(101).amountLevelCompleted);
			RunUntil(() => Game.Server.Backend.GetPlayerData(Email)["battles"] != null);
			JObject battle = (JObject)Game.Server.Backend.GetPlayerData(Email)["battles"].Single();
			Assert.Equal(101, (int)battle["level_id"]);
			Assert.Equal((int)OnlineBattleData.BattleResult.Win, (int)battle["result"]);
		}

		[Fact]
		public void APausedLevelStandsStillUntilResumedAndIsLeftForTheMapFromThePauseMenu()
		{
			BattleLogic logic = StartLevel();
			RunUntil(() => !MenuManager.IsDoingTransition());
			Press("PauseButton");
			Assert.True(BattleField.Instance.handler.IsPaused());
			RunUntil(() => Touch.FindButton("ResumeButton") != null);
			float gameTime = logic.gameTime;
			RunFrames(30);
			Assert.Equal(gameTime, logic.gameTime);

			Touch.Press("ResumeButton");
			RunUntil(() => logic.gameTime > gameTime && logic.CurrentState == GameState.State.MovingBattle);
			Assert.Null(Touch.FindButton("ResumeButton"));

			// Leaving asks first; the level is abandoned, not won.
			Press("PauseButton");
			Press("ExitButton");
			Press("PositiveButton");
			RunUntil(() => MapManager.Instance != null && SceneManager.GetActiveScene().name == "MapScene");
			Assert.Equal(1f, Time.timeScale);
			Assert.Null(Game.Server.Backend.GetPlayerData(Email)["battles"]);
		}

		[Fact]
		public void SpellPowersChooseTheUnitsAroundTheirCastAndHurtEnemiesOrHealFriends()
		{
			BattleLogic logic = StartLevel();
			Player player = logic.LocalPlayer;
			Func<Unit, Unit> farFrom = u => logic.units.Values.FirstOrDefault(f => f.team == Team.PlayerB && f.isReadyToPlay && (f.position - u.position).magnitude > 5f);
			RunUntil(() => logic.units.Values.Any(u => u.team == Team.PlayerB && u.isReadyToPlay && farFrom(u) != null));
			Unit enemy = logic.units.Values.First(u => u.team == Team.PlayerB && u.isReadyToPlay && farFrom(u) != null);
			Unit away = farFrom(enemy);
			int enemyHitPoints = enemy.HitPoints;
			int awayHitPoints = away.HitPoints;

			// The fireball burns the enemies within its radius only.
			player.ActivateCardEffect(new Card(CardConfigs.GetCardById(9)), enemy.position, null);
			RunUntil(() => enemy == null || enemy.HitPoints <= enemyHitPoints - 120, 100);
			Assert.Equal(awayHitPoints, away.HitPoints);

			// The potion heals the hurt hero, and not the enemies fighting it.
			RunUntil(() => player.Hero.HitPoints < 800, 6000);
			Unit hero = player.Hero;
			int heroHitPoints = hero.HitPoints;
			var enemiesNear = logic.units.Values.Where(u => u.team == Team.PlayerB && (u.position - hero.position).magnitude < 3f).ToDictionary(u => u, u => u.HitPoints);
			player.ActivateCardEffect(new Card(CardConfigs.GetCardById(10)), hero.position, null);
			RunUntil(() => hero.HitPoints > heroHitPoints, 100);
			Assert.All(enemiesNear, pair => Assert.True(pair.Key == null || pair.Key.HitPoints <= pair.Value));
		}

		[Fact]
		public void AUnitPlayedOverRaisedGroundStandsOnItAndNotOnAnotherUnitThere()
		{
			BattleLogic logic = StartLevel();
			Player player = logic.LocalPlayer;
			Card card = player.Hand.cards.Select(id => player.FindCardFromDeck(id)).First(c => new[] { "Cowboy", "Robot", "Mystic" }.Contains(c.characterName) && !c.isFlying);
			Vector3 drop = BattleField.Instance.ScreenPointToBattleFieldXZPlane(new Vector2(300f, 1100f), false);
			// A rock whose top is at y 2 across the field's depth there, and over it a unit's box.
			GameObject rock = new GameObject("Rock");
			rock.AddComponent<BoxCollider>();
			rock.transform.position = new Vector3(drop.x, 1f, drop.z);
			rock.transform.localScale = new Vector3(6f, 2f, 30f);
			GameObject above = new GameObject("UnitBox") { layer = 11 };
			above.AddComponent<BoxCollider>();
			above.transform.position = new Vector3(drop.x, 4f, drop.z);
			above.transform.localScale = new Vector3(6f, 1f, 30f);
			RunUntil(() => player.Mana.CurrentMana >= card.config.ManaCost);
			Touch.Drag(GameObject.Find("Hitbox" + card.characterName), new Vector2(300f, 1100f));
			RunUntil(() => logic.units.Values.Any(u => u.team == Team.PlayerA && !u.isHero));
			Assert.Equal(2.2f, logic.units.Values.First(u => u.team == Team.PlayerA && !u.isHero).position.y, 3);
		}

		/// <summary>
		/// No catalog card posts a sound at a position, so the spell is made of the power system's own nodes.
		/// </summary>
		[Fact]
		public void ASoundPowerCastAtAPositionLeavesNoEmitterBehindOnceItsEventEnds()
		{
			BattleLogic logic = StartLevel();
			Card thunder = new Card(new CardConfig(fsJsonParser.Parse(@"{ ""Id"": 90, ""NameKey"": ""Thunder"", ""Type"": ""Spell"", ""Pows"": [ { ""UniqueId"": ""ThunderClap"", ""Trigger"": { ""Type"": ""CardPlayed"" },
				""Nodes"": [ { ""Type"": ""PlayCardPositionSelector"" }, { ""Type"": ""SoundEffect"", ""Params"": { ""SoundEvent"": ""Play_Thunder"", ""SoundBankName"": ""Spells"" } } ] } ] }")));
			logic.LocalPlayer.ActivateCardEffect(thunder, new Vector3(-5f, 0f, 3f), null);
			Assert.NotNull(GameObject.Find("SoundPlay_Thunder"));
			Assert.Contains(AkSoundEngine.posted, e => e.eventName == "Play_Thunder");
			RunFrames(3);
			Assert.Null(GameObject.Find("SoundPlay_Thunder"));
		}
	}
}
