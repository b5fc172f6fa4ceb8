/*
 * Runs the PvP battle phase, deciding when and how a match ends and announcing the result.
 * Normally only the master client judges the outcome: by hero death first, then by comparing
 * health-bar sections once match time runs out, with a tie starting sudden death. Outcomes and
 * sudden death go out as Photon RPCs buffered to all clients, and Messenger listeners registered
 * under the same names in StateStart apply them; local battles and lost connections apply them
 * directly. Once a winner is set, Tick announces victory, defeat or draw, stores BattleResults and
 * switches to Finished after PVPBattleFinishedTimeOut.
 */
using System.Collections.Generic;

namespace PrivoTro.DragonFire
{
    public class PVPGameStateBattle : GameState
    {
        /// <summary>
        /// A "BattleCountdown" broadcast starts this many seconds before each time limit; if
        /// PVPMatchTime were 180, it would fire once gameTime reached 170.
        /// </summary>
        private const int CountdownFrom = 10;
        private const int CountdownTo = 1;

        /// <summary>
        /// Once true, Tick only counts down switchStateTimer and no longer judges the match.
        /// </summary>
        public bool matchEnded = false;

        /// <summary>
        /// Set only by WinnerResults; it stays null until a result arrives, and Team.Both means a
        /// draw.
        /// </summary>
        private Team? winnerTeam = null;
        private bool perfectWin = false;

        private bool suddenDeath = false;
        private float switchStateTimer = 0.0f;

        /// <summary>
        /// first holds the last candidate winner and second holds the NetworkTime.time when it was
        /// first seen; -1 means no time has been recorded.
        /// </summary>
        private Pair<Team?, double> predictedResult = new Pair<Team?, double>(null, -1.0);

        /// <summary>
        /// These flags make each countdown broadcast fire once per match.
        /// </summary>
        private bool matchTimeCountdown = false;
        private bool suddenDeathTimeCountdown = false;

        #region

        /// <summary>
        /// Set by the "ConnectionLost" message, which lets this client decide and apply the result
        /// without the master.
        /// </summary>
        private bool pvpLostConnection = false;

        #endregion

        /// <summary>
        /// Assigned only for networked battles and used to send the result RPCs.
        /// </summary>
        private NetworkPlayer localPlayer;

        public PVPGameStateBattle(BattleLogic logic)
            : base(logic)
        {
        }

        public override State CurrentState { get { return State.Battle; } }
        /// <summary>
        /// True when the runtime type is LocalPvpGameStateBattle, which skips all networking.
        /// </summary>
        private bool isLocalPvpBattle { get { return this is LocalPvpGameStateBattle; } }

        public override bool TickGame { get { return true; } }
        public override bool TickGameTime { get { return true; } }

        public override void StateStart()
        {
            // Resets every per-match flag so that a new start of this state begins with no result,
            // no sudden death and no countdowns sent.
            matchEnded = false;
            winnerTeam = null;
            perfectWin = false;
            suddenDeath = false;
            switchStateTimer = 0.0f;
            matchTimeCountdown = false;
            suddenDeathTimeCountdown = false;
            pvpLostConnection = false;
            if (!isLocalPvpBattle)
            {
                localPlayer = (NetworkPlayer)BattleField.Instance.handler.Logic.LocalPlayer;
            }

            Messenger<BattleNotification.NotifMessage>.Broadcast("BattleNotification", BattleNotification.NotifMessage.Fight);
            DragonFireSound.PlaySoundEvent(BattleField.Instance, "Play_PvP_Fight");

            // The listeners use the same names as the RPCs sent by SetWinner and SetSuddenDeath,
            // and StateEnd removes them so that later states don't react.
            Messenger.AddListener("SuddenDeathRPC", SuddenDeath);
            Messenger.AddListener("ConnectionLost", ConnectionLost);
            Messenger<int, bool>.AddListener("WinnerRPC", WinnerResults);
            TimeDriftUtils.RequestServerSyncTime();
        }

        public override void StateEnd()
        {
            Messenger.RemoveListener("SuddenDeathRPC", SuddenDeath);
            Messenger.RemoveListener("ConnectionLost", ConnectionLost);
            Messenger<int, bool>.RemoveListener("WinnerRPC", WinnerResults);
        }

        void ConnectionLost()
        {
            pvpLostConnection = true;
        }

        public override bool UnitsWaiting()
        {
            return false;
        }

        public override void Tick(float delta)
        {
            // switchStateTimer is checked before it is decremented, so SwitchState is requested
            // once the full timeout has elapsed.
            if (matchEnded)
            {
                if (switchStateTimer <= 0.0f)
                {
                    Logic.SwitchState(State.Finished);
                }
                switchStateTimer -= delta;
                return;
            }

            // Only one client judges a networked match, and the others wait for its buffered
            // WinnerRPC; after a lost connection or in a local battle this client decides on its
            // own.
            if (PhotonNetwork.isMasterClient || pvpLostConnection || isLocalPvpBattle)
            {
                UpdateGameEndState();
            }

            if (winnerTeam != null)
            {
                if (winnerTeam == Team.Both && winnerTeam != null)
                {
                    HandleDraw();
                }
                else
                {
                    if (perfectWin)
                    {
                        // The perfect flag is passed on as true only when the local team is the
                        // winner.
                        Online.Instance.battleManager.SetPerfectWin(Logic.LocalTeam == winnerTeam.GetValueOrDefault() && winnerTeam != null);
                    }

                    HandleVictoryDefat(winnerTeam.Value);
                }

                matchEnded = true;
            }
            // The first check uses >= against regular time and the second uses > against the
            // sudden-death limit; both broadcast the same countdown range.
            if (!matchTimeCountdown && Logic.gameTime >= PVPConfigs.PVPMatchTime - CountdownFrom)
            {
                matchTimeCountdown = true;
                Messenger<float, float>.Broadcast("BattleCountdown", CountdownFrom, CountdownTo);
            }
            if (!suddenDeathTimeCountdown && Logic.gameTime > PVPConfigs.PVPMaxMatchTimeWithSuddenDeath - CountdownFrom)
            {
                suddenDeathTimeCountdown = true;
                Messenger<float, float>.Broadcast("BattleCountdown", CountdownFrom, CountdownTo);
            }
        }

        /// <summary>
        /// A death ends the match at any time and is marked perfect; time-based results are checked
        /// only after the regular time or the sudden-death limit.
        /// </summary>
        private void UpdateGameEndState()
        {
            Player playerA = Logic.GetPlayerForTeam(Team.PlayerA);
            Player playerB = Logic.GetPlayerForTeam(Team.PlayerB);
            Team? newWinnerTeam = DeclareWinnerByDeath(playerA, playerB);

            if (newWinnerTeam != null)
            {
                SetWinner((int)newWinnerTeam, true);
                return;
            }

            // At the end of regular time, a lead in health-bar sections wins and equal sections
            // start sudden death. During sudden death, any lead ends the match, and equal sections
            // end in a draw only at PVPMaxMatchTimeWithSuddenDeath.
            if (!suddenDeath)
            {
                if (Logic.gameTime >= PVPConfigs.PVPMatchTime)
                {
                    newWinnerTeam = DeclareWinner(playerA, playerB, false);
                    if (newWinnerTeam == null)
                    {
                        SetSuddenDeath();
                    }
                    else
                    {
                        SetWinner((int)newWinnerTeam, false);
                    }
                }
            }
            else
            {
                if (Logic.gameTime >= PVPConfigs.PVPMaxMatchTimeWithSuddenDeath)
                {
                    newWinnerTeam = DeclareWinner(playerA, playerB, true);
                }
                else
                {
                    newWinnerTeam = DeclareWinner(playerA, playerB, false);
                }

                if (newWinnerTeam != null)
                {
                    SetWinner((int)newWinnerTeam, false);
                }
            }
        }

        /// <summary>
        /// PhotonTargets.AllBuffered also delivers to the sender, so the master sets its own winner
        /// through the listener, and the call is kept for players who join later.
        /// </summary>
        private void SetWinner(int winner, bool perfect)
        {
            if (isLocalPvpBattle || pvpLostConnection)
            {
                WinnerResults(winner, perfect);
            }
            else
            {
                localPlayer.photonView.RPC("WinnerRPC", PhotonTargets.AllBuffered, winner, perfect);
            }
        }

        private void SetSuddenDeath()
        {
            if (isLocalPvpBattle || pvpLostConnection)
            {
                SuddenDeath();
            }
            else
            {
                localPlayer.photonView.RPC("SuddenDeathRPC", PhotonTargets.AllBuffered);
            }
        }

        /// <summary>
        /// A missing player or hero counts as dead; A is checked first, so if both heroes fall on
        /// the same tick, PlayerB wins.
        /// </summary>
        private Team? DeclareWinnerByDeath(Player A, Player B)
        {
            Team? newWinner = null;
            if (A == null || A.Hero == null || A.Hero.HitPoints <= 0)
            {
                newWinner = Team.PlayerB;
            }
            else if (B == null || B.Hero == null || B.Hero.HitPoints <= 0)
            {
                newWinner = Team.PlayerA;
            }

            return VerifyPredictedResult(newWinner);
        }

        /// <summary>
        /// The higher activeHealthBarSection wins; equal sections give Team.Both only when
        /// canEndOnDraw is true and null otherwise.
        /// </summary>
        private Team? DeclareWinner(Player A, Player B, bool canEndOnDraw)
        {
            Team? newWinner = null;
            if (canEndOnDraw && A.Hero.activeHealthBarSection == B.Hero.activeHealthBarSection)
            {
                newWinner = Team.Both;
            }
            else if (A.Hero.activeHealthBarSection > B.Hero.activeHealthBarSection)
            {
                newWinner = Team.PlayerA;
            }
            else if (A.Hero.activeHealthBarSection < B.Hero.activeHealthBarSection)
            {
                newWinner = Team.PlayerB;
            }

            return VerifyPredictedResult(newWinner);
        }

        /// <summary>
        /// A networked result is returned only once the same candidate has been seen on an earlier
        /// call, so at least two calls are needed. If the opponent is a remote proxy, a message
        /// from it must also have arrived after the candidate was first seen. Lost connections,
        /// local battles and an unreachable remote skip this wait.
        /// </summary>
        private Team? VerifyPredictedResult(Team? result)
        {
            if (result == null)
            {
                return null;
            }

            if (pvpLostConnection || isLocalPvpBattle || PvPConnectionState.Instance.isRemoteUnreachable)
            {
                return result;
            }

            if (predictedResult.first != result || (predictedResult.first == null ^ result == null))
            {
                // A new or changed candidate restarts the wait from the current network time.
                predictedResult.first = result;
                predictedResult.second = NetworkTime.time;
                return null;
            }

            if (predictedResult.second != -1)
            {
                Player remotePlayer = Logic.OpponentPlayer;
                if (remotePlayer != null && remotePlayer.Hero != null)
                {
                    NetworkUnitHandler remoteHandler = remotePlayer.Hero.handler as NetworkUnitHandler;
                    // If the opponent's last message is older than the candidate, its state here
                    // may be out of date, so the result is held back until newer data arrives.
                    if (remoteHandler.GetLastMessageReceived() < predictedResult.second && remoteHandler.IsRemoteProxy())
                    {
                        return null;
                    }
                }
            }

            return result;
        }

        private void SuddenDeath()
        {
            suddenDeath = true;
            Messenger<BattleNotification.NotifMessage>.Broadcast("BattleNotification", BattleNotification.NotifMessage.SuddenDeath);
            DragonFireSound.PlaySoundEvent(BattleField.Instance, "Play_PvP_SuddenDeath");
        }

        private void WinnerResults(int winner, bool perfect)
        {
            // The winner arrives as an int through the RPC and is cast back to Team.
            winnerTeam = (Team)winner;
            perfectWin = perfect;
        }

        private void HandleVictoryDefat(Team victoryTeam)
        {
            if (victoryTeam == Logic.LocalTeam)
            {
                Messenger<BattleNotification.NotifMessage>.Broadcast("BattleNotification", BattleNotification.NotifMessage.Victory);
                DragonFireSound.PlaySoundEvent(BattleField.Instance, "Play_PvP_Match_Victory");
            }
            else
            {
                Messenger<BattleNotification.NotifMessage>.Broadcast("BattleNotification", BattleNotification.NotifMessage.Defeat);
                DragonFireSound.PlaySoundEvent(BattleField.Instance, "Play_PvP_Match_Defeat");
            }

            // Tick counts this timeout down before switching to State.Finished.
            switchStateTimer = PVPConfigs.PVPBattleFinishedTimeOut;
            // The last argument is false here and true in HandleDraw.
            Logic.SetResults(new BattleResults(victoryTeam, Logic.LocalTeam, Logic.Level, Logic.GetPlayerForTeam(victoryTeam).Name, false));
        }

        private void HandleDraw()
        {
            Messenger<BattleNotification.NotifMessage>.Broadcast("BattleNotification", BattleNotification.NotifMessage.Draw);
            DragonFireSound.PlaySoundEvent(BattleField.Instance, "Play_PvP_Match_Draw");

            switchStateTimer = PVPConfigs.PVPBattleFinishedTimeOut;
            // A draw records the local team as both the first and second team argument and passes
            // true as the last argument.
            Logic.SetResults(new BattleResults(Logic.LocalTeam, Logic.LocalTeam, Logic.Level, Logic.GetPlayerForTeam(Logic.LocalTeam).name, true));
        }
    }

    /// <summary>
    /// After the base finished-state UI, it pushes "BattleResultPopup" onto the loaded
    /// BattleMenuState.
    /// </summary>
    public class PVPGameStateFinished : GameStateFinished
    {
        public PVPGameStateFinished(BattleLogic logic)
            : base(logic)
        {
        }

        protected override void NextUI()
        {
            base.NextUI();

            BattleMenuState battleMenuState = MenuManager.instance.GetLoadedMenuState<BattleMenuState>();
            battleMenuState.PushChild("BattleResultPopup");
        }
    }
}
