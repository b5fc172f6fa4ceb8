/*
 * Per-level progress and reward state: play counters, a bitmask of claimed loot rewards, and the
 * stage in use, which a cheat value can override in debug or cheat builds.
 */
using System.Collections.Generic;
using UnityEngine;

namespace PrivoTro.DragonFire
{
	public class LevelMetaData
	{
		public struct RewardData
		{
			public int id;

			public ItemList itemList;
		}

		public bool valid;

		/// <summary>
		/// Bit i set means loot reward i has been claimed, as read by HasClaimedReward.
		/// </summary>
		public long lootRewardStatus;

		public List<RewardData> rewardIndices = new List<RewardData>();

		public int amountLevelCompleted;

		public int levelPlayAttemptCount;

		public int amountLevelStarted;

		public int amountLevelLost;

		public LevelLockerAdsConfig levelLockerAdsConfig = new LevelLockerAdsConfig();

		public List<LootConfig> lootRewards = new List<LootConfig>();

		public int stage
		{
			get
			{
				// With cheats on, a star level of 3 returns stage 2. A star level of 0 or less
				// falls through to the completion count.
				if (Debug.isDebugBuild || AutoBuilderVersion.EnableCheats)
				{
					int levelStarLevel = BattleCheats.LevelStarLevel;
					if (levelStarLevel > 0)
					{
						return levelStarLevel - 1;
					}
				}
				return amountLevelCompleted;
			}
		}

		public int lootRewardCount => lootRewards.Count;

		public bool HasClaimedReward(int index)
		{
			// For index 3 this tests the mask 8. C# keeps only the low six bits of a long shift
			// count, so index 64 tests bit 0 again.
			return (lootRewardStatus & (1L << index)) != 0;
		}
	}
}
