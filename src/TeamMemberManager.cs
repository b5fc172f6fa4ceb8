/*
 * Sends rank changes, removals and member-detail requests for the local team through the Online
 * singleton, and reports each outcome as a Messenger event. Rank and removal requests do nothing
 * while the Teams singleton has no local team.
 */
namespace PrivoTro.DragonFire {
  using UnityEngine;

  public class TeamMemberManager {
    public TeamMemberManager() { }

    public void UpdateMemberRank(TeamMember member, TeamMember.Rank newRank) {
      if (OnDemandSingletonMonoBehaviour<Teams>.Instance.HasTeam()) {
        OnDemandSingletonMonoBehaviour<Online>.Instance.rdvClanClient.RequestChangeMemberRank(OnMemberRankUpdated, OnDemandSingletonMonoBehaviour<Teams>.Instance.teams.GetTeamLocal().teamId, member.profileId, newRank);
      }
    }

    private void OnMemberRankUpdated(RDVService.Error error, string profileId) {
      if (error == RDVService.Error.NoError) {
        Messenger.Broadcast("OnTeamMemberRankUpdated");
      } else {
        Messenger.Broadcast("OnTeamMemberRankUpdateFailed");
      }
    }

    public void RemoveMember(TeamMember member) {
      if (OnDemandSingletonMonoBehaviour<Teams>.Instance.HasTeam()) {
        OnDemandSingletonMonoBehaviour<Online>.Instance.rdvClanClient.RequestRemoveFromClan(OnMemberRemoved, OnDemandSingletonMonoBehaviour<Teams>.Instance.teams.GetTeamLocal().teamId, member.profileId);
      }
    }

    /// <summary>
    /// On success the member is dropped from the local TeamInfo. When the removed profile is the
    /// player's own, the local team is cleared as well, so HasTeam then returns false.
    /// </summary>
    private void OnMemberRemoved(RDVService.Error error, string profileId) {
      if (error == RDVService.Error.NoError) {
        TeamInfo team = OnDemandSingletonMonoBehaviour<Teams>.Instance.teams.GetTeamLocal();
        team.RemoveMember(profileId);
        if (profileId == OnlineConfiguration.vallaraProfileId) {
          OnDemandSingletonMonoBehaviour<Teams>.Instance.teams.SetTeamLocal(null);
        }

        Messenger<string>.Broadcast("OnTeamMemberRemoved", profileId);
      } else {
        Messenger.Broadcast("OnTeamMemberRemoveFailed");
      }
    }

    /// <summary>
    /// A member whose avatar is already loaded skips the request and goes straight to the callback
    /// with NoError, so listeners receive OnMemberDetailsLoaded in both cases.
    /// </summary>
    public void GetMemberDetails(TeamMember member) {
      if (!member.IsAvatarLoaded()) {
        OnDemandSingletonMonoBehaviour<Online>.Instance.rdvTeamClient.RequestMemberDetails(OnMemberDetails, member);
      } else {
        OnMemberDetails(RDVService.Error.NoError, member);
      }
    }

    private void OnMemberDetails(RDVService.Error error, TeamMember member) {
      if (error == RDVService.Error.NoError) {
        Messenger<TeamMember>.Broadcast("OnMemberDetailsLoaded", member);
      } else {
        Messenger<TeamMember>.Broadcast("OnMemberDetailsFailed", member);
      }
    }
  }
}
