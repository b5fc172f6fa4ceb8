/*
 * Singleton that survives scene loads and holds the team, member, application, search, chat, item
 * and server-value managers together. Init starts team initialisation when the teams feature bit
 * is set and the state is Uninited. It also starts it again while a Ready player without a team
 * has pending applications. Readiness comes only from the init callback. When a local team exists,
 * member names are resolved before the state becomes Ready and chat is refreshed.
 */
namespace PrivoTro.DragonFire {
  public class Teams : OnDemandSingletonMonoBehaviour<Teams> {
    protected override bool DestroyOnLoad { get { return false; } }

    public static int createTeamPrice = 0;
    public TeamManager teams = new TeamManager();
    public TeamMemberManager members = new TeamMemberManager();
    public TeamApplicationManager applications = new TeamApplicationManager();
    public TeamQueryManager search = new TeamQueryManager();
    // The mobile session that keeps the chat bucket starts outside the LIVE sandbox only
    // (VallaraMobileManager.Init); a LIVE build reads the team service's chat.
    public TeamChatManager chat = Ubiservices.GetActiveSandboxConfiguration().environment == OnlineConstants.SandboxEnv.LIVE ? new TeamChatManager() : new VallaraMobileChatManager();
    public TeamItemManager items = new TeamItemManager();
    public TeamServerValues values = new TeamServerValues();

    private enum State {
      Uninited,
      Initing,
      Ready
    }

    private State state = State.Uninited;

    public bool IsAvailable() {
      return OnlineConfiguration.TestRDVControlBit(OnlineConfiguration.RDVControlBit.EnableTeams);
    }

    public bool IsTeamsUnlocked() {
      return ClientMetaGame.MetaPlayer.tutorialStatus.HasCompletedTutorial(TutorialStatus.Event.FullyCompleted);
    }

    /// <summary>
    /// Returns true only after OnTeamsInited has set Ready. A call made while Initing sends no
    /// second request, and with the feature bit off nothing is sent and the state is left
    /// unchanged.
    /// </summary>
    public bool Init() {
      if (IsAvailable()) {
        if (state == State.Uninited || WaitingForTeamApplication()) {
          OnDemandSingletonMonoBehaviour<Online>.Instance.rdvTeamClient.RequestInitTeams(OnTeamsInited);
          state = State.Initing;
        }
      }

      return state == State.Ready;
    }

    private void OnTeamsInited(RDVService.Error error) {
      if (error == RDVService.Error.NoError) {
        if (teams.GetTeamLocal() != null) {
          // Ready is set inside this callback whatever queryError holds, so a failure to resolve
          // names does not block initialisation.
          teams.ResolveMemberNames((OnlineError queryError) => {
            state = State.Ready;
            Messenger.Broadcast("OnTeamsInited");
            chat.UpdateMessages();
          }, teams.GetTeamLocal());
        } else {
          state = State.Ready;
          Messenger.Broadcast("OnTeamsInited");
        }
      } else {
        state = State.Uninited;
        Messenger.Broadcast("OnTeamsInitFailed");
      }
    }

    public bool HasTeam() {
      return teams.GetTeamLocal() != null;
    }

    /// <summary>
    /// A Ready player with no team but with local applications pending is initialised again on the
    /// next Init call.
    /// </summary>
    private bool WaitingForTeamApplication() {
      return state == State.Ready && !HasTeam() && applications.GetLocalApplications().Count > 0;
    }
  }
}
