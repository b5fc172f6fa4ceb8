using System.Collections.Generic;
using PrivoTro.DragonFire;
using Xunit;

namespace DragonFire.Tests
{
	public class TeamRulesTests
	{
		[Fact]
		public void MembersSortByTeamRankThenPvpRankThenLevel()
		{
			TeamInfo team = new TeamInfo();
			TeamMember member = team.AddMember("member");
			TeamMember leader = team.AddMember("leader");
			TeamMember strongOfficer = team.AddMember("strongOfficer");
			TeamMember seniorOfficer = team.AddMember("seniorOfficer");
			TeamMember juniorOfficer = team.AddMember("juniorOfficer");
			leader.rank = TeamMember.Rank.Leader;
			foreach (TeamMember officer in new[] { strongOfficer, seniorOfficer, juniorOfficer })
			{
				officer.rank = TeamMember.Rank.Officer;
				officer.pvpRank = 3;
				officer.level = 5;
			}
			strongOfficer.pvpRank = 7;
			seniorOfficer.level = 9;
			member.pvpRank = 20;

			List<TeamMember> sorted = team.GetMembersSorted();

			Assert.Equal(new[] { leader, strongOfficer, seniorOfficer, juniorOfficer, member }, sorted);
		}

		[Fact]
		public void ServiceRolesReadBackAsRanksAndUnknownRolesAsMember()
		{
			foreach (TeamMember.Rank rank in new[] { TeamMember.Rank.Member, TeamMember.Rank.Officer, TeamMember.Rank.CoLeader, TeamMember.Rank.Leader })
			{
				Assert.Equal(rank, TeamMember.StringToRank(TeamMember.RankToString(rank)));
			}
			Assert.Equal(TeamMember.Rank.Member, TeamMember.StringToRank("Founder"));
			Assert.Equal(TeamMember.Rank.Member, TeamMember.StringToRank(null));
		}

		[Fact]
		public void RefreshedMembershipKeepsTheMemberAndItsLoadedDetails()
		{
			TeamInfo team = new TeamInfo();
			TeamMember member = team.AddMember("p1");
			member.avatar = new TeamMember.MemberDetails();

			Assert.Same(member, team.AddMember("p1"));
			Assert.True(team.GetMember("p1").IsAvatarLoaded());

			team.RemoveMember("p1");
			Assert.Null(team.GetMember("p1"));
			Assert.Empty(team.GetMembers());
		}
	}
}
