/*
 * Holds matchmaking and PvP match tuning as static properties. FromJSON reads the
 * PVPSettings.Matchmaking and PVPSettings.PVP sections of a settings file and fills in defaults
 * for missing keys. FromServerConfig overwrites only the matchmaking values, using flat dotted
 * keys, and leaves the match timing values alone. Because both methods write the same matchmaking
 * properties, whichever runs last wins. ParseMatchMakingPool maps the current build version to a
 * pool index string.
 */
using FullSerializer;
using System.Collections.Generic;
using System.Linq;

namespace PrivoTro.DragonFire
{
	public static class PVPConfigs
	{
		public static bool EnableRankedMatchMaking { get; private set; }
		public static int OpenOrJoinPercentage { get; private set; }
		public static float WaitInRoomTime { get; private set; }
		public static float WaitForRoomCreated { get; private set; }
		public static int ReconnectAttemptsPerRank { get; private set; }
		public static float MinTimeBetweenConnectionAtemps { get; private set; }
		public static int MaxRankDeviation { get; private set; }
		public static int MaxContinousCreateRoomRequests { get; private set; }
		public static float MaxTimeForRoomJoin { get; private set; }
		public static string MatchMakingPool { get; private set; }
		public static int RegionSetting { get; private set; }

		public static string[] PVPLevels { get; private set; }
		public static float PVPMatchTime { get; private set; }
		public static float PVPMaxMatchTimeWithSuddenDeath { get; private set; }
		public static float PVPBattleFinishedTimeOut { get; private set; }

		public static float PVPPlayerMaxHistorySize { get; private set; }
		public static float PVPPlayerTimeHistoryMargin { get; private set; }

		public static float PVPUnitMaxHistorySize { get; private set; }
		public static float PVPUnitTimeHistoryMargin { get; private set; }
		public static float PVPUnitPositionHistoryMargin { get; private set; }
		public static float PVPUnitPositionInterpolationMultip { get; private set; }
		
		public static float PVPAttackVerificationMargin { get; private set; }
		public static float PVPAttackVerificationOutDatedTime { get; private set; }
		public static float PVPAttackVerificationNetworkProblemTime { get; private set; }

		public static float PVPPoorConnectionThreshold { get; private set; }
		public static float PVPPoorConnectionThresholdOffsetMultiplier { get; private set; }
		public static float PVPConnectionLostTimeThreshold { get; private set; }

		public static float PVPOwnershipTransferMargin { get; private set; }

		public static bool PVPDriftInspection { get; private set; }
		public static float PVPDriftThreshold { get; private set; }


		public static void FromJSON(string json)
		{
			FromJSON(fsJsonParser.Parse(json));
		}

		public static void FromJSON(fsData json)
		{
			Dictionary<string, fsData> dict = json.AsDictionary;
			// The "PVPSettings", "Matchmaking" and "PVP" keys are required; indexing a missing one
			// throws KeyNotFoundException.
			var pvpSettings = dict["PVPSettings"].AsDictionary;

			var matchmaking = pvpSettings["Matchmaking"].AsDictionary;
			// The value is an integer flag: any value above 0 enables it, and the default is 1.
			EnableRankedMatchMaking = JSONUtils.ParseInt("EnableRankedMatchMaking", matchmaking, 1) > 0;
			OpenOrJoinPercentage = JSONUtils.ParseInt("OpenOrJoinPercentage", matchmaking, 30);
			WaitInRoomTime = JSONUtils.ParseFloat("WaitInRoomTime", matchmaking, 30f);
			WaitForRoomCreated = JSONUtils.ParseFloat("WaitForRoomCreated", matchmaking, 3f);
			ReconnectAttemptsPerRank = JSONUtils.ParseInt("ReconnectAttemptsPerRank", matchmaking, 2);
			MinTimeBetweenConnectionAtemps = JSONUtils.ParseFloat("MinTimeBetweenConnectionAtemps", matchmaking, 1f);
			MaxRankDeviation = JSONUtils.ParseInt("MaxRankDeviation", matchmaking, 5);
			MaxContinousCreateRoomRequests = JSONUtils.ParseInt("MaxContinousCreateRoomRequests", matchmaking, 2);
			MaxTimeForRoomJoin = JSONUtils.ParseFloat("MaxTimeForRoomJoin", matchmaking, 10f);
			MatchMakingPool = ParseMatchMakingPool(matchmaking, "VersionPool");
			// RegionSetting is reset to -1 here; only FromServerConfig can set another value.
			RegionSetting = -1;

			var pvp = pvpSettings["PVP"].AsDictionary;
			PVPLevels = JSONUtils.ParseArray("Levels", pvp, null).Select(x => x.AsString).ToArray();

			PVPMatchTime = JSONUtils.ParseFloat("MatchTime", pvp, 180f);
			PVPMaxMatchTimeWithSuddenDeath = JSONUtils.ParseFloat("MatchTimeSuddenDeath", pvp, 240f);
			PVPBattleFinishedTimeOut = JSONUtils.ParseFloat("BattleFinishedTimeOut", pvp, 2f);

			PVPPlayerMaxHistorySize = JSONUtils.ParseFloat("PlayerMaxHistorySize", pvp, 3f);
			PVPPlayerTimeHistoryMargin = JSONUtils.ParseFloat("PlayerTimeHistoryMargin", pvp, 0.1f);

			PVPUnitMaxHistorySize = JSONUtils.ParseFloat("UnitMaxHistorySize", pvp, 1f);
			PVPUnitTimeHistoryMargin = JSONUtils.ParseFloat("UnitTimeHistoryMargin", pvp, 0.12f);
			PVPUnitPositionHistoryMargin = JSONUtils.ParseFloat("UnitPositionHistoryMargin", pvp, 0.01f);
			PVPUnitPositionInterpolationMultip = JSONUtils.ParseFloat("UnitPositionInterpolationMultip", pvp, 0.08f);
			
			PVPAttackVerificationMargin = JSONUtils.ParseFloat("AttackVerificationMargin", pvp, 1f);
			PVPAttackVerificationOutDatedTime = JSONUtils.ParseFloat("AttackVerificationOutDatedTime", pvp, 1f);
			PVPAttackVerificationNetworkProblemTime = JSONUtils.ParseFloat("AttackVerificationNetworkProblemTime", pvp, 1.5f);

			PVPPoorConnectionThreshold = JSONUtils.ParseFloat("PoorConnectionThreshold", pvp, 700f);
			PVPPoorConnectionThresholdOffsetMultiplier = JSONUtils.ParseFloat("PoorConnectionThresholdOffsetMultiplier", pvp, -0.2f);
			PVPConnectionLostTimeThreshold = JSONUtils.ParseFloat("ConnectionLostTimeThreshold", pvp, 1.5f);

			PVPOwnershipTransferMargin = JSONUtils.ParseFloat("OwnershipTransferMargin", pvp, 5f);   

			// Any value above 0 enables drift inspection; the default is 1.
			PVPDriftInspection = JSONUtils.ParseInt("DriftInspection", pvp, 1) > 0;
			PVPDriftThreshold = JSONUtils.ParseFloat("DriftThreshold", pvp, 1f);
		}

		public static void FromServerConfig(Dictionary<string, fsData> dict)
		{
			// Several defaults differ from FromJSON. OpenOrJoinPercentage has no explicit default,
			// the minimum time between attempts defaults to 0 instead of 1, and the create-room
			// request limit defaults to 1 instead of 2.
			EnableRankedMatchMaking = JSONUtils.ParseBool("pvp.enable_ranked_matching", dict, true);
			OpenOrJoinPercentage = JSONUtils.ParseInt("pvp.open_or_join_percentage", dict);
			WaitInRoomTime = JSONUtils.ParseFloat("pvp.wait_in_room_time", dict, 30f);
			WaitForRoomCreated = JSONUtils.ParseFloat("pvp.wait_for_room_created", dict, 3f);
			ReconnectAttemptsPerRank = JSONUtils.ParseInt("pvp.reconnect_attempts_per_rank", dict, 2);
			MinTimeBetweenConnectionAtemps = JSONUtils.ParseFloat("pvp.min_time_between_connection_attempts", dict, 0f);
			MaxTimeForRoomJoin = JSONUtils.ParseFloat("pvp.max_time_for_room_join", dict, 10f);
			MaxRankDeviation = JSONUtils.ParseInt("pvp.max_rank_deviation", dict, 5);
			MaxContinousCreateRoomRequests = JSONUtils.ParseInt("pvp.max_continous_create_room_requests", dict, 1);
			MatchMakingPool = ParseMatchMakingPool(dict, "pvp.version_pool");
			RegionSetting = JSONUtils.ParseInt("pvp.region_setting", dict, -1);
		}

		/// <summary>
		/// The pool string is a '|' separated list of segments, each either a single version or
		/// "low-high" inclusive. The index of the first matching segment is returned. Example:
		/// "100|102-110" with build 105 returns "1", and with build 100 returns "0".
		/// </summary>
		public static string ParseMatchMakingPool(Dictionary<string, fsData> data, string key)
		{
			int currentVersion = -1;
			// A non-numeric build version, a missing pool string, or no matching segment all fall
			// through to the version-based name at the end.
			if (int.TryParse(AutoBuilderVersion.BuildVersion, out currentVersion))
			{
				string poolsString = JSONUtils.ParseString(key, data);
				if (!string.IsNullOrEmpty(poolsString))
				{
					var versions = poolsString.Split(new char[] { '|' });
					for (int i = 0; i < versions.Length; i++)
					{
						// Because '-' is the separator, segments cannot hold negative numbers. A
						// malformed number such as an empty side of "5-" makes int.Parse throw
						// FormatException. Segments with more than one '-' are skipped.
						var values = versions[i].Split(new char[] { '-' });
						if (values.Length == 1)
						{
							if (int.Parse(values[0]) == currentVersion)
							{
								return i.ToString();
							}
						}
						else if (values.Length == 2)
						{
							if (int.Parse(values[0]) <= currentVersion && int.Parse(values[1]) >= currentVersion)
							{
								return i.ToString();
							}
						}
					}
				}
			}
			// The fallback pool name joins the build version and the asset-bundle version with a
			// dot, for example "1234.5".
			return AutoBuilderVersion.BuildVersion + "." + AutoBuilderVersion.BuildAssetBundleVer;
		}
	}
}
