/*
 * Login form popup: it fills the fields from saved preferences, requests authentication with the
 * entered values and reports the outcome in the title text. Closing it while no login is stored
 * hands control back to loginHandler to show its login popup again.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

namespace PrivoTro.DragonFire
{
    public class LoginInfoPopup : MonoBehaviour
    {
        public InputField emailText;
        public InputField passwordText;
        public Text titleText;

        public VallaraLoginHandler loginHandler;

        void OnEnable()
        {
            emailText.text = PlayerPrefs.GetString("Online_VallaraEmail");
            passwordText.text = PlayerPrefs.GetString("Online_VallaraPassword");
            titleText.text = "Login with UPlay account";
        }

        /// <summary>
        /// The popup hides first; while HasLogin is still false, loginHandler.ShowLoginPopup is
        /// called so the user comes back to the login choice.
        /// </summary>
        void ClosePopup()
        {
            gameObject.SetActive(false);

            if (!VallaraLogin.HasLogin()) {
                loginHandler.ShowLoginPopup();
            }
        }

        public void OnClosePressed()
        {
            ClosePopup();
        }

        public void OnLoginPressed()
        {
            // The current session is logged out and the service client reinitialized before the
            // request; the result comes later in OnAuthenticationReceived, while the title shows
            // whether the request could start.
            VallaraLogin.IsCredentialsRequired = true;
            OnDemandSingletonMonoBehaviour<Online>.Instance.vallaraServiceClient.Init();
            OnDemandSingletonMonoBehaviour<Online>.Instance.onlineSession.LogoutVallara();
            if (OnDemandSingletonMonoBehaviour<Online>.Instance.vallaraServiceClient.RequestAuthentication(OnAuthenticationReceived, emailText.text, passwordText.text) == OnlineError.ErrorNoConnection) {
                titleText.text = LocalizationManager.Instance.GetText("No network connection");
            }
            else {
                titleText.text = "Connecting...";
            }
        }

        public void OnAuthenticationReceived(VallaraLogin.LoginResult result, string userId, string userName, string authenticationTicket)
        {
            // Only a successful login stores the entered credentials on the session login and
            // closes the popup; InvalidAccount asks for a retry, and every other result is shown
            // as a missing connection.
            if (result == VallaraLogin.LoginResult.Successful) {
                OnDemandSingletonMonoBehaviour<Online>.Instance.onlineSession.vallaraLogin.SetUPlayLogin(emailText.text, passwordText.text);
                ClosePopup();
            }
            else if (result == VallaraLogin.LoginResult.InvalidAccount) {
                titleText.text = "Invalid account. Try again.";
            }
            else {
                titleText.text = "No Internet Connection";
            }
        }

        /// <summary>
        /// Both account buttons open an external web page in the browser and leave the popup as it
        /// is.
        /// </summary>
        public void OnCreateAccountButtonPressed()
        {
            Application.OpenURL("https://uplayconnect.vallara.com/Default/CreateAccount?appId=YOUR_APP_ID&genomeId=YOUR_GENOME_ID&lang=en-US&nextURL=http://www.vallara.com");
        }

        public void OnRecoverPasswordButtonPressed()
        {
            Application.OpenURL("https://uplayconnect.vallara.com/Default/ForgotPassword?appId=YOUR_APP_ID&genomeId=YOUR_GENOME_ID&lang=en-US&nextURL=http://www.vallara.com");
        }
    }
}
