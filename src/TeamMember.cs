using System.Collections.Generic;
using UnityEngine;

namespace PrivoTro.DragonFire
{
	/// <summary>
	/// A profile in a team: its rank there, the figures shown in the member list and, once
	/// requested, the avatar and statistics of the player.
	/// </summary>
	public class TeamMember : OnlineProfile
	{
		/// <summary>
		/// Declared from lowest to highest; rank rules compare the values.
		/// </summary>
		public enum Rank
		{
			Member,
			Officer,
			CoLeader,
			Leader
		}

		/// <summary>
		/// The look and statistics of a member, filled by the team service's member details.
		/// </summary>
		public class MemberDetails
		{
			public Gender gender;
			public Color skinColor = Color.white;
			public List<AvatarPieceConfig> avatarCustomization = new List<AvatarPieceConfig>();
			public Dictionary<GearType, ItemId> avatarPieceColorCustomization = new Dictionary<GearType, ItemId>();
			public List<GearConfig> activeGear = new List<GearConfig>();
			public PhoneUIStatistics statistics = new PhoneUIStatistics();
		}

		public Rank rank;
		public int level;
		public int pvpRank;
		public int donated;
		public MemberDetails avatar;

		/// <summary>
		/// Set by the list that shows the member: its 1-based row, whether it is the local player
		/// and what a tap on the row may open.
		/// </summary>
		public int listPosition;
		public bool localPlayer;
		public bool canInspectPlayer;
		public bool canOpenTeamInfo;

		public bool IsAvatarLoaded()
		{
			return avatar != null;
		}

		/// <summary>
		/// The rank as the clan service names it under "role".
		/// </summary>
		public static string RankToString(Rank rank)
		{
			return rank.ToString();
		}

		/// <summary>
		/// Unknown or missing roles read as Member.
		/// </summary>
		public static Rank StringToRank(string role)
		{
			Rank rank;
			if (!string.IsNullOrEmpty(role) && System.Enum.TryParse(role, true, out rank))
			{
				return rank;
			}
			return Rank.Member;
		}

		public static string RankToLockKey(Rank rank)
		{
			return "DF_TEAMS_RANK_" + rank.ToString().ToUpperInvariant();
		}
	}
}
