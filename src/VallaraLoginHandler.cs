using UnityEngine;

namespace PrivoTro.DragonFire
{
    /// <summary>
    /// Shows the online login popup when needed and maps each login failure result to an error
    /// popup with its follow-up action.
    /// </summary>
    public class VallaraLoginHandler : MonoBehaviour
    {
    
        public OnlinePopup onlinePopup;

        public void Start()
        {
            Messenger.AddListener("ASSET_BUNDLES_READY", OnAssetBundlesReady);
            Messenger<VallaraLogin.LoginResult>.AddListener("OnlineLoginFailed", OnOnlineLoginFailed);
            onlinePopup.UpdateServerName();
        }

        void OnAssetBundlesReady()
        {
            Messenger.RemoveListener("ASSET_BUNDLES_READY", OnAssetBundlesReady);
            // Without first-party login and with no stored login, the login popup opens as soon as
            // bundles are ready.
            if (!AutoBuilderVersion.UseFirstPartyGameLogin)
            {
                if (!VallaraLogin.HasLogin())
                {
                    OnOnlineButtonPressed();
                }
            }
        }

        public void OnOnlineButtonPressed()
        {
            ShowLoginPopup();
        }

        public void ShowLoginPopup()
        {
            onlinePopup.gameObject.SetActive(true);
        }

        void OnOnlineLoginFailed(VallaraLogin.LoginResult result)
        {
            // The session is reset before any popup, so each retry action starts a fresh session.
            Online.Instance.onlineSession.ResetGameSession();
            if (result == VallaraLogin.LoginResult.GeoBlocked)
            {
                // Error if region is prohibited and Google Play is not available
                UIUtils.ShowErrorPopup(ErrorScenePopup.GetConnectionErrorConfig("DF_ONLINE_ERR_GEOBLOCK", false, "DF_SPLASH_OK",
                    CloseMessage));
            }
            else if (result == VallaraLogin.LoginResult.GameNotAvailable)
            {
                // Error if title is currently not available to use for some reason and Google Play is not available 
                UIUtils.ShowErrorPopup(ErrorScenePopup.GetConnectionErrorConfig("DF_ONLINE_ERR_GAME_DISABLED", false, "DF_SPLASH_OK",
                    RetryLogin));
            }
            else if (result == VallaraLogin.LoginResult.InvalidAccount)
            {
                // Once game managers are loaded, the game service login prompt is shown instead of
                // the startup error.
                if (InGame)
                {
                    ShowLoginToGameService();
                }
                else
                {
                    // Error if login fails from 404 to 500 etc and Google Play is not available
                    UIUtils.ShowErrorPopup(ErrorScenePopup.GetConnectionErrorConfig("DF_ONLINE_INVALID_ACCOUNT", false, "DF_SPLASH_RETRY",
                        ShowLoginWindows));
                }
            }
            else if (result == VallaraLogin.LoginResult.NoConnection)
            {                
                UIUtils.ShowErrorPopup(ErrorScenePopup.GetConnectionErrorConfig("DF_ONLINE_ERR_NO_NETWORK_CONNECTION", false, "DF_SPLASH_RETRY",
                    RetryLogin));
            }
            else if (result == VallaraLogin.LoginResult.ParentalControl)
            {
                // Error if Google Play is not installed or has been disabled, send user into Google Play to enable or install it (if located in Allowed region)
                UIUtils.ShowErrorPopup(ErrorScenePopup.GetConnectionErrorConfig("DF_ONLINE_GOOGLE_PLAY_DISABLED", false, "DF_SPLASH_OK",
                    RetryLogin));
            }
            else if (result == VallaraLogin.LoginResult.LoginNotAvailable)
            {
                if (InGame)
                {
                    ShowLoginToGameService();
                }
                else
                {
                    // Error if Google Play is not installed or has been disabled, and user is NOT located in allowed region, "Ok" button needed
                    UIUtils.ShowErrorPopup(ErrorScenePopup.GetConnectionErrorConfig("DF_ONLINE_GOOGLE_PLAY_NOT_AVAILABLE", false, "DF_SPLASH_OK",
                        ShowLoginWindows));
                }
            }
        }

        /// <summary>
        /// True only when GameManagers.Loaded is true.
        /// </summary>
        public bool InGame
        {
            get
            {
                bool inGame = true;
                return GameManagers.Loaded == inGame;
            }
        }

        public void CloseMessage(ErrorScenePopup popup)
        {
            popup.Pop();
        }

        public void RetryLogin(ErrorScenePopup popup)
        {
            popup.Pop();
            Online.Instance.onlineSession.ResetGameSession();
            Online.Instance.onlineSession.StartSession();
        }

        public void ShowLoginWindows(ErrorScenePopup popup)
        {
            popup.Pop();
            // Marks a retry on the next app focus if an AssetListener is present; otherwise only
            // the popup closes.
            AssetListener firstPartyLoginThings = FindObjectOfType<AssetListener>();
            if (firstPartyLoginThings != null)
            {
                firstPartyLoginThings.SetRetryLoginOnFocus();
            }
        }

        public void ShowLoginToGameService()
        {
            string key;
            key = "DF_POPUP_LOGIN_GOOGLE_PLAY";

            UIUtils.ShowErrorPopup(ErrorScenePopup.GetConnectionErrorConfig(key, false, "DF_SPLASH_RETRY", ResumeLogin));
        }

        public void ResumeLogin(ErrorScenePopup popup)
        {
            popup.Pop();
            Online.Instance.onlineSession.RetryLogin();
        }
    }
}
