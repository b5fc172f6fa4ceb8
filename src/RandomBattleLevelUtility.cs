using System.Collections.Generic;
using System.Linq;
using FullSerializer;

namespace PrivoTro.DragonFire
{
	/// <summary>
	/// Builds battle levels whose opponent plays a random deck.
	/// </summary>
	public static class RandomBattleLevelUtility
	{
		public const string RandomLevelPrefix = "Random_";

		/// <summary>
		/// Registers a copy of the base level under a new id and returns that id. The copy's stage
		/// stageIndex gets an opponent with a random deck of the local player's cards (see
		/// DeckBuilder.GenerateRandomDeck), keeping the stage's hero. The id never starts with the
		/// scroll level prefix, so the copy is played in the battle scene.
		/// </summary>
		public static string CreateLevelWithRandomOpponent(string baseLevelId, int stageIndex)
		{
			LevelConfig baseLevel = LevelConfigs.GetLevel(baseLevelId);
			string levelId = RandomLevelPrefix + baseLevelId;

			LevelConfig level = new LevelConfig(levelId)
			{
				Id = levelId,
				IntId = baseLevel.IntId,
				episodeIndex = baseLevel.episodeIndex,
				environment = baseLevel.environment,
				ambience = baseLevel.ambience,
				overrideSoundState = baseLevel.overrideSoundState,
				experienceReward = baseLevel.experienceReward,
				Stages = baseLevel.Stages.ToArray()
			};

			LevelStage stage = level.Stages[stageIndex];
			level.Stages[stageIndex] = new LevelStage(stageIndex, RandomStageData(stage));

			LevelConfigs.Levels[levelId] = level;
			return levelId;
		}

		/// <summary>
		/// The stage as level data, with the random deck and the stage's own hero card as its cards.
		/// </summary>
		private static fsData RandomStageData(LevelStage stage)
		{
			// The generator fills the empty slots of the deck it is given.
			List<Card> deck = DeckBuilder.GenerateRandomDeck(new List<Card>(new Card[PlayerConfig.DeckSize]));

			List<fsData> cards = deck.Select(card => CardData(card.config.Id, card.starLevel)).ToList();
			Card hero = stage.MetaPlayer.FindCardByNameKey("Hero");
			if (hero != null)
			{
				cards.Add(CardData(hero.config.Id, hero.starLevel));
			}

			Dictionary<string, fsData> data = new Dictionary<string, fsData>();
			data["Position"] = new fsData(stage.Position);
			data["ScrollSpeed"] = new fsData(stage.ScrollSpeed);
			data["Boss"] = new fsData(stage.Boss);
			data["Characters"] = new fsData(stage.Characters.Select(id => new fsData(id)).ToList());
			data["Cards"] = new fsData(cards);
			data["Deck"] = new fsData(deck.Select(card => new fsData(card.config.Id)).ToList());
			return new fsData(data);
		}

		private static fsData CardData(int cardId, int starLevel)
		{
			Dictionary<string, fsData> data = new Dictionary<string, fsData>();
			data["Id"] = new fsData(cardId);
			data["StarLevel"] = new fsData(starLevel);
			return new fsData(data);
		}
	}
}
