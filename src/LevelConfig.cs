/*
 * Builds level definitions from parsed JSON and keeps them in a static registry keyed by string
 * level id. LevelConfigs.FromJSON or FromCatalog replaces the Levels dictionary and constructs one
 * LevelConfig per entry. Each LevelConfig reads its ids, environment, stages, experience rewards
 * and optional sticker and difficulty tuning. The lookup methods read Levels, which stays null
 * until one of the loaders has run. GetStickerAmount and GetDifficultyForStickerAmount derive
 * per-star-level values linearly from a base plus an added amount per level.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using FullSerializer;
using System;


namespace PrivoTro.DragonFire
{
	[Serializable]
	public class LevelConfig
	{
		public string Id;
		public int IntId;
		public int episodeIndex;

		public string environment;
		public string ambience;
		public string overrideSoundState;

		public LevelStage[] Stages;

		public int[] experienceReward;

		private int baseStickers;
		/// <summary>
		/// The bases start at 0 and the added values start at 1; these values are kept only when
		/// the data has no LevelingStickers dictionary.
		/// </summary>
		private int addedStickers = 1;
		private int baseEasyDifficulty;
		private int addedEasyDifficulty = 1;
		private int baseHardDifficulty;
		private int addedHardDifficulty = 1;

		public LevelConfig(string id, fsData data)
		{
			Id = id;

			Dictionary<string, fsData> dict = data.AsDictionary;
			IntId = JSONUtils.ParseInt("Id", dict);
			episodeIndex = JSONUtils.ParseInt("EpisodeIndex", dict);
			environment = JSONUtils.ParseString("Environment", dict);
			ambience = JSONUtils.ParseString("Ambience", dict);
			// "Stages" is required: indexing the dictionary throws KeyNotFoundException when the
			// key is absent.
			ToStageList(dict["Stages"].AsList);
			var expListData = JSONUtils.ParseArray("ExperienceReward", dict);
			// An array gives one reward per MatchResult, indexed by the enum's integer value.
			// Otherwise a single number (default 20) is copied into the Loss, Win, Draw and
			// OwnForfeit slots, and any other slot stays 0.
			if (expListData != null && expListData.Count > 0)
			{
				experienceReward = expListData.Select(x => (int)x.AsInt64).ToArray();
			}
			else
			{
				int reward = JSONUtils.ParseInt("ExperienceReward", dict, 20);
				experienceReward = new int[Enum.GetNames(typeof(MatchResult)).Length];
				experienceReward[(int)MatchResult.Loss] = reward;
				experienceReward[(int)MatchResult.Win] = reward;
				experienceReward[(int)MatchResult.Draw] = reward;
				experienceReward[(int)MatchResult.OwnForfeit] = reward;
			}

			fsData levelingData;
			if (dict.TryGetValue("LevelingStickers", out levelingData))
			{
				if (levelingData.IsDictionary)
				{
					var lvlDict = levelingData.AsDictionary;
					baseStickers = JSONUtils.ParseInt("BaseStickers", lvlDict);
					addedStickers = JSONUtils.ParseInt("AddedStickers", lvlDict);
					baseEasyDifficulty = JSONUtils.ParseInt("BaseEasyDifficulty", lvlDict);
					addedEasyDifficulty = JSONUtils.ParseInt("AddedEasyDifficulty", lvlDict);
					baseHardDifficulty = JSONUtils.ParseInt("BaseHardDifficulty", lvlDict);
					addedHardDifficulty = JSONUtils.ParseInt("AddedHardDifficulty", lvlDict);
				}
			}
		}

		// Create a dummy level 
		public LevelConfig(string id)
		{
			// Only IntId is set, to -1, to mark the dummy; every other field keeps its default
			// value.
			IntId = -1;
		}

		/// <summary>
		/// easy and hard are sticker thresholds at this star level. Example: baseEasy 10, addedEasy
		/// 2, baseHard 4, addedHard 1 and starLevel 3 give easy 16 and hard 7. With 10 stickers,
		/// (10-7)/(16-7) = 0.33, so the result is 0.67. At or below hard the result is 1, and at or
		/// above easy it is 0.
		/// </summary>
		public float GetDifficultyForStickerAmount(int starLevel, int stickers)
		{
			float diff = 0.5f;
			int easy = baseEasyDifficulty + (starLevel * addedEasyDifficulty);
			int hard = baseHardDifficulty + (starLevel * addedHardDifficulty);
			// Both thresholds being zero yields 0 rather than dividing by easy - hard = 0.
			if (easy == 0 && hard == 0)
			{
				diff = 0f;
			}
			else if (hard > easy)
			{
				Debug.LogError("Invalid difficulty levels for level " + Id);
				diff = 0.5f;
			}
			else
			{
				diff = 1f - Mathf.Clamp01((float)(stickers - hard) / (float)(easy - hard));
			}
			Debug.Log("Difficulty level for " + Id + " is " + diff + " with starLevel " + starLevel + " and " + stickers + "stickers");
			return diff;
		}

		private void ToStageList(List<fsData> data)
		{
			// Each stage's index is its position in the JSON list.
			Stages = data.Select((stage, i) => new LevelStage(i, stage)).ToArray();
		}

		/// <summary>
		/// Equivalent to baseStickers + stickerLevel * addedStickers. For example, base 5, added 3
		/// and level 4 give 17. A level of 0 or below returns the base.
		/// </summary>
		public int GetStickerAmount(int stickerLevel)
		{
			int baseAmount = baseStickers;
			for (int i = 0; i < stickerLevel; i++)
			{
				baseAmount = baseAmount + addedStickers;
			}
			return baseAmount;
		}
	}

	public static class LevelConfigs
	{
		/// <summary>
		/// Stays null until FromJSON or FromCatalog runs, so the Get methods throw
		/// NullReferenceException if called before loading. ClearConfig empties the dictionary but
		/// keeps the instance.
		/// </summary>
		public static Dictionary<string, LevelConfig> Levels { get; private set; } 

		public static void ClearConfig()
		{
			if (Levels != null)
			{
				Levels.Clear();
			}
		}

		public static void FromJSON(string json)
		{
			FromJSON(fsJsonParser.Parse(json));
		}

		internal static void FromCatalog()
		{
			Levels = new Dictionary<string, LevelConfig>();
			// Entries are keyed by their own "LevelId" field, so a later entry with the same id
			// overwrites an earlier one.
			Catalog.Parse("LevelsCatalog", delegate (string file, fsData levelData, string data)
			{
				Dictionary<string, fsData> dict = levelData.AsDictionary;
				string id = dict["LevelId"].AsString;
				Levels[id] = new LevelConfig(id, levelData);
			});
		}

		public static void FromJSON(fsData json)
		{
			// Each call replaces the whole registry instead of merging into it; the JSON object's
			// keys become the level ids.
			Levels = new Dictionary<string, LevelConfig>();
			Dictionary<string, fsData> dict = json.AsDictionary;
			foreach (KeyValuePair<string, fsData> item in dict)
			{
				string id = item.Key;
				fsData level = item.Value;
				Levels[id] = new LevelConfig(id, level);
			}
		}

		public static LevelConfig[] GetLevelConfigs()
		{
			LevelConfig[] levels = new LevelConfig[Levels.Count];
			Levels.Values.CopyTo(levels, 0);
			return levels;
		}

		public static LevelConfig GetLevel(string levelName)
		{
			LevelConfig level = null;
			if (!Levels.TryGetValue(levelName, out level))
			{
				return null;
			}
			return level;
		}

		/// <summary>
		/// This is a linear scan that returns the first match in dictionary enumeration order, or
		/// null if there is none.
		/// </summary>
		public static LevelConfig GetLevelForId(int levelId)
		{
			foreach (var item in Levels.Values)
			{
				if (item.IntId == levelId)
					return item;
			}
			return null;
		}

		public static LevelConfig[] GetLevelConfigsForEpisode(int episodeIndex)
		{
			LevelConfig[] levels = new LevelConfig[Levels.Count];
			Levels.Values.CopyTo(levels, 0);
			// The result keeps the enumeration order of the dictionary's values.
			return levels.Filter(x => x.episodeIndex == episodeIndex).ToArray();
		}

	}

	public class LevelLockerAdsConfig
	{
		public bool isEnabled;
		public uint numOfAdsLockerGiven;
		public int maxRewardedAdsLockerPerLevel;
		public int cooldown;
	}
}
