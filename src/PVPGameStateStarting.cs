
/*
 * Runs the PvP pre-match sequence as a small state machine stored in innerState. When the base
 * class reports both players ready, it pauses the game at System priority and pushes the versus
 * popup. It then waits for the popup to reach the top of the menu stack and fixes a start
 * timestamp that it shares with the opponent. It hides the popup after its animation or
 * preBattleDisplayTime, and resumes after matchStartTimeDelay. Only then does the overridden
 * ProceedToStart report true. Every tick first checks the Photon room, and losing it leads to a
 * single error popup and a return to the store scene.
 */
namespace PrivoTro.DragonFire
{
    public class PvPGameStateStarting : GameStateStarting
    {
        public delegate void WaitingForOtherPlayer();
        public delegate void BothPlayersJoined();

        /// <summary>
        /// Both delays are seconds of NetworkTime counted from preBattleTime: the popup hides by
        /// about T+5 at the latest, and play resumes after T+6.
        /// </summary>
        public static readonly double matchStartTimeDelay = 6.0;
        public static readonly double preBattleDisplayTime = 5.0;

        /// <summary>
        /// Static hooks default to empty lambdas, so they can be invoked without a null check.
        /// </summary>
        public static WaitingForOtherPlayer OnWaitingForOtherPlayer = () => { };
        public static WaitingForOtherPlayer OnBothPlayersJoined = () => { };

        public enum InnerState
        {
            WaitingForOtherPlayer,
            WaitingForPreBattle,
            DisplayPreBattle,
            HidePreBattle,
            GoAhead,
            ConnectionError
        }

        public InnerState innerState { get; protected set; }

        private MenuState preBattleScreen = null;
        /// <summary>
        /// -1 means no shared start time is known yet.
        /// </summary>
        private double preBattleTime = -1;
        private bool connectionErrorShown = false;

        public PvPGameStateStarting(BattleLogic logic)
            : base(logic)
        {
            innerState = InnerState.WaitingForOtherPlayer;
        }

        public override void StateStart()
        {
            base.StateStart();
            OnWaitingForOtherPlayer();
            TimeDriftUtils.RequestServerSyncTime();
        }

        public override void StateEnd()
        {
            base.StateEnd();
        }

        /// <summary>
        /// Fewer than two players in the room counts the same as a lost connection.
        /// </summary>
        protected virtual bool PlayerHasLeftRoom()
        {
            return !PhotonNetwork.connected || !PhotonNetwork.inRoom || PhotonNetwork.room.PlayerCount < 2;
        }

        public override void Tick(float delta)
        {
            // ConnectionError is never left, so each later tick comes back here, and the popup
            // itself is shown only once.
            if (PlayerHasLeftRoom() || innerState == InnerState.ConnectionError)
            {
                HandlePlayerHasLeftRoom();
                return;
            }

            base.Tick(delta);

            // The handler must implement IProvidesPvpMatchStartTime; any value other than -1 it
            // provides overwrites preBattleTime on every tick.
            var provider = (IProvidesPvpMatchStartTime)BattleField.Instance.handler;
            if(provider.getMatchStartTime != -1)
            {
                preBattleTime = provider.getMatchStartTime;
            }
                
            switch (innerState)
            {
            case InnerState.WaitingForOtherPlayer:
                {
                    // base.ProceedToStart is called explicitly because this class overrides
                    // ProceedToStart to mean the GoAhead state.
                    if (base.ProceedToStart())
                    {
                        OnBothPlayersJoined();
                        BattleAreaBounds.Instance.battleCamera.enabled = true;

                        // Pause the game.
                        BattleField.Instance.handler.Pause(BattleHandler.PausePriorityLevel.System);

                        // With no topmost menu the state stays here, and the next tick repeats
                        // this block, including the pause.
                        if (DisplayPreBattleScreen())
                        {
                            innerState = InnerState.WaitingForPreBattle;
                        }
                    }
                    break;
                }

            case InnerState.WaitingForPreBattle:
                {
                    // The popup counts as loaded once the topmost menu's scene name contains
                    // "BattleVersusPopup", and that menu is kept for HidePreBattleScreen.
                    bool hasLoadedPrebattleScreen = HasLoadedPrebattleScreen();
                    if (hasLoadedPrebattleScreen)
                    {
                        Messenger.Broadcast("DisplayBattleHealthBar");
                        // Pre battle screen has been loaded.

                        innerState = InnerState.DisplayPreBattle;
                    }
                    break;
                }

            case InnerState.DisplayPreBattle:
                {
                    // With no shared time yet, this client stamps its own NetworkTime and sends it
                    // to the opponent through SyncPreBattleTimeStamp.
                    if(preBattleTime == -1)
                    {
                        NetworkPlayer synchronizer = (NetworkPlayer)BattleField.Instance.handler.Logic.OpponentPlayer;
                        preBattleTime = NetworkTime.time;
                        synchronizer.SyncPreBattleTimeStamp(preBattleTime);

                    } else if (BattleVersusPopup.animationFinished || NetworkTime.GetTimePassedSince(preBattleTime) > preBattleDisplayTime)
                    {
                        // The popup is hidden after the animation finishes or after
                        // preBattleDisplayTime, whichever comes first.
                        HidePreBattleScreen();
                        innerState = InnerState.HidePreBattle;
                    }
                    break;
                }

            case InnerState.HidePreBattle:
                {
                    // Because both clients measure from the same preBattleTime, they resume at
                    // about the same network time.
                    if (NetworkTime.GetTimePassedSince(preBattleTime) > matchStartTimeDelay)
                    {
                        // Resume the game.
                        BattleField.Instance.handler.Resume(BattleHandler.PausePriorityLevel.System);

                        innerState = InnerState.GoAhead;
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// The popup text depends on whether Photon is still connected: no connection means a lost
        /// connection, while a connected client means the opponent left.
        /// </summary>
        private void HandlePlayerHasLeftRoom()
        {
            innerState = InnerState.ConnectionError;
            if (connectionErrorShown)
            {
                return;
            }
            connectionErrorShown = true;

            // We cannot connect to photon anymore, or connection.
            if (!PhotonNetwork.connected)
            {
                UserConfirmationPopup.Confirmation confirmation = new UserConfirmationPopup.Confirmation();
                confirmation.Title = LocalizationManager.Instance.GetText("DF_PVP_CONNECTION_LOST");
                confirmation.Message = LocalizationManager.Instance.GetText("DF_PVP_CONNECTION_LOST_DESC");
                confirmation.ButtonTwoName = LocalizationManager.Instance.GetText("DF_COMMON_OK");
                confirmation.ButtonTwoClickAction = CloseErrorMessage;
                confirmation.DisableCloseButton = true;
                UIUtils.ShowUserConfirmationPopup(confirmation);
            }
            else
            {
                UserConfirmationPopup.Confirmation confirmation = new UserConfirmationPopup.Confirmation();
                confirmation.Title = LocalizationManager.Instance.GetText("DF_PVP_OPPONENT_LEFT_TITLE");
                confirmation.Message = LocalizationManager.Instance.GetText("DF_PVP_OPPONENT_LEFT_DESC");
                confirmation.ButtonTwoName = LocalizationManager.Instance.GetText("DF_COMMON_OK");
                confirmation.ButtonTwoClickAction = CloseErrorMessage;
                confirmation.DisableCloseButton = true;
                UIUtils.ShowUserConfirmationPopup(confirmation);
            }
        }

        /// <summary>
        /// Disconnects only while still in a room, then loads the store scene in either case.
        /// </summary>
        private void CloseErrorMessage()
        {
            if (PhotonNetwork.connected && PhotonNetwork.inRoom)
            {
                PhotonNetwork.Disconnect();
            }
            LevelLoader.LoadScene("BoardGameStoreScene", true);
        }

        private bool HasLoadedPrebattleScreen()
        {
            MenuState currentScreen = MenuManager.instance.GetTopmostState();
            if (currentScreen.sceneName.Contains("BattleVersusPopup"))
            {
                preBattleScreen = currentScreen;
                return true;
            }
            return false;
        }

        /// <summary>
        /// The base Tick sees the start condition only after the whole pre-battle sequence reaches
        /// GoAhead.
        /// </summary>
        protected override bool ProceedToStart()
        {
            return innerState == InnerState.GoAhead;
        }

        private bool DisplayPreBattleScreen()
        {
            MenuState topmostScreen = MenuManager.instance.GetTopmostState();
            if (topmostScreen == null)
            {
                return false;
            }

            topmostScreen.PushChild("BattleVersusPopup");
            return true;
        }

        private void HidePreBattleScreen()
        {
            if (preBattleScreen != null)
            {
                preBattleScreen.Pop();
            }
        }

        /// <summary>
        /// After the base error handling, any remaining Photon connection is closed.
        /// </summary>
        protected override void HandleBattleStartError()
        {
            base.HandleBattleStartError();

            // Disconnect if still connected.
            if(PhotonNetwork.connected)
            { 
                PhotonNetwork.Disconnect();
            }
        }

        /// <summary>
        /// Ignores the popup and goes straight back to the store scene.
        /// </summary>
        protected override void CloseErrorMessage(ErrorScenePopup popup)
        {
            LevelLoader.LoadScene("BoardGameStoreScene", true);
        }
    }
}
