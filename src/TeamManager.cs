/*
 * Keeps the player's current team and a cache of TeamInfo objects keyed by team id, and forwards
 * team requests to the team and clan clients of the Online singleton. Each public request method
 * passes a private callback. On success that callback may replace or clear the local team, and in
 * every case it broadcasts a named Messenger event, so callers listen for events instead of
 * reading return values. Detail loading runs in two steps: the clan is fetched, then member and
 * applicant names are resolved through the profile manager before OnTeamDetailsLoaded fires.
 */
namespace PrivoTro.DragonFire {
  using UnityEngine;
  using System.Collections.Generic;

  public class TeamManager {
    /// <summary>
    /// Filled lazily by GetTeam and never pruned here, so later calls for the same id return the
    /// same TeamInfo object.
    /// </summary>
    private Dictionary<int, TeamInfo> teamCache = new Dictionary<int, TeamInfo>();
    /// <summary>
    /// Null while the player has no team; UpdateTeamProperties, DeleteTeam and
    /// UpdateLocalPlayerTeam send nothing in that case.
    /// </summary>
    private TeamInfo localTeam;

    public TeamManager() {
    }

    public TeamInfo GetTeamLocal() { return localTeam; }
    public void SetTeamLocal(TeamInfo team) { localTeam = team; }
    public TeamMember GetLocalTeamMember() {
      // Yields null when there is no local team; otherwise the player is looked up in it by
      // profile id.
      return localTeam != null ? localTeam.GetMember(OnlineConfiguration.vallaraProfileId) : null;
    }

    /// <summary>
    /// On first use of an id this creates and caches an empty TeamInfo holding only that id, so
    /// callers always get a non-null object, even for a team whose data has not arrived.
    /// </summary>
    public TeamInfo GetTeam(int id) {
      if (!teamCache.ContainsKey(id)) {
        TeamInfo team = new TeamInfo();
        team.teamId = id;
        teamCache.Add(id, team);
      }

      return teamCache[id];
    }

    public void GetSuggestions(int limit) {
      OnDemandSingletonMonoBehaviour<Online>.Instance.rdvTeamClient.RequestSuggestions(OnTeamSuggestionsReceived);
    }

    private void OnTeamSuggestionsReceived(RDVService.Error error, List<int> teamIds) {
      Messenger<List<int>>.Broadcast("OnTeamSuggestions", teamIds);
    }

    public void CreateTeam(string teamName, string description, int logoId, TeamInfo.TeamType type, int levelRequirement) {
      OnDemandSingletonMonoBehaviour<Online>.Instance.rdvClanClient.RequestCreateClan(OnTeamCreated, teamName, description, logoId, type, levelRequirement);
    }

    /// <summary>
    /// Both a returned team and NoError are needed. Otherwise the failure event carries the error,
    /// which can itself be NoError when only the team was null.
    /// </summary>
    private void OnTeamCreated(RDVService.Error error, TeamInfo team) {
      if ((team != null) && (error == RDVService.Error.NoError)) {
        SetTeamLocal(team);
        Messenger<TeamInfo>.Broadcast("OnTeamCreated", team);
      } else {
        Messenger<RDVService.Error>.Broadcast("OnTeamCreateFailed", error);
      }
    }

    public void UpdateTeamProperties(string teamName, string description, int logoId, TeamInfo.TeamType type, int levelRequirement) {
      if (localTeam != null) {
        OnDemandSingletonMonoBehaviour<Online>.Instance.rdvClanClient.RequestUpdateClan(OnTeamPropertiesUpdated, localTeam.teamId, teamName, description, logoId, type, levelRequirement);
      }
    }

    private void OnTeamPropertiesUpdated(RDVService.Error error, TeamInfo team) {
      // As with creation, both a non-null team and NoError are required before the local team is
      // replaced.
      if ((team != null) && (error == RDVService.Error.NoError)) {
        SetTeamLocal(team);
        Messenger<TeamInfo>.Broadcast("OnTeamPropertiesUpdated", team);
      } else {
        Messenger<RDVService.Error>.Broadcast("OnTeamPropertiesUpdateFailed", error);
      }
    }

    public void DeleteTeam() {
      if (localTeam != null) {
      OnDemandSingletonMonoBehaviour<Online>.Instance.rdvClanClient.RequestDeleteClan(OnTeamDeleted, localTeam.teamId);
      }
    }

    /// <summary>
    /// Success clears the local team, so HasTeam on the Teams singleton turns false.
    /// </summary>
    private void OnTeamDeleted(RDVService.Error error) {
      if (error == RDVService.Error.NoError) {
        SetTeamLocal(null);
        Messenger.Broadcast("OnTeamDeleted");
      } else {
        Messenger<RDVService.Error>.Broadcast("OnTeamDeleteFailed", error);
      }
    }

    public void UpdateLocalPlayerTeam() {
      if (localTeam != null) {
        OnDemandSingletonMonoBehaviour<Online>.Instance.rdvClanClient.RequestGetClan(OnTeamDetailsReceived, localTeam.teamId);
      }
    }

    /// <summary>
    /// A team with no members counts as not loaded and is requested from the server; a team that
    /// has members is reported at once, without a request.
    /// </summary>
    public void GetTeamDetails(TeamInfo team) {
      if (team.GetMembers().Count == 0) {
        OnDemandSingletonMonoBehaviour<Online>.Instance.rdvClanClient.RequestGetClan(OnTeamDetailsReceived, team.teamId);
      } else {
        Messenger<TeamInfo>.Broadcast("OnTeamDetailsLoaded", team);
      }
    }

    /// <summary>
    /// Only the clan id comes back here, so the TeamInfo that is broadcast is the one GetTeam holds
    /// for that id. A name-resolution failure is reported as NotFound, not as the profile error.
    /// </summary>
    private void OnTeamDetailsReceived(RDVService.Error error, int clanId) {
      if (error == RDVService.Error.NoError) {
        ResolveMemberNames((OnlineError err) => {
          if (err == OnlineError.ErrorNone) {
            Messenger<TeamInfo>.Broadcast("OnTeamDetailsLoaded", GetTeam(clanId));
          } else {
            Messenger<RDVService.Error>.Broadcast("OnTeamDetailsFailed", RDVService.Error.NotFound);
          }
        }, GetTeam(clanId));
      } else {
        Messenger<RDVService.Error>.Broadcast("OnTeamDetailsFailed", error);
      }
    }

    /// <summary>
    /// Gathers members whose name is null or empty, plus the profile of every pending application
    /// whatever its name, and sends them to the profile manager in one call. The given callback
    /// receives the outcome.
    /// </summary>
    public void ResolveMemberNames(Ubiservices.OnProfilesReceivedDelegate callback, TeamInfo team) {
      List<OnlineProfile> profilesToResolve = new List<OnlineProfile>();
      foreach (KeyValuePair<string, TeamMember> entry in team.GetMembers()) {
        if (string.IsNullOrEmpty(entry.Value.name)) {
          profilesToResolve.Add(entry.Value);
        }
      }

      foreach (KeyValuePair<string, TeamApplication> entry in team.GetApplications()) {
        profilesToResolve.Add(entry.Value.profile);
      }

      OnDemandSingletonMonoBehaviour<Online>.Instance.profileManager.ResolveProfiles(callback, profilesToResolve);
    }
  }
}
