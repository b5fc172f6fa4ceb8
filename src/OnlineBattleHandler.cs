/*
 * Runs a two-player online battle over Photon. It spawns the local networked player, copies unit
 * creation and destruction to the other client through RPCs, and checks the room and connection
 * state every frame. Before Setup runs, every player marks itself ready in its custom properties,
 * and ReadyToSetup checks that. Each Update looks for a departed opponent and tracks
 * connection-state changes to warn, forfeit or win. It may also take the master client role when
 * the remote side is unreachable. The disconnect callbacks and the two once-only flags keep the
 * opponent-left and connection-lost notices from showing twice or after the match has ended.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ExitGames.Client.Photon;

namespace PrivoTro.DragonFire
{
  public class OnlineBattleHandler: BattleHandler, IProvidesPvpMatchStartTime
  {
    // Limit the calls to request master not to overload the Photon server
    private const double RequestMasterInterwall = 2;     // in seconds

    /// <summary>
    /// Starts at -1 and is only read back through getMatchStartTime.
    /// </summary>
    public double matchStartTime = -1;
    /// <summary>
    /// Static, so every handler instance shares it. It holds the time of the last pause or resume
    /// and goes back to -1 at the end of the frame after Update sees it.
    /// </summary>
    public static double LastTimeNetworkQueuePaused = -1;

    public NetworkPlayer              localPlayer;
    /// <summary>
    /// These flags make the opponent-left broadcast and the connection-lost popup happen at most
    /// once for this handler.
    /// </summary>
    private bool                      opponentLeftShown;
    private bool                      connectionLostShown;
    /// <summary>
    /// Keeps the state from the previous MonitorConnectionState call, so only changes between
    /// states trigger popups, forfeits or victories.
    /// </summary>
    private PvPConnectionState.ConnectionState lastConnectonState;

    /// <summary>
    /// The last time this client asked to become master; Update uses it to wait
    /// RequestMasterInterwall seconds between requests.
    /// </summary>
    private double requestMasterTime;


    public double getMatchStartTime
    {
      get
      {
        return matchStartTime;
      }
    }

    protected override void SetBattleLogic()
    {
      // This only warns; the PvP logic is still added next to any existing one.
      if (gameObject.GetComponent<BattleLogic>() != null)
      {
        Debug.LogWarning("Scene has multiple battle logics!");
      }

      battleGameplayStoredData = gameObject.GetOrAddComponent<BattleGameplayData>();

      Logic = gameObject.AddComponent<PvPBattleLogic>();
    }

    public override void PreSetup(BattleField bf) 
    {
    }

    /// <summary>
    ///  Set this player ready.
    /// </summary>
    public override void SetReady()
    {
      ExitGames.Client.Photon.Hashtable _hashtable = PhotonNetwork.player.CustomProperties; // Always do "get" first, or you might overwrite existing values!
      _hashtable.Add("ready", true);
      PhotonNetwork.player.SetCustomProperties(_hashtable);
      Debug.Log("Set this player ready");
    }

    /// <summary>
    /// The result is true only when every player in the room has "ready" set to true. A missing key
    /// or a false value makes it false, and an empty player list gives true.
    /// </summary>
    public override bool ReadyToSetup()
    {
      bool ready = true;
      foreach (PhotonPlayer _player in PhotonNetwork.playerList)
      {
        if (!_player.CustomProperties.ContainsKey("ready"))
        {
          ready = false;
        }
        else
        {
          if (!(bool)_player.CustomProperties["ready"])
          {
            ready = false;
          }
        }
      }
      return ready;
    }

    /// <summary>
    /// In the Battle state, ActiveState is cast to PVPGameStateBattle so its own matchEnded flag
    /// decides. Any other state except Finished counts as not ended.
    /// </summary>
    private bool MatchEnded()
    {
      if (Logic.CurrentState == GameState.State.Finished)
        return true;
      else if (Logic.CurrentState == GameState.State.Battle)
      {
        var state = (PVPGameStateBattle)Logic.ActiveState;
        return state.matchEnded;
      }
      return false;
    }

    protected override void Update()
    {
      base.Update();

      // A room with fewer than two players during play means the opponent has gone.
      if (PhotonNetwork.room != null && PhotonNetwork.room.PlayerCount < 2 && !MatchEnded())
      {
        CheckOpponentLeft();
      }

      // Connection monitoring runs only while both players are present and game time has started.
      if (PhotonNetwork.room != null && PhotonNetwork.room.PlayerCount == 2 && Logic != null && Logic.gameTime > 0)
      {
        MonitorConnectionState();
      }

      if (PvPConnectionState.Instance.externalLatencyFlag)
      {
        ForfeitGame();
      }

      // A non-master client claims master when the remote player is unreachable, at most once per
      // interval. For example, with requestMasterTime 10, a time of 11.5 skips the request and
      // 12.1 sends it. At first requestMasterTime is 0, so the first request waits until the time
      // passes 2.
      if ((PvPConnectionState.Instance.isRemoteUnreachable) && !PhotonNetwork.isMasterClient && (requestMasterTime + RequestMasterInterwall) < NetworkTime.time)
      {
        requestMasterTime = NetworkTime.time;
        PhotonNetwork.SetMasterClient(PhotonNetwork.player);
      }

      if (LastTimeNetworkQueuePaused != -1)
      {
        StartCoroutine(UpdateQueuePaused());
      }
    }

    public void OnApplicationPause(bool pauseStatus)
    {
      LastTimeNetworkQueuePaused = NetworkTime.time;
      // Photon message processing stops while the app is paused and starts again on resume.
      PhotonNetwork.isMessageQueueRunning = !pauseStatus;
    }

    IEnumerator UpdateQueuePaused()
    {
      yield return new WaitForEndOfFrame();
      LastTimeNetworkQueuePaused = -1;
    }

    public void OnConnectionFail(DisconnectCause cause)
    {
    }

    public void OnDisconnectedFromPhoton()
    {
      UIUtils.HideErrorPopup();

      if (MatchEnded())
        return;

      Debug.LogWarning("Local player disconnected");
      // With a local player, the user sees the connection-lost popup and decides. Without one,
      // results are written at once, with the opponent team first and the local team second, and
      // the match finishes.
      if (Logic.LocalPlayer != null)
      {
        ConnectionLost();
      }
      else
      {
        Team team = TeamUtil.GetTeamForActor(PhotonNetwork.player.ID);
        Team opponent = TeamUtil.Opponent(team);
        string opponentName = null;
        if (Logic.OpponentPlayer != null)
          opponentName = Logic.OpponentPlayer.Name;

        Logic.SetResults(new BattleResults(opponent, team, Logic.Level, opponentName, false));
        Logic.SwitchState(GameState.State.Finished);
      }
    }

    public void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer)
    {
      UIUtils.HideErrorPopup();

      if (MatchEnded())
        return;

      Debug.LogWarning("Player " + otherPlayer + " disconnected");
      CheckOpponentLeft();
    }

    private void CheckOpponentLeft()
    {
      // Only in the Battle state with a local player; before or after battle no broadcast is sent.
      if (!opponentLeftShown && Logic.LocalPlayer != null && Logic.CurrentState == GameState.State.Battle) // no need to show the popup if the game is already over
      {
        Debug.Log("Other player has left the room");
        Messenger.Broadcast("OpponentLeft");
        opponentLeftShown = true;
      }
    }

    private void ConnectionLost()
    {
      if (!connectionLostShown)
      {
        UserConfirmationPopup.Confirmation confirmation = new UserConfirmationPopup.Confirmation();
        confirmation.Title = LocalizationManager.Instance.GetText("DF_PVP_CONNECTION_LOST");
        confirmation.Message = LocalizationManager.Instance.GetText("DF_PVP_CONNECTION_LOST_DESC");
        confirmation.ButtonOneName = LocalizationManager.Instance.GetText("DF_COMMON_OK");
        // The close button is disabled, so OK, which calls DeclareDefeat, is the only way to
        // dismiss the popup.
        confirmation.ButtonOneClickAction = DeclareDefeat;
        confirmation.DisableCloseButton = true;
        UIUtils.ShowUserConfirmationPopup(confirmation);
        Messenger.Broadcast("ConnectionLost");
        connectionLostShown = true;
      }
    }

    public override void Setup()
    {
      Debug.Log("Calling setup locally");
      Team localTeam = TeamUtil.GetTeamForActor(PhotonNetwork.player.ID);

      // spawn and init network player for this device - call RPC to make everyone create this as well
      var localPlayerObj = PhotonNetwork.Instantiate("NetworkPlayerPrefab", Vector3.zero, Quaternion.identity, 0);
      Logic.SetLocalTeam(localTeam);
      // For PlayerB the battlefield is flipped, so each client sees the world from its own side.
      BattleField.WorldFlipped = (localTeam == Team.PlayerB);

      localPlayer = localPlayerObj.GetComponent<NetworkPlayer>();
      localPlayer.Setup(Logic, LevelLoader.gameSettings.PlayerA, localTeam);
      // AllBuffered stores the RPC on the server, so clients that join later also run it.
      localPlayerObj.GetPhotonView().RPC("FirstTimeInitRPC", PhotonTargets.AllBuffered, (byte) localTeam);
      Logic.players[(int)localTeam] = localPlayer;
    }

    public override void CreateUnit(Card card, Team team, Vector3 position, bool hero, int level, int parentId, int unitSetupBitmask)
    {
      int cardId = card.config.Id;
      var viewIds = new List<int>();
      // One view ID is allocated for each unit the card spawns, so every client gives the copies
      // of a unit the same IDs.
      for (int i = 0; i < card.config.unitCount; i++)
      {
        viewIds.Add(PhotonNetwork.AllocateViewID());
      }

      Debug.Log("Creating unit: " + cardId + " for player " + team + " viewIDs " + viewIds.ToArray() + " at " + position);
      // call RPC on local NetworkPlayer to create matching objects for all players
      localPlayer.photonView.RPC("CreateUnitRPC", PhotonTargets.AllBuffered, cardId, (int)team, DFSerializer.CompresVector(NetworkUnitHandler.CheckAndFlip(position)), hero, level, viewIds.ToArray(), parentId, unitSetupBitmask, (int)Time.realtimeSinceStartup, NetworkTime.time);
    }

    public override void DestroyUnit(Unit unit)
    {
      NetworkUnitHandler handler = unit.handler as NetworkUnitHandler;
      // When offline, DestroyRPC is called directly so the handler still cleans up. In both cases
      // the unit object is then destroyed.
      if (PhotonNetwork.connected)
      {
        handler.photonView.RPC("DestroyRPC", PhotonTargets.All);
      }
      else
      {
        handler.DestroyRPC();
      }
      UnityEngine.Object.Destroy(unit.gameObject);
    }

    public override void CreateProjectile(Unit shooter, Unit target, Vector3 startPosition, Vector3 targetPosition, ProjectileConfig config, int shooterDamage, AOEAttackType AOEType, int AOEDamage, float AOERadius)
    {
      if (target == null)
        return; //If target is null we are not able to see how high the projectile went so there is nothing to be drawn locally.
      
      // A missing shooter is sent as id 0.
      localPlayer.CreateProjectile(shooter != null ? shooter.id : 0,
                                    target.id,
                                    NetworkUnitHandler.CheckAndFlip(startPosition),
                                    NetworkUnitHandler.CheckAndFlip(targetPosition),
                                    config.id,shooterDamage, AOEType, AOEDamage, AOERadius);
    }

    public override void DestroyProjectile(Projectile projectile)
    {
      if (projectile != null)
      {
        projectile.Destroy();
      }
    }

    /// <summary>
    /// Online battles cannot be paused: Pause only logs, Resume does nothing and IsPaused always
    /// returns false.
    /// </summary>
    public override void Pause(PausePriorityLevel priority)
    {
      Debug.Log("Pause not allowed.");
    }

    public override void Resume(PausePriorityLevel priority)
    {
    }

    public override bool IsPaused()
    {
      return false;
    }

    public override void ForfeitGame()
    {
      base.ForfeitGame();
      // The client disconnects only while both players are still in the room.
      if (PhotonNetwork.room != null && PhotonNetwork.room.PlayerCount == 2)
      {
        PhotonNetwork.Disconnect();
      }
    }

    private void MonitorConnectionState()
    {
      var connectionState = PvPConnectionState.Instance.state;

      if (lastConnectonState != connectionState)
      {
        if (connectionState == PvPConnectionState.ConnectionState.LocalPoor)
        {
          //show poor network(warning) on local
          var config = new ErrorScenePopup.ErrorConfig
          {
            closeButton = false,
            type = ErrorScenePopup.ErrorPopupType.ConnectionError,
            title = LocalizationManager.Instance.GetText("DF_BASE_ERROR_ATTENTION_TITLE"),
            description = LocalizationManager.Instance.GetText("DF_BASE_ERROR_GAME_POORNETWORK"),
          };
          UIUtils.ShowErrorPopup(config);
        }
        else
        {
          // hide poor network
          UIUtils.HideErrorPopup();
        }

        // Are we disconnected?
        if (lastConnectonState == PvPConnectionState.ConnectionState.LocalPoor && connectionState == PvPConnectionState.ConnectionState.RemoteUnreachable)
        {
          ForfeitGame();
        }
        else if (lastConnectonState == PvPConnectionState.ConnectionState.RemotePoor && connectionState == PvPConnectionState.ConnectionState.RemoteUnreachable)
        {
          DeclareVictory();
        }
      }

      lastConnectonState = connectionState;
    }
  }
}
