/*
 * Pause menu for a running battle. Resume releases the user-control pause on the battle handler
 * and pops the popup. Retry and exit first open a localized yes/no confirmation popup whose second
 * button runs the private Retry or Exit action. Both actions attach a marker component to the
 * battle field object, and that marker posts its sound in OnDestroy, so the cue plays when the
 * scene load destroys the object. Exit also records session time, logs tracking events, restores
 * the time scale and loads the main menu.
 */
namespace PrivoTro.DragonFire
{
    public class PausePopup : Popup
    {

        /// <summary>
        /// Does no activation work and does not call the base OnActivate.
        /// </summary>
        public override void OnActivate(object data)
        {
        }

        public void OnResumeClick()
        {
            // Lifts the pause held at the user-control level, so the battle runs again before the
            // popup is popped.
            SingletonMonoBehaviour<BattleField>.Instance.handler.Resume(BattleHandler.PausePriorityLevel.UserControl);
            Close();
        }

        public void OnRetryClick()
        {
            UserConfirmationPopup.Confirmation data = new UserConfirmationPopup.Confirmation();
            data.Title = LocalizationManager.Instance.GetText("DF_RT_BATTLE_TITLE", false);
            data.Message = LocalizationManager.Instance.GetText("DF_RT_DESCRIPTION", false);
            data.ButtonTwoName = LocalizationManager.Instance.GetText("DF_EC_YES", false);
            data.ButtonOneName = LocalizationManager.Instance.GetText("DF_EC_NO", false);
            // The second button is the "yes" choice and runs Retry; the first button only
            // dismisses.
            data.ButtonTwoClickAction = Retry;
            // The exit confirmation below does not set this flag; it is set only for retry.
            data.DisablePopButtonTwo = true;
            data.SoundButton2 = "Play_Pause_Retry_Yes";
            data.SoundButton1 = "Play_Pause_Retry_No";
            UIUtils.ShowUserConfirmationPopup(data);
        }

        void Retry()
        {
            // Marker component whose OnDestroy posts the retry sound, so the cue fires when the
            // reload tears down the battle field object; GetOrAddComponent keeps it to one
            // marker.
            SingletonMonoBehaviour<BattleField>.Instance.gameObject.GetOrAddComponent<PausePopupOnRetry>();
            // Stores the elapsed battle time in the session data before the level is reloaded.
            OnDemandSingletonMonoBehaviour<GameManagers>.Instance.sessionData.RetrySingleLevel(SingletonMonoBehaviour<BattleField>.Instance.handler.Logic.gameTime);
            // Resumes only when LoadBattleLevel reports success; on failure the battle stays
            // paused.
            if (LevelLoader.LoadBattleLevel(LevelLoader.LevelName, null))
            {
                SingletonMonoBehaviour<BattleField>.Instance.handler.Resume(BattleHandler.PausePriorityLevel.UserControl);
            }
        }

        public void OnExitClick()
        {
            UserConfirmationPopup.Confirmation data = new UserConfirmationPopup.Confirmation();
            data.Title = LocalizationManager.Instance.GetText("DF_EC_BATTLE_TITLE", false);
            data.Message = LocalizationManager.Instance.GetText("DF_EC_DESCRIPTION", false);
            data.ButtonTwoName = LocalizationManager.Instance.GetText("DF_EC_YES", false);
            data.ButtonOneName = LocalizationManager.Instance.GetText("DF_EC_NO", false);
            data.ButtonTwoClickAction = Exit;
            data.SoundButton2 = "Play_Pause_Exit_Yes";
            data.SoundButton1 = "Play_Pause_Exit_No";
            UIUtils.ShowUserConfirmationPopup(data);
        }

        void Exit()
        {
            SingletonMonoBehaviour<BattleField>.Instance.gameObject.GetOrAddComponent<PausePopupOnExit>();
            // Closes the level in the session data with the current battle time, then logs the
            // abandon.
            OnDemandSingletonMonoBehaviour<GameManagers>.Instance.sessionData.FinishSingleLevel(SingletonMonoBehaviour<BattleField>.Instance.handler.Logic.gameTime);
            OnDemandSingletonMonoBehaviour<EventTrackingManager>.Instance.LogLevelAbandon();
            // The detailed level-finish event is sent only in single-player mode.
            if (ClientMetaGame.MetaPlayer.activeBattleData.gameMode == GameMode.SinglePlayer)
            {
                LevelConfig levelConfig = SingletonMonoBehaviour<BattleField>.Instance.handler.Logic.Level.Config;
                var maxStageLevel = 15;
                // Clamps the stored stage to 0..15 and adds one, so the reported stage is 1..16. A
                // stored 20 reports 16, and a stored 0 reports 1.
                var stage = UnityEngine.Mathf.Clamp(ClientMetaGame.MetaPlayer.levelData[levelConfig.IntId].stage, 0, maxStageLevel) + 1;// Start at 1
                OnDemandSingletonMonoBehaviour<EventTrackingManager>.Instance.LogPlayerLevelFinishEvent(LevelLoader.gameSettings.activeEpisodeNumber, LevelLoader.gameSettings.activeLevelNumber, stage, ClientMetaGame.MetaPlayer.GetEpisodeStarLevel(levelConfig.IntId), true, false, (int)OnDemandSingletonMonoBehaviour<GameManagers>.Instance.sessionData.singleLevelLatestDuration, (int)OnDemandSingletonMonoBehaviour<GameManagers>.Instance.sessionData.singleLevelTotalDuration, ClientMetaGame.MetaPlayer.levelData[levelConfig.IntId].levelPlayAttemptCount, levelConfig.GetDifficultyForStickerAmount(ClientMetaGame.MetaPlayer.GetEpisodeStarLevel(levelConfig.IntId), ClientMetaGame.MetaPlayer.GetDeckStickerAmount()), ClientMetaGame.MetaPlayer.Deck, ClientMetaGame.MetaPlayer.activeBattleData.fps, SingletonMonoBehaviour<BattleField>.Instance.handler.Logic.LocalPlayer.Hero.HitPoints);
            }
            SingletonMonoBehaviour<BattleField>.Instance.handler.Logic.SwitchState(GameState.State.Paused);
            // Unity's time scale is global and survives scene loads, so it is reset to 1 before
            // the menu loads.
            UnityEngine.Time.timeScale = 1f;
            LevelLoader.LoadMainMenu(true);
            Pop();
        }

        void CloseExit()
        {

        }

        /// <summary>
        /// Pops the popup and changes no battle state.
        /// </summary>
        public void Close()
        {
            Pop();
        }

        /// <summary>
        /// The back key acts as Resume.
        /// </summary>
        public override void OnBackKeyPressed()
        {
            //Continue
            OnResumeClick();
        }

        /// <summary>
        /// Carries no data; its only role is the sound posted when its GameObject is destroyed.
        /// </summary>
        public class PausePopupOnExit : UnityEngine.MonoBehaviour
        {
            void OnDestroy()
            {
                DragonFireSound.PostEvent("Exit_Battle");
            }
        }

        public class PausePopupOnRetry : UnityEngine.MonoBehaviour
        {
            void OnDestroy()
            {
                DragonFireSound.PostEvent("Retry_Battle");
            }
        }
    }
}
