namespace PrivoTro.DragonFire {
  using System.Collections.Generic;

  /// <summary>
  /// Card requests of the local team: the local player's own and those of the other members.
  /// </summary>
  public class TeamItemManager {
    public List<TeamItemRequest> localItemRequests = new List<TeamItemRequest>();
    public List<TeamItemRequest> memberItemRequests = new List<TeamItemRequest>();

    public TeamItemManager() { }

    public void ResetRequests() {
      localItemRequests.Clear();
      memberItemRequests.Clear();
    }

    /// <summary>
    /// Only a team member without an open request of their own may ask for cards.
    /// </summary>
    public bool CanRequestItems() {
      return OnDemandSingletonMonoBehaviour<Teams>.Instance.HasTeam() && !localItemRequests.Exists(r => r.IsValid());
    }

    public void UpdateRequests() {
      if (OnDemandSingletonMonoBehaviour<Teams>.Instance.HasTeam()) {
        OnDemandSingletonMonoBehaviour<Online>.Instance.rdvTeamClient.RequestPendingRequests(OnRequestsUpdated);
      }
    }

    public void RequestCard(int cardId) {
      OnDemandSingletonMonoBehaviour<Online>.Instance.rdvTeamClient.RequestCard((RDVService.Error error) => {
        Messenger<bool>.Broadcast("OnItemRequestSent", error == RDVService.Error.NoError);
        if (error == RDVService.Error.NoError) {
          UpdateRequests();
        }
      }, cardId);
    }

    /// <summary>
    /// Gives one copy to the member who asked; the answer carries the refreshed requests, and the
    /// player's cards are read again before they show, the copy given being gone.
    /// </summary>
    public void Donate(TeamItemRequest request) {
      if (request.IsValid()) {
        OnDemandSingletonMonoBehaviour<Online>.Instance.rdvTeamClient.RequestDonateCard((RDVService.Error error) => {
          if (error == RDVService.Error.NoError) {
            OnDemandSingletonMonoBehaviour<Online>.Instance.rdvInventoryClient.RequestInventory(inventoryError => OnRequestsUpdated(error));
          } else {
            OnRequestsUpdated(error);
          }
        }, request.target);
      }
    }

    private void OnRequestsUpdated(RDVService.Error error) {
      if (error == RDVService.Error.NoError) {
        Messenger.Broadcast("OnTeamItemRequestsUpdated");
      }
    }
  }
}
