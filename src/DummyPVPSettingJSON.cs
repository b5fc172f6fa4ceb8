/*
 * Holds a hard-coded PVP settings document as one compile-time JSON string, built by joining
 * literals, with a top-level "PVPSettings" object holding a "Matchmaking" section and a "PVP"
 * section.
 */
using UnityEngine;

public class DummyPVPSettingJSON {

	/// <summary>
	/// Key spellings such as "MinTimeBetweenConnectionAtemps" and "UnitPositionInterpolationMultip"
	/// are part of the text itself, so any reader looking up keys must use them exactly. The mixed
	/// tabs and spaces only affect layout, not the parsed values. Because this is a const, its
	/// value is copied into each place that uses it.
	/// </summary>
	public const string PVPSettings = "{\r\n\t\t\t\"PVPSettings\":\r\n\t\t\t{\r\n" +
		"                \"Matchmaking\":\r\n" +
		"                {\r\n" +
		"                    \"EnableRankedMatchMaking\": 0,\r\n" +
		"                    \"OpenOrJoinPercentage\": 0,\r\n" +
		"                    \"WaitInRoomTime\": 0,\r\n" +
		"\t\t\t\t    \"ReconnectAttemptsPerRank\": 5,\r\n" +
		"                    \"MinTimeBetweenConnectionAtemps\": 0.0,\r\n" +
		"                    \"MaxTimeForRoomJoin\": 30.0,\r\n" +
		"                    \"MaxRankDeviation\": 5,\r\n" +
		"                    \"MaxContinousCreateRoomRequests\": 5,\r\n" +
		"\t\t\t\t\t\"VersionPool\": \"\"\r\n" +
		"                },\r\n" +
		"                \"PVP\":\r\n" +
		"                {\r\n" +
		"\t\t\t\t\t\"Levels\": [\"MultiplayerLevel\", \"MP_China\", \"MP_Street\", \"MP_Forest\", \"MP_Kenny\"],\r\n" +
		"\t\t\t\t\t\"MatchTime\": 240,\r\n" +
		"\t\t\t\t\t\"MatchTimeSuddenDeath\": 180,\r\n" +
		"\t\t\t\t\t\"BattleFinishedTimeOut\": 1.5,\r\n" +
		"                    \"PlayerMaxHistorySize\": 3,\r\n" +
		"                    \"PlayerTimeHistoryMargin\": 0.1,\r\n" +
		"                    \"UnitMaxHistorySize\": 3,\r\n" +
		"                    \"UnitTimeHistoryMargin\": 0.1,\r\n" +
		"                    \"UnitPositionHistoryMargin\": 0.01,\r\n" +
		"                    \"UnitPositionInterpolationMultip\": 0.08,\r\n" +
		"\t\t\t\t\t\"AttackVerificationMargin\": 1.0,\r\n" +
		"\t\t\t\t\t\"AttackVerificationOutDatedTime\": 1.5,\r\n" +
		"\t\t\t\t\t\"AttackVerificationNetworkProblemTime\": 3.0,\r\n" +
		"\t\t\t\t\t\"PoorConnectionThreshold\": 700.0,\r\n" +
		"\t\t\t\t\t\"ConnectionLostTimeThreshold\": 2.0\r\n" +
		"                }\r\n" +
		"            }\r\n" +
		"\t\t}";
}
