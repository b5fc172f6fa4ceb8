using UnityEngine;

namespace PrivoTro.DragonFire
{
	/// <summary>
	/// What the client knows about its online state: addresses, the logged-in profile, the session
	/// values the server sent and the configuration values it overrides.
	/// </summary>
	public static class OnlineConfiguration
	{
		/// <summary>
		/// Features the server can switch off; each is one bit of rdvControlBits.
		/// </summary>
		public enum RDVControlBit
		{
			EnablePVP = 1 << 0,
			EnableDailyShop = 1 << 1,
			EnablePvPDailyShop = 1 << 2,
			EnableCardPackShop = 1 << 3,
			EnableTeams = 1 << 4,
			EnableAchievementStats = 1 << 5
		}

		public static string vallaraServicesAddress = string.Empty;
		public static string rdvServerAddress = string.Empty;
		public static string rdvSandboxName = string.Empty;
		public static string vallaraApplicationSpaceId = string.Empty;

		public static string vallaraUserId = string.Empty;
		public static string vallaraProfileId = string.Empty;
		public static string vallaraSessionId = string.Empty;
		public static string vallaraPlayername = string.Empty;
		public static OnlineProfile vallaraProfile = new OnlineProfile();
		public static OnlineProfile localFacebookProfile = new OnlineProfile();
		public static int vallaraServerTimeDelta = 0;
		public static float vallaraRandomValue = 0f;

		public static string VallaraMobileAccessToken = string.Empty;
		public static string VallaraMobileFederatedId = string.Empty;
		public static string VallaraMobileSessionId = string.Empty;
		public static string VallaraMobileCluster = string.Empty;

		public static int rdvControlBits = 0xFFFF;
		public static uint rdvDeviceID = 0;
		public static uint playerId = 0;
		public static string countryCode = string.Empty;

		public static int assetBundleVersion = 0;
		public static int configurationMinGameVersion = 0;
		public static int ratingPopupFrequency = 3 * 24 * 3600;
		public static bool walletEnabled = false;
		public static int walletExposureLimit = 0;
		public static int walletRechargeCents = 0;
		public static int walletLimitCents = 0;

		/// <summary>
		/// The build number, which is what the server's minimum version is compared with.
		/// </summary>
		public static int gameVersion
		{
			get
			{
				int version;
				return int.TryParse(AutoBuilderVersion.BuildVersion, out version) ? version : 0;
			}
		}

		public static string gameVersionString
		{
			get { return Application.version; }
		}

		public static string gameBuildString
		{
			get { return AutoBuilderVersion.BuildVersion; }
		}

		public static bool TestRDVControlBit(RDVControlBit bit)
		{
			return (rdvControlBits & (int)bit) != 0;
		}

		/// <summary>
		/// False when the server asks for a newer build than this one.
		/// </summary>
		public static bool CheckGameVersion()
		{
			return gameVersion >= configurationMinGameVersion;
		}
	}
}
