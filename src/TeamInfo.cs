using System.Collections.Generic;
using UnityEngine;

namespace PrivoTro.DragonFire
{
	/// <summary>
	/// One team as the clan service describes it, with its members and, for the local player's
	/// team, the pending applications to join it.
	/// </summary>
	public class TeamInfo
	{
		/// <summary>
		/// Declared in join order: types up to Moderated can be applied to.
		/// </summary>
		public enum TeamType
		{
			Open,
			Moderated,
			Closed
		}

		public int teamId;
		public string name;
		public string description;
		public int logoId;
		public int requiredLevel = 1;
		public int memberCount;
		public int memberLimit;
		public int trophies;
		public TeamType type = TeamType.Closed;

		private Dictionary<string, TeamMember> members = new Dictionary<string, TeamMember>();
		private Dictionary<string, TeamApplication> applications = new Dictionary<string, TeamApplication>();

		public Dictionary<string, TeamMember> GetMembers()
		{
			return members;
		}

		/// <summary>
		/// Null when the profile is not a member.
		/// </summary>
		public TeamMember GetMember(string profileId)
		{
			TeamMember member;
			members.TryGetValue(profileId ?? string.Empty, out member);
			return member;
		}

		/// <summary>
		/// A profile already in the team keeps its member object, so loaded details survive a
		/// refresh of the team.
		/// </summary>
		public TeamMember AddMember(string profileId)
		{
			TeamMember member = GetMember(profileId);
			if (member == null)
			{
				member = new TeamMember();
				member.profileId = profileId;
				members.Add(profileId, member);
			}
			return member;
		}

		public void RemoveMember(string profileId)
		{
			members.Remove(profileId);
		}

		/// <summary>
		/// Highest team rank first, then the better pvp rank, then the higher level.
		/// </summary>
		public List<TeamMember> GetMembersSorted()
		{
			List<TeamMember> sorted = new List<TeamMember>(members.Values);
			sorted.Sort((a, b) =>
			{
				if (a.rank != b.rank)
					return b.rank.CompareTo(a.rank);
				if (a.pvpRank != b.pvpRank)
					return b.pvpRank.CompareTo(a.pvpRank);
				return b.level.CompareTo(a.level);
			});
			return sorted;
		}

		public Dictionary<string, TeamApplication> GetApplications()
		{
			return applications;
		}

		public void ResetApplications()
		{
			applications.Clear();
		}

		/// <summary>
		/// One application per profile; a newer one replaces the older.
		/// </summary>
		public void AddApplication(int clanId, string profileId, string plea)
		{
			applications[profileId] = new TeamApplication(profileId, plea, clanId);
		}

		/// <summary>
		/// An id missing from the team settings shows the default logo.
		/// </summary>
		public static Sprite GetTeamLogoSprite(int logoId)
		{
			string assetName;
			if (!TeamConfigs.Logos.TryGetValue(logoId, out assetName) && !TeamConfigs.Logos.TryGetValue(TeamConfigs.DefaultLogo, out assetName))
			{
				return null;
			}
			return OnDemandSingletonMonoBehaviour<AssetManagement>.Instance.AssetCache.GetAsset<Sprite>(assetName, false);
		}

		public static string GetTeamTypeLocKey(TeamType type)
		{
			return "DF_TEAMS_TYPE_" + type.ToString().ToUpperInvariant();
		}
	}
}
