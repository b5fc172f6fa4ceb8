using System;
using UnityEngine;

namespace PrivoTro.DragonFire
{
    /// <summary>
    /// First phase of every battle. It loads the level, lets the handler set up the players once
    /// the handler is ready, gives each locally controlled player its hero, then starts the game
    /// clock and moves on to NextState.
    /// </summary>
    public class GameStateStarting : GameState
    {
        protected bool setupCalled;
        private bool playersPrepared;

        public GameStateStarting(BattleLogic logic) : base(logic)
        {
        }

        public override State CurrentState
        {
            get { return State.Starting; }
        }

        /// <summary>
        /// Scroll levels bring their boss in later, so they start without a hero for team B.
        /// </summary>
        protected virtual bool CreateHeroForPlayerB
        {
            get { return true; }
        }

        public override void StateStart()
        {
            setupCalled = false;
            playersPrepared = false;

            if (Logic.Level != null)
            {
                BattleField.Instance.LoadLevel(Logic.Level);
            }
        }

        public override void StateEnd()
        {
        }

        public override bool UnitsWaiting()
        {
            return false;
        }

        public override void Tick(float delta)
        {
            if (!setupCalled)
            {
                BattleHandler handler = BattleField.Instance.handler;
                if (!handler.ReadyToSetup())
                {
                    return;
                }

                setupCalled = true;
                try
                {
                    handler.Setup();
                }
                catch (Exception e)
                {
                    Debug.LogError("Battle setup failed: " + e);
                    HandleBattleStartError();
                    return;
                }
            }

            if (!playersPrepared)
            {
                if (!StateReady())
                {
                    return;
                }

                PreparePlayers();
                playersPrepared = true;
            }

            if (ProceedToStart())
            {
                Logic.StartGame();
                OnlineStartBattle();
                Logic.SwitchState(NextState());
            }
        }

        /// <summary>
        /// Heroes of remote players are made on their own device and arrive over the network.
        /// </summary>
        private void PreparePlayers()
        {
            foreach (Player player in Logic.players.Values)
            {
                if (player.IsRemoteProxy() || (player.Team == Team.PlayerB && !CreateHeroForPlayerB))
                {
                    continue;
                }

                player.PrepareForLevel();
            }
        }

        /// <summary>
        /// True once setup has run and both players are registered.
        /// </summary>
        protected virtual bool StateReady()
        {
            return setupCalled && Logic.players.Count == 2;
        }

        /// <summary>
        /// True once the players have their heroes.
        /// </summary>
        protected virtual bool ProceedToStart()
        {
            return playersPrepared;
        }

        protected virtual State NextState()
        {
            return State.Battle;
        }

        /// <summary>
        /// Tells the backend that the battle has begun.
        /// </summary>
        protected virtual void OnlineStartBattle()
        {
            OnDemandSingletonMonoBehaviour<Online>.Instance.battleManager.StartBattle();
        }

        /// <summary>
        /// A battle that cannot be set up tells the player so; closing the message leaves the
        /// battle.
        /// </summary>
        protected virtual void HandleBattleStartError()
        {
            var config = new ErrorScenePopup.ErrorConfig
            {
                type = ErrorScenePopup.ErrorPopupType.ConnectionError,
                closeButton = false,
                title = LocalizationManager.Instance.GetText("DF_BASE_ERROR_ATTENTION_TITLE"),
                description = LocalizationManager.Instance.GetText("DF_BASE_ERROR_UNABLE_TO_CONNECT"),
                OKButtonName = LocalizationManager.Instance.GetText("DF_BASE_ERROR_OK"),
                OKButtonClickAction = CloseErrorMessage
            };
            UIUtils.ShowErrorPopup(config);
        }

        protected virtual void CloseErrorMessage(ErrorScenePopup popup)
        {
            LevelLoader.LoadScene("MapScene");
        }
    }
}
