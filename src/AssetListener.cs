/*
 * Drives the startup screen once the logo animation ends: each frame it starts social login, feeds
 * StartUpManager state progress into the texts and slider, and, once all states are done and game
 * managers are loaded with no menu transition running, broadcasts StartGameDisclamer and stops
 * updating. Messenger events set its flags: LogoAnimationEnd enables updates, GameManagersLoaded
 * marks managers ready, and ConfigsLoaded starts a timed wait for a still-pending login, after
 * which the login UI shows its error texts. Regaining focus after SetRetryLoginOnFocus restarts
 * the online session.
 */
using UnityEngine;
using System;
using PrivoTro.DragonFire;
using UnityEngine.UI;

namespace PrivoTro.DragonFire
{
    public class AssetListener : MonoBehaviour
    {

        public DragonFireText progressIndicatorText;
        public DragonFireText loadingIndicatorText;
        public Slider progressSlider;
        public FirstPartyLoginUI firstPartyLogin;

        private bool firstPartyLoginFailed = false;
        private bool firstPartyLoginStarted = false;
        private bool firstPartyLoginCompleted = false;
        private bool waitingForFirstPartyLogin = false;
        /// <summary>
        /// Whole seconds of Time.time when ConfigsLoaded arrived while login was still pending;
        /// Update measures the timeout from it.
        /// </summary>
        private UInt32 firstPartyTimeStamp;
        public bool gameManagersLoaded;
        private bool logoAnimated;
        private bool retryLoginOnFocus = false;
        private bool showStartGameDisclamer = false;

        void Awake()
        {
            Messenger.AddListener("LogoAnimationEnd", LogoAnimationEnd);
            Messenger.AddListener("GameManagersLoaded", SetGameManagersLoaded);
            Messenger.AddListener("ConfigsLoaded", OnConfigsLoaded);
			ConfigLoader.ClearConfigs();
            // Init hides the notification UI and sets its default texts before any Show call from
            // Update or the login callback.
            firstPartyLogin.Init();
            firstPartyLoginFailed = false;
            if (AutoBuilderVersion.UseFirstPartyGameLogin)
            {
                Online.Instance.onlineSession.vallaraLogin.SetGooglePlayGamesLogin();
            }
        }

        public void Start()
        {
            progressIndicatorText.SetActive(false);
            loadingIndicatorText.SetActive(false);
            progressSlider.gameObject.SetActive(false);
        }

        void OnDestroy()
        {
        }

        void OnApplicationFocus(bool focus)
        {
            // The flag is cleared first, so only the first focus gain after SetRetryLoginOnFocus
            // resets and restarts the session.
            if (focus && retryLoginOnFocus)
            {
                retryLoginOnFocus = false;
                Online.Instance.onlineSession.ResetGameSession();
                Online.Instance.onlineSession.StartSession();

                firstPartyLogin.Show(false);
            }
        }

        void OnApplicationPause(bool pause)
        {
            if (!pause)
            {
                StoragePermission.OnResume();
            }
        }
        void LogoAnimationEnd()
        {
            logoAnimated = true;
            StartUpManager.Instance.ShowLegel();
            // The listener removes itself, so ShowLegel runs only once even if the message is
            // broadcast again.
            Messenger.RemoveListener("LogoAnimationEnd", LogoAnimationEnd);
        }

        void Update()
        {
            // Nothing runs until the logo has finished, and after StartGameDisclamer is broadcast
            // every later frame returns here, which also stops the login timeout check.
            if (!logoAnimated || showStartGameDisclamer) return;

            UpdateFirstPartyLogin();



            if (!StartUpManager.Instance.AllStatesCompleted())
            {
                StartUpManager.Instance.UpdateStateStatus(progressIndicatorText, loadingIndicatorText, progressSlider);
            }
            else if (gameManagersLoaded && !MenuManager.IsDoingTransition(false))
            {
                // TRIGGER: OnStartGameDisclamer Show disclamer
                Messenger.Broadcast("StartGameDisclamer");
                showStartGameDisclamer = true;

                Messenger.RemoveListener("GameManagersLoaded", SetGameManagersLoaded);
            }

            // The slider is shown only while StartUpManager reports an asset download.
            progressSlider.gameObject.SetActive(StartUpManager.Instance.isDownloadingAssets);

            if (waitingForFirstPartyLogin)
            {
                // Both values are truncated to whole seconds; for example a stamp of 12 and
                // Time.time of 23.4 give 11, which is over 10, so the error texts are shown once
                // and the wait ends.
                UInt32 timeElapsed = (uint)Time.time - firstPartyTimeStamp;
                if (timeElapsed > 10)
                {
                    firstPartyLogin.Show(true, true);
                    waitingForFirstPartyLogin = false;
                }
            }
        }

        public void ChangeAssetBundle()
        {
            StartUpManager.Instance.ChangeAssetBundle();
        }

        void SetGameManagersLoaded()
        {
            gameManagersLoaded = true;
        }

        public void SetRetryLoginOnFocus()
        {
            retryLoginOnFocus = true;
            firstPartyLogin.Show(true);
        }

        private void UpdateFirstPartyLogin()
        {
            // Hide first party login notification UI if login happened after failure
            if (firstPartyLoginFailed && Social.localUser.authenticated)
            {
                firstPartyLoginFailed = false;

                firstPartyLogin.Show(false);
            }

            // Authentication is requested once, and not while maintenance is ongoing, so it is
            // retried on later frames until maintenance ends.
            if (!firstPartyLoginStarted && !StartUpManager.Instance.isMaintenanceOnGoing)
            {
                firstPartyLoginStarted = true;

                if (AutoBuilderVersion.EnableCheats)
                {
                    // With cheats enabled, a nonzero DISABLE_GAME_CENTER pref skips Authenticate,
                    // so ProcessAuthentication never runs and the login is never marked completed.
                    if (PlayerPrefs.GetInt("DISABLE_GAME_CENTER", 0) == 0)
                    {
                        Social.localUser.Authenticate(ProcessAuthentication);
                    }
                }
                else
                {
                    Social.localUser.Authenticate(ProcessAuthentication);
                }

                if (!AutoBuilderVersion.UseFirstPartyGameLogin)
                {
                    firstPartyLogin.Show(false);
                }
            }
        }

        private void ProcessAuthentication(bool success)
        {
            // With cheats on, a nonzero BREAK_GAME_CENTER pref discards the result, leaving every
            // flag as if the login were still pending.
            if ((AutoBuilderVersion.EnableCheats) && PlayerPrefs.GetInt("BREAK_GAME_CENTER", 0) != 0)
            {
                return;
            }

            firstPartyLoginCompleted = true;
            waitingForFirstPartyLogin = false;
            if (success)
            {
                MultiplayerConnector.username = Social.localUser.userName;

                if (AutoBuilderVersion.UseFirstPartyGameLogin)
                {
                    firstPartyLogin.Show(false);
                }
            }
            else
            {
                // Show notification message for auth game receiving if account is needed
                if (AutoBuilderVersion.UseFirstPartyGameLogin)
                {
                    // Marking the failure lets UpdateFirstPartyLogin hide the notification again
                    // if the user later becomes authenticated.
                    firstPartyLogin.Show(true);
                    firstPartyLoginFailed = true;
                }
            }

            Debug.Log("Username of local player: " + MultiplayerConnector.username);
        }

        void OnConfigsLoaded()
        {
            
            Messenger.RemoveListener("ConfigsLoaded", OnConfigsLoaded);
            
            // The timeout is armed only when login was requested but no result has arrived yet; an
            // earlier result leaves it off.
            if (firstPartyLoginStarted && !firstPartyLoginCompleted)
            {
                waitingForFirstPartyLogin = true;
                firstPartyTimeStamp = (uint)Time.time;
            }
        }

    }
}
