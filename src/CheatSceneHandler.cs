using UnityEngine;

namespace PrivoTro.DragonFire
{
	/// <summary>
	/// The debug switches of the cheat scene. They are kept in PlayerPrefs and read into memory by
	/// ApplyCheats, which the player load calls in debug and cheat builds only; elsewhere every
	/// switch stays off.
	/// </summary>
	public static class CheatSceneHandler
	{
		private const string DisableVFXKey = "CHEAT_DISABLE_VFX";
		private const string DisableCardLocksKey = "CHEAT_DISABLE_CARD_LOCKS";
		private const string DisableDeckSizeLimitKey = "CHEAT_DISABLE_DECK_SIZE_LIMIT";
		private const string UnlockAllLevelsKey = "UNLOCK_ALL_LEVELS";

		private static bool vfxDisabled;
		private static bool cardLocksDisabled;
		private static bool deckSizeLimitDisabled;

		public static bool IsVFXDisabled()
		{
			return vfxDisabled;
		}

		public static bool AreCardLocksDisabled()
		{
			return cardLocksDisabled;
		}

		public static bool IsDeckSizeLimitDisabled()
		{
			return deckSizeLimitDisabled;
		}

		public static void ApplyCheats()
		{
			vfxDisabled = PlayerPrefs.GetInt(DisableVFXKey, 0) > 0;
			cardLocksDisabled = PlayerPrefs.GetInt(DisableCardLocksKey, 0) > 0;
			deckSizeLimitDisabled = PlayerPrefs.GetInt(DisableDeckSizeLimitKey, 0) > 0;
		}

		/// <summary>
		/// Opens every single player level: UNLOCK_ALL_LEVELS holds how many levels are open, and
		/// the level checks compare against it.
		/// </summary>
		public static void UnlockAllSPDS()
		{
			PlayerPrefs.SetInt(UnlockAllLevelsKey, int.MaxValue);
			PlayerPrefs.Save();
		}

		/// <summary>
		/// Turns every cheat off again, stored and in memory.
		/// </summary>
		public static void ProgressReset()
		{
			PlayerPrefs.DeleteKey(UnlockAllLevelsKey);
			PlayerPrefs.DeleteKey(DisableVFXKey);
			PlayerPrefs.DeleteKey(DisableCardLocksKey);
			PlayerPrefs.DeleteKey(DisableDeckSizeLimitKey);
			PlayerPrefs.Save();
			ApplyCheats();
		}
	}
}
