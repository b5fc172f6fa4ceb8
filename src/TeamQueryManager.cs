/*
 * Runs a team search through the team client and broadcasts the found ids or a failure event. The
 * defaults are no name, zero member and trophy bounds, canJoin true, and fifty results starting at
 * index zero.
 */
namespace PrivoTro.DragonFire {
  using UnityEngine;
  using System.Collections.Generic;

  public class TeamQueryManager {
    public TeamQueryManager() { }

    public void SearchTeam(string name = null, int membersMin = 0, int membersMax = 0, int trophies = 0, bool canJoin = true, int startIndex = 0, int limit = 50) {
      OnDemandSingletonMonoBehaviour<Online>.Instance.rdvTeamClient.SearchTeam(TeamQueryDelegate, name, membersMin, membersMax, trophies, canJoin, startIndex, limit);
    }

    private void TeamQueryDelegate(RDVService.Error error, List<int> teamIds) {
      if (error == RDVService.Error.NoError) {
        Messenger<List<int>>.Broadcast("OnTeamSearchCompleted", teamIds);
      } else {
        Messenger.Broadcast("OnTeamSearchFailed");
      }
    }
  }
}
