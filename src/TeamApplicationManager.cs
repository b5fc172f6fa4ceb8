namespace PrivoTro.DragonFire {
  using System.Collections.Generic;

  /// <summary>
  /// The local player's own applications to join teams.
  /// </summary>
  public class TeamApplicationManager {
    public List<TeamApplication> localApplications = new List<TeamApplication>();

    public TeamApplicationManager() { }

    public List<TeamApplication> GetLocalApplications() {
      return localApplications;
    }

    /// <summary>
    /// A sent application is kept as pending, so the next Teams.Init asks the service again and
    /// picks up the team once the application is accepted (at once for open teams).
    /// </summary>
    public void SendApplication(int teamId, string plea) {
      OnDemandSingletonMonoBehaviour<Online>.Instance.rdvClanClient.RequestCreateApplication((RDVService.Error error) => {
        if (error == RDVService.Error.NoError) {
          localApplications.RemoveAll(a => a.clanId == teamId);
          localApplications.Add(new TeamApplication(OnlineConfiguration.vallaraProfileId, plea, teamId));
          Messenger.Broadcast("OnTeamApplicationSent");
        } else {
          Messenger.Broadcast("OnTeamApplicationFailed");
        }
      }, teamId, plea, string.Empty);
    }
  }
}
