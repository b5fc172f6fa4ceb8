/*
 * Tracks which tutorial events, story checkpoints and cutscenes are complete, in three in-memory
 * maps, and mirrors each completion as one bit in the player's game values. Each Set method
 * validates the id, creates the map entry on demand, marks it, then calls SetGameValue.
 * SetGameValue packs 32 ids into each game value under a separate base id per kind. Completion is
 * only ever set, never cleared. Reset empties the maps but does not touch the game values.
 */
using System.Collections.Generic;

namespace PrivoTro.DragonFire
{
	public class TutorialStatus
	{
		/// <summary>
		/// SetTutorialCompleted uses each member's numeric value as its bit index, so reordering or
		/// inserting members would move which bits are written.
		/// </summary>
		public enum Event
		{
			None,
			Always,
			TutorialMovie,
			Level1,
			Level2,
			Map1,
			Level3,
			LootScreen1,
			Level4,
			Level5,
			Level6,
			Level7,
			Level8,
			Level9,
			Level10,
			OutfitView,
			OutfitView2,
			Episode1Revealed,
			IntroLevel1,
			DailyShop,
			DeckBuilder,
			BoardGameStoreStep1,
			BoardGameStoreStep2,
			FreePack,
			Episode2Revealed,
			ScifiOutfit,
			ScifiCard,
			PVPCardPack,
			CardUpgrade,
			DuplicateCardTutorial,
			ChargePowerTutorial,
			FullyCompleted,
			Level11,
			Level12,
			Level13,
			Level14,
			Level15,
			Level16,
			Level17,
			Level18,
			Level19,
			Level20,
			Level21,
			Level22,
			Level23,
			Level24,
			Level25,
			Level26,
			Level27,
			Level28,
			Level29,
			Level30,
			CardEvolveTutorial,
			StageLeveling,
			SciIntro,
			FanIntro,
			MysIntro,
			Cutscenes = 58,
			DailyShop2,
			/// <summary>
			/// Level31 starts at 61 and Level69 ends at 99, so tutorial bits span four game values
			/// from the tutorial base.
			/// </summary>
			Level31 = 61,
			Level32,
			Level33,
			Level34,
			Level35,
			Level36,
			Level37,
			Level38,
			Level39,
			Level40,
			Level41,
			Level42,
			Level43,
			Level44,
			Level45,
			Level46,
			Level47,
			Level48,
			Level49,
			Level50,
			Level51,
			Level52,
			Level53,
			Level54,
			Level55,
			Level56,
			Level57,
			Level58,
			Level59,
			Level60,
			Level61,
			Level62,
			Level63,
			Level64,
			Level65,
			Level66,
			Level67,
			Level68,
			Level69
		}

		public enum GameValueType
		{
			Story,
			Tutorial,
			Cutscene
		}

		private class StatusContainer
		{
			public bool tutorialCompleted;
		}

		private Dictionary<Event, StatusContainer> statusMap = new Dictionary<Event, StatusContainer>();

		private Dictionary<int, StatusContainer> checkpointStatusMap = new Dictionary<int, StatusContainer>();

		private Dictionary<int, StatusContainer> cutsceneStatusMap = new Dictionary<int, StatusContainer>();

		public void Reset()
		{
			statusMap.Clear();
			checkpointStatusMap.Clear();
			cutsceneStatusMap.Clear();
		}

		/// <summary>
		/// Asking about an unknown event adds an entry set to false. The checkpoint and cutscene
		/// queries leave their maps unchanged.
		/// </summary>
		public bool HasCompletedTutorial(Event @event)
		{
			EnsureHasEvent(@event);
			return statusMap[@event].tutorialCompleted;
		}

		public bool HasCompletedCheckpoint(int checkpoint)
		{
			return checkpointStatusMap.ContainsKey(checkpoint) && checkpointStatusMap[checkpoint].tutorialCompleted;
		}

		public bool HasCompletedCutscene(int level)
		{
			return cutsceneStatusMap.ContainsKey(level) && cutsceneStatusMap[level].tutorialCompleted;
		}

		public void SetTutorialCompleted(Event @event)
		{
			EnsureHasEvent(@event);
			statusMap[@event].tutorialCompleted = true;
			SetGameValue((int)@event, completed: true, GameValueType.Tutorial);
		}

		/// <summary>
		/// Ids outside 0 to 3071 are ignored without error, both locally and in game values.
		/// </summary>
		public void SetCheckpointCompleted(int checkpointId)
		{
			if (IsValidCheckpoint(checkpointId))
			{
				EnsureHasCheckpoint(checkpointId);
				checkpointStatusMap[checkpointId].tutorialCompleted = true;
				SetGameValue(checkpointId, completed: true, GameValueType.Story);
			}
		}

		public void SetCutsceneCompleted(int level)
		{
			if (IsValidCutscene(level))
			{
				EnsureHasCutscene(level);
				cutsceneStatusMap[level].tutorialCompleted = true;
				SetGameValue(level, completed: true, GameValueType.Cutscene);
			}
		}

		private void EnsureHasEvent(Event eventId)
		{
			if (!statusMap.ContainsKey(eventId))
			{
				statusMap[eventId] = new StatusContainer();
			}
		}

		private void EnsureHasCheckpoint(int checkpointId)
		{
			if (!checkpointStatusMap.ContainsKey(checkpointId))
			{
				checkpointStatusMap[checkpointId] = new StatusContainer();
			}
		}

		private void EnsureHasCutscene(int level)
		{
			if (!cutsceneStatusMap.ContainsKey(level))
			{
				cutsceneStatusMap[level] = new StatusContainer();
			}
		}

		/// <summary>
		/// 3072 ids at 32 per value fill 96 game values from the story base of 300. The last one is
		/// 395, below the cutscene base of 400, so the kinds do not overlap.
		/// </summary>
		public static bool IsValidCheckpoint(int checkpointId)
		{
			return checkpointId > -1 && checkpointId < 3072;
		}

		/// <summary>
		/// 96 cutscene ids fill three game values from the cutscene base.
		/// </summary>
		public static bool IsValidCutscene(int level)
		{
			return level > -1 && level < 96;
		}

		/// <summary>
		/// Example: tutorial flag 37 gives value index 1 and bit 5, so game value 201 has 32 ORed
		/// in. Nothing is written when completed is false or the bit was already set.
		/// </summary>
		private void SetGameValue(int flag, bool completed, GameValueType type)
		{
			int valueIndex = flag / 32;
			int bitIndex = flag % 32;
			int baseId = 0;
			switch (type)
			{
			case GameValueType.Cutscene:
				baseId = 400;
				break;
			case GameValueType.Tutorial:
				baseId = 200;
				break;
			case GameValueType.Story:
				baseId = 300;
				break;
			}
			GameValueId id = (GameValueId)(baseId + valueIndex);
			int value = ClientMetaGame.MetaPlayer.gameValues.GetValue(id);
			int newValue = value;
			if (completed)
			{
				newValue |= 1 << (bitIndex & 0x1F);
			}
			if (value != newValue)
			{
				ClientMetaGame.MetaPlayer.gameValues.SetValue(id, newValue);
			}
		}
	}
}
