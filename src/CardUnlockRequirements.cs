/*
 * Holds the thresholds a card needs before it unlocks, read from JSON, and checks a player against
 * them: completed episode, player level and best PVP rank. IsUnlocked needs the episode check to
 * pass and GetMissingRequirement to find nothing; that method reports the first unmet level or
 * rank requirement as localized text.
 */
using System.Collections.Generic;
using FullSerializer;
using UnityEngine;

namespace PrivoTro.DragonFire
{
	public class CardUnlockRequirements
	{
		public int minEpisodeCompleted;
		public int minPlayerLevel;
		public int minPVPRank;

		public CardUnlockRequirements() {}

		public CardUnlockRequirements(fsData json)
		{
			FromJSON(json);
		}

		public void FromJSON(fsData json)
		{
			Dictionary<string,fsData> data = json.AsDictionary;
			// A missing key defaults to 0, so that requirement passes whenever the player's value
			// is 0 or more.
			minEpisodeCompleted = JSONUtils.ParseInt("MinEpisodeCompleted", data, 0);
			minPlayerLevel = JSONUtils.ParseInt("MinPlayerLevel", data, 0);
			minPVPRank = JSONUtils.ParseInt("MinPVPRank", data, 0);
		}

		public bool IsUnlocked(MetaPlayer player)
		{
			// In debug or cheat-enabled builds, the cheat toggle bypasses every check.
			if (Debug.isDebugBuild || AutoBuilderVersion.EnableCheats)
			{
				if (CheatSceneHandler.AreCardLocksDisabled())
					return true;
			}
			
			return HasEpisodeUnlocked(player) && GetMissingRequirement(player) == null;
		}
		
		public bool HasEpisodeUnlocked(MetaPlayer player)
		{
			if (Debug.isDebugBuild || AutoBuilderVersion.EnableCheats)
			{
				if (CheatSceneHandler.AreCardLocksDisabled())
					return true;
			}

			return player.GetMaxEpisodeCompleted() >= minEpisodeCompleted;
		}

		public bool HasReachedPlayerLevel(MetaPlayer player)
		{
			return player.Level >= minPlayerLevel;
		}
		
		public bool HasReachedPVPRank(MetaPlayer player)
		{
			// The best rank is read from the global PVP instance, not from the player argument.
			return PVP.Instance.player.data.maxRank >= minPVPRank;
		}
		
		public string GetMissingRequirement(MetaPlayer player)
		{
			// Level is checked before rank, so when both are unmet only the level message is
			// returned; null means nothing is missing.
			if (!HasReachedPlayerLevel(player))
			{
				return LocalizationManager.Instance.GetText("DF_DB_NEWKID_LEVEL", false) + " " + minPlayerLevel;
			}
			else if (!HasReachedPVPRank(player))
			{
				return LocalizationManager.Instance.GetText("DF_DB_PVP_RANK", false) + " " + minPVPRank;
			}
			return null;
		}
	}
}
