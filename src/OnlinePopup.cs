/*
 * Online account popup: it shows either the logged-in group or the login choices, lets
 * cheat-enabled builds pick a server sandbox from a dropdown, and starts platform or form-based
 * login. Every close writes the dropdown selection to the sandbox configuration. It also runs a
 * progress reset that chains an application configuration request, a login check and a POST to the
 * session service, while local preferences are cleared at once.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

namespace PrivoTro.DragonFire
{
    public class OnlinePopup : MonoBehaviour
    {
        public Dropdown serverList;
        public LoginInfoPopup loginPopup;
        public GameObject onlineGroup;
        public GameObject loginGroup;
        public GameObject closeButton;
        public GameObject gameCenterButton;
        public GameObject googlePlayGamesButton;
        public GameObject manageProfileButton;
        public Text serverName;

        private VallaraLogin vallaraLogin = new VallaraLogin();

        void Awake()
        {
            UpdateServerName();
        }

        void Start()
        {
            serverList.options.Clear();
            foreach (var rdv in OnlineConstants.RDVSandboxConfig)
            {
                serverList.options.Add(new Dropdown.OptionData(rdv.name));
            }
            serverList.gameObject.SetActive(AutoBuilderVersion.CanChooseGameServer);
            // Caption and value are both set to the active sandbox index, which must lie within
            // the options list built above.
            serverList.captionText.text = serverList.options[Ubiservices.GetSandboxConfigurationIndex()].text;
            serverList.value = Ubiservices.GetSandboxConfigurationIndex();
        }

        void OnEnable()
        {
            UpdateButtons();
        }

        public void UpdateServerName()
        {
            if (AutoBuilderVersion.EnableCheats) {
                serverName.text = Ubiservices.GetActiveSandboxConfiguration().name;
            }
            else {
                serverName.text = string.Empty;
            }
        }

        public void UpdateButtons()
        {
            // loginSet is always true, so the close button shows in the editor or whenever a login
            // is present.
            bool loginSet = true;
            bool loginPresent = VallaraLogin.HasLogin();
            onlineGroup.SetActive(loginPresent);
            loginGroup.SetActive(!loginPresent);
            manageProfileButton.SetActive(loginPresent && VallaraLogin.GetLoginType() == VallaraLoginType.LoginEditor);
            closeButton.SetActive(Application.isEditor || loginPresent == loginSet);
            // Platform login buttons are only updated while no login is present: one for iPhone
            // builds, one for Android builds.
            if (!loginPresent) {
                gameCenterButton.SetActive(Application.platform == RuntimePlatform.IPhonePlayer);
                googlePlayGamesButton.SetActive(Application.platform == RuntimePlatform.Android);
            }
        }

        void ClosePopup()
        {
            // Every close path, including the login buttons below, commits the dropdown choice
            // before hiding.
            Ubiservices.SetSandboxConfiguration(serverList.value);
            gameObject.SetActive(false);
        }

        public void OnGameCenterLoginPressed()
        {
            VallaraLogin.IsCredentialsRequired = true;
            OnDemandSingletonMonoBehaviour<Online>.Instance.onlineSession.vallaraLogin.SetGameCenterLogin();
            ClosePopup();
        }

        public void OnGooglePlayGamesLoginPressed()
        {
            VallaraLogin.IsCredentialsRequired = true;
            OnDemandSingletonMonoBehaviour<Online>.Instance.onlineSession.vallaraLogin.SetGooglePlayGamesLogin();
            ClosePopup();
        }

        public void OnMobileLoginPressed()
        {
        }

        public void OnCloseButtonPressed()
        {
            ClosePopup();
        }

        public void OnLoginButtonPressed()
        {
            ClosePopup();
            loginPopup.gameObject.SetActive(true);
        }

        public void OnLogoutPressed()
        {
            OnDemandSingletonMonoBehaviour<Online>.Instance.onlineSession.LogoutVallara();
            UpdateButtons();
        }

        public void OnResetProgressPressed()
        {
            // The local keys and CheatSceneHandler.ProgressReset run right away, even if this
            // request fails to start; the server reset goes on in OnConfigurationReceivedDelegate
            // and OnLoginCompleted.
            if (OnDemandSingletonMonoBehaviour<Online>.Instance.vallaraServiceClient.RequestApplicationConfiguration(OnConfigurationReceivedDelegate) != OnlineError.ErrorNone) {
                Debug.Log("Progress reset failed - Connection error");
            }

            PlayerPrefs.DeleteKey("DownloadedAssetBundles");
            PlayerPrefs.DeleteKey("RequiredAssetBundles");
            PlayerPrefs.DeleteKey("OffersShownCount");

            PlayerPrefs.DeleteKey("IsLegalTermsAccepted");
            PlayerPrefs.DeleteKey("DisclaimerShown");

            CheatSceneHandler.ProgressReset();
        }

        public void OnConfigurationReceivedDelegate(OnlineError error) {
            if (error == OnlineError.ErrorNone) {
                // After the configuration arrives, the login is checked before the reset request,
                // since that request carries the authentication ticket.
                vallaraLogin.CheckLogin(OnLoginCompleted);
            }
            else {
                Debug.Log("Progress reset failed - Connection error");
            }
        }

        public void OnLoginCompleted(VallaraLogin.LoginResult result) {
            if (result == VallaraLogin.LoginResult.Successful) {

                string url = Ubiservices.GetServiceURL("session") + "/cheat/reset";

                const string jsonString = "{}";
                // UnityWebRequest.Post with a string body sends form-encoded data, so the upload
                // handler is replaced with the raw ASCII bytes of {} marked as JSON.
                UnityWebRequest w = UnityWebRequest.Post(url, jsonString);
                byte[] myData = System.Text.Encoding.ASCII.GetBytes(jsonString);
                UploadHandlerRaw uh = new UploadHandlerRaw(myData);
                uh.contentType = "application/json";
                w.uploadHandler = uh;
                w.SetRequestHeader("Vallara-AppId", "YOUR_APP_ID");
                w.SetRequestHeader("Authorization", "Vallara_v1 t=" + OnDemandSingletonMonoBehaviour<Online>.Instance.vallaraAuthentication.GetAuthenticationTicket());

                OnDemandSingletonMonoBehaviour<Online>.Instance.request.RunWebRequest(w, OnWebRequestResponse);
                // The card pack recovery and achievement resets run as soon as the request is
                // queued, without waiting for its response.
                CardPackRecovery.Reset();
                OnDemandSingletonMonoBehaviour<GameStatsManager>.Instance.GameStats.ResetAllAchievements();
            }
            else {
                Debug.Log("Progress reset failed - Login error");
            }
        }

        public void OnWebRequestResponse(UnityWebRequest webrequest, object requestData)
        {
            if (OnlineRequestManager.GetErrorFromResponse(webrequest) == OnlineError.ErrorNone) {
                Debug.Log("Progress reset");
            }
            else {
                Debug.Log("Progress reset failed - Connection error");
            }

            // The authentication ticket is cleared after the response whether or not the reset
            // succeeded.
            OnDemandSingletonMonoBehaviour<Online>.Instance.vallaraAuthentication.SetAuthenticationTicket(string.Empty);
        }

        /// <summary>
        /// A new server choice is applied at once and the service client reinitialized before the
        /// label is refreshed.
        /// </summary>
        public void OnServerListChanged()
        {
            Ubiservices.SetSandboxConfiguration(serverList.value);
            OnDemandSingletonMonoBehaviour<Online>.Instance.vallaraServiceClient.Init();
            UpdateServerName();
        }

        public void OnManageAccountPressed()
        {
            Application.OpenURL("https://club.ubisoft.com/en-EN/dashboard");
        }
    }
}
