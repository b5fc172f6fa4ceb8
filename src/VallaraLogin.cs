/*
 * Logs in to the Vallara service through one of four persisted methods (editor email and password,
 * Game Center, Google Play Games or Vallara Mobile), with the choice kept in PlayerPrefs. The
 * first instance created subscribes its handlers to the platform event managers; a static flag
 * keeps later instances from subscribing. Login stores the caller's callback in a static field and
 * starts the platform step. The platform events then either report a mapped LoginResult at once or
 * ask the service client for authentication, whose reply reaches OnAuthenticationReceivedDelegate.
 * That method stores the ticket in the shared authentication object, updates OnlineConfiguration
 * and the user name, and then invokes the stored callback.
 */
using UnityEngine;
using System.Collections.Generic;

namespace PrivoTro.DragonFire
{
	public class VallaraLogin
	{
        /// <summary>
        /// These PlayerPrefs keys keep the editor credentials and the chosen login type across
        /// runs; Logout clears all three.
        /// </summary>
        public const string SettingsVallaraEmailKey = "Online_VallaraEmail";
        public const string SettingsVallaraPasswordKey = "Online_VallaraPassword";
        public const string SettingsVallaraLoginTypeKey = "Online_VallaraLoginType";

        public static bool IsCredentialsRequired = false;

		public enum LoginResult
		{
			Successful,
			InvalidAccount,
			ParentalControl,
			GeoBlocked,
			NoConnection,
			GameNotAvailable,
			LoginNotAvailable
		}

        public delegate void OnLoginCompleted(LoginResult result);
        /// <summary>
        /// This field is static, so only the callback from the most recent Login call is kept, and
        /// every handler reports through it, whichever instance started the login.
        /// </summary>
        private static OnLoginCompleted loginCallback = null;
        /// <summary>
        /// Subscribing twice would make each platform event run its handler twice, which would
        /// invoke the callback twice.
        /// </summary>
        private static bool eventRegistered = false;

        public VallaraLogin()
        {
            if (!eventRegistered)
            {
                GameCenterEventManager.SignatureErrorEvent += OnGameCenterSignatureError;
                GameCenterEventManager.SignatureReceivedEvent += OnGameCenterSignatureReceived;
                GooglePlayGamesEventManager.GooglePlayGamesLoginErrorEvent += OnGooglePlayGamesLoginError;
                GooglePlayGamesEventManager.AuthCodeReceivedEvent += OnGooglePlayGamesAuthCodeReceived;
                VallaraMobileEventManager.AccountQueryErrorEvent += OnVallaraMobileAccountError;
                VallaraMobileEventManager.AccountQueryEvent += OnVallaraMobileAccounts;
                VallaraMobileEventManager.LoginErrorEvent += OnVallaraMobileLoginError;
                VallaraMobileEventManager.LoginCompletedEvent += OnVallaraMobileLogin;
                eventRegistered = true;
            }
        }

        /// <summary>
        /// Returns true only when no action is needed. With a stored login type and an empty or
        /// expired ticket, it starts Login and returns false; otherwise a ticket older than 6000
        /// seconds triggers a renewal and returns false. For example, at age 5000 with a login type
        /// set the ticket is expired, so Login runs; at age 3000 the result is true. Without a
        /// login type, only the renewal test applies.
        /// </summary>
        public bool CheckLogin(OnLoginCompleted callback)
        {
            if (HasLogin())
            {
                string ticket = Online.Instance.vallaraAuthentication.GetAuthenticationTicket();
                if (string.IsNullOrEmpty(ticket) || Online.Instance.vallaraAuthentication.IsExpired())
                {
                    Login(callback);
                    return false;
                }
            }
            if (Online.Instance.vallaraAuthentication.HasToRenew())
            {
                // The renewal reply goes to OnRenewAuthenticationReceivedDelegate, which stores
                // the ticket but does not invoke any login callback.
                Online.Instance.vallaraServiceClient.RequestRenewAuthentication(OnRenewAuthenticationReceivedDelegate);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Every login path completes here. The service client calls it with its reply, and the
        /// mobile handlers call it directly with InvalidAccount on failure.
        /// </summary>
        private void OnAuthenticationReceivedDelegate(LoginResult result, string userId, string userName, string authenticationTicket)
        {
            if (result == LoginResult.Successful)
            {
                // Restamps the ticket, so its age starts again from zero.
                Online.Instance.vallaraAuthentication.SetAuthenticationTicket(authenticationTicket);
                OnlineConfiguration.vallaraUserId = userId;
                EventTrackingManager.Instance.SetUserAttributesString("uplayID", OnlineConfiguration.vallaraUserId);
                // An empty userName keeps any name set earlier, such as the Game Center alias or
                // the Google Play name.
                if (!string.IsNullOrEmpty(userName))
                {
                    SetUserName(userName);
                }
                // The profile name comes from vallaraPlayername, which SetUserName changes only
                // while MetaPlayer is non-null.
                OnlineConfiguration.vallaraProfile.profileId = OnlineConfiguration.vallaraProfileId;
                OnlineConfiguration.vallaraProfile.name = OnlineConfiguration.vallaraPlayername;
                OnlineConfiguration.vallaraProfile.profileType = OnlineProfile.Type.UPlay;
            }

            // Failures reach the callback too, carrying their result unchanged.
            if (loginCallback != null)
            {
                loginCallback(result);
            }
        }

		/// <summary>
		/// The result is not checked; the given ticket is stored and restamped either way.
		/// </summary>
		public void OnRenewAuthenticationReceivedDelegate(LoginResult result,  string authenticationTicket)
		{
			Online.Instance.vallaraAuthentication.SetAuthenticationTicket(authenticationTicket);
		}

        /// <summary>
        /// Only persists the credentials and selects the editor type; the request itself is sent
        /// later, when Login calls LoginEditor.
        /// </summary>
        public void SetUPlayLogin(string email, string password)
        {
            Debug.Log("Starting autologin with " + email);
            PlayerPrefs.SetString(SettingsVallaraEmailKey, email);
            PlayerPrefs.SetString(SettingsVallaraPasswordKey, password);
            SetLoginType(VallaraLoginType.LoginEditor);
        }
        
        public void SetGameCenterLogin()
        {
            SetLoginType(VallaraLoginType.LoginGameCenter);
        }

        public void SetGooglePlayGamesLogin()
        {
            SetLoginType(VallaraLoginType.LoginGooglePlayGames);
        }

        public void SetVallaraMobileLogin()
        {
            SetLoginType(VallaraLoginType.LoginVallaraMobile);
        }

        /// <summary>
        /// PlayerPrefs.Save writes all pending prefs, so the email and password set just before it
        /// are flushed as well.
        /// </summary>
        private void SetLoginType(VallaraLoginType type)
        {
            PlayerPrefs.SetInt(SettingsVallaraLoginTypeKey, (int)type);
            PlayerPrefs.Save();
        }

        /// <summary>
        /// PlayerPrefs.GetInt returns 0 for a missing key, so with nothing stored the answer
        /// depends on which VallaraLoginType value is 0.
        /// </summary>
        static public bool HasLogin()
        {
            return GetLoginType() != VallaraLoginType.LoginNone;
        }

        static public VallaraLoginType GetLoginType()
        {
            return (VallaraLoginType)PlayerPrefs.GetInt(SettingsVallaraLoginTypeKey);
        }

        /// <summary>
        /// Returns true when a platform step was started. For LoginNone or any unrecognised stored
        /// value it returns false, having stored the callback without calling it.
        /// </summary>
        public bool Login(OnLoginCompleted callback)
		{
			VallaraLoginType type = GetLoginType();
			// The callback is stored before dispatch, because the platform steps and the event
			// handlers report through it.
			loginCallback = callback;

			if (type == VallaraLoginType.LoginEditor)
			{
				LoginEditor();
				return true;
			}
			else if (type == VallaraLoginType.LoginGameCenter)
			{
				LoginGameCenter();
				return true;
			}
			else if (type == VallaraLoginType.LoginGooglePlayGames)
			{
				LoginGooglePlayGames();
				return true;
			}
			else if (type == VallaraLoginType.LoginVallaraMobile)
			{
				LoginVallaraMobile();
				return true;
			}

			return false;
		}

		/// <summary>
		/// Stores a null ticket and resets the type to LoginNone, so CheckLogin then skips its
		/// ticket check.
		/// </summary>
		public void Logout()
		{
			Online.Instance.vallaraAuthentication.SetAuthenticationTicket(null);
            PlayerPrefs.SetString(SettingsVallaraEmailKey, string.Empty);
            PlayerPrefs.SetString(SettingsVallaraPasswordKey, string.Empty);
            PlayerPrefs.SetInt(SettingsVallaraLoginTypeKey, (int)VallaraLoginType.LoginNone);
            PlayerPrefs.Save();
		}

		private void LoginEditor()
		{
			string email = PlayerPrefs.GetString(SettingsVallaraEmailKey);
			string password = PlayerPrefs.GetString(SettingsVallaraPasswordKey);

			// If the request fails to start, the failure is broadcast on "OnlineLoginFailed" as
			// NoConnection, not passed to the stored callback.
			OnlineError result = Online.Instance.vallaraServiceClient.RequestAuthentication(OnAuthenticationReceivedDelegate, email, password);

			if (result != OnlineError.ErrorNone)
			{
				// Notify that we are not connected
				Messenger<LoginResult>.Broadcast("OnlineLoginFailed", LoginResult.NoConnection);
			}
		}

        private void LoginGameCenter()
        {
            // When the signature request starts, the outcome arrives later through the signature
            // events; only a false return is reported here.
            if (!GameCenterLogin.GetGameCenterSignature())
            {
                loginCallback(LoginResult.LoginNotAvailable);
            }
        }

        /// <summary>
        /// The explicit values leave 9 and 11 unnamed. Codes are cast from the JSON integer, so an
        /// unnamed code takes the final else branch below.
        /// </summary>
        private enum GameCenterErrorCode
        {
            GKErrorUnknown = 1,
            GKErrorCancelled,
            GKErrorCommunicationsFailure,
            GKErrorUserDenied,
            GKErrorInvalidCredentials,
            GKErrorNotAuthenticated,
            GKErrorAuthenticationInProgress,
            GKErrorInvalidPlayer,
            GKErrorParentalControlsBlocked = 10,
            GKErrorPlayerStatusInvalid = 12,
            GKErrorMatchRequestInvalid,
            GKErrorUnderage,
            GKErrorGameUnrecognized,
            GKErrorNotSupported
        }

        public void OnGameCenterSignatureError(string json)
        {
            FullSerializer.fsData data = FullSerializer.fsJsonParser.Parse(json);
            // A missing "code" defaults to 1 (GKErrorUnknown), which maps to NoConnection.
            GameCenterErrorCode code = (GameCenterErrorCode)JSONUtils.ParseInt("code", data.AsDictionary, 1);

            // With no callback stored, nothing is recorded, not even the last error message.
            if (loginCallback != null)
            { 
                LoginResult result;
                // For example, code 10 gives ParentalControl; codes 5, 6, 8 and 15 give
                // LoginNotAvailable; code 2 (cancelled) falls through to NoConnection.
                if (code == GameCenterErrorCode.GKErrorNotAuthenticated)
                {
                    result = LoginResult.LoginNotAvailable;
                }
                else if (code == GameCenterErrorCode.GKErrorParentalControlsBlocked)
                {
                    result = LoginResult.ParentalControl;
                }
                else if (code == GameCenterErrorCode.GKErrorGameUnrecognized ||
                         code == GameCenterErrorCode.GKErrorInvalidCredentials ||
                         code == GameCenterErrorCode.GKErrorInvalidPlayer)
                {
                    result = LoginResult.LoginNotAvailable;
                }
                else
                {
                    result = LoginResult.NoConnection;
                }
                OnlineErrorMessage.SetLastErrorMessage(RDVService.Error.Authentication, "GameCenter login error: " + (int)code);
                loginCallback(result);
            }
        }

        public void OnGameCenterSignatureReceived(string json)
        {
            FullSerializer.fsData data = FullSerializer.fsJsonParser.Parse(json);

            Dictionary<string, FullSerializer.fsData> signatureData = data.AsDictionary;

            string pk_url = JSONUtils.ParseString("pk_url", signatureData, string.Empty);
            string pid = JSONUtils.ParseString("pid", signatureData, string.Empty);
            string sig64 = JSONUtils.ParseString("sig64", signatureData, string.Empty);
            string username = JSONUtils.ParseString("username", signatureData, string.Empty);
            // The username field holds Base64 of the UTF-8 alias. An empty field decodes to an
            // empty alias, while malformed Base64 makes FromBase64String throw before any request
            // is sent.
            byte[] nameBytes = System.Convert.FromBase64String(username);
            string alias = System.Text.Encoding.UTF8.GetString(nameBytes);
            string salt = JSONUtils.ParseString("salt", signatureData, string.Empty);
            string bundleid = JSONUtils.ParseString("bundleid", signatureData, string.Empty);
            long timestamp = JSONUtils.ParseLong("timestamp", signatureData, 0);

            // The service reply arrives at OnAuthenticationReceivedDelegate, which may replace the
            // alias with the service's user name.
            Online.Instance.vallaraServiceClient.RequestGameCenterAuthentication(OnAuthenticationReceivedDelegate, sig64, salt, alias, pid, timestamp, pk_url, bundleid);

            if (!string.IsNullOrEmpty(alias))
            {
                SetUserName(alias);
            }
        }

        private void LoginGooglePlayGames()
        {
            // The outcome arrives through the GooglePlayGamesEventManager events subscribed in the
            // constructor.
            OnDemandSingletonMonoBehaviour<GooglePlayGamesManager>.Instance.Login();
        }

        public void OnGooglePlayGamesLoginError(GooglePlayGames.BasicApi.CommonStatusCodes error)
        {
            if (loginCallback != null)
            {
                // Canceled and SignInRequired count as the user not signing in; every status other
                // than InvalidAccount is reported as NoConnection.
                if (error == GooglePlayGames.BasicApi.CommonStatusCodes.Canceled || error == GooglePlayGames.BasicApi.CommonStatusCodes.SignInRequired)
                {
                    loginCallback(LoginResult.LoginNotAvailable);
                }
                else if (error == GooglePlayGames.BasicApi.CommonStatusCodes.InvalidAccount)
                {
                    loginCallback(LoginResult.InvalidAccount);
                }
                else
                {
                    loginCallback(LoginResult.NoConnection);
                }
            }
        }

        public void OnGooglePlayGamesAuthCodeReceived(string authCode)
        {
            Online.Instance.vallaraServiceClient.RequestGoogleAuthentication(OnAuthenticationReceivedDelegate, authCode);

            // This name is set before the service replies; a non-empty name in the reply overrides
            // it.
            string name = OnDemandSingletonMonoBehaviour<GooglePlayGamesManager>.Instance.GetGooglePlayGamesPlayerName();
            if (!string.IsNullOrEmpty(name))
            {
                SetUserName(name);
            }
        }

        /// <summary>
        /// When MetaPlayer is null nothing changes, including
        /// OnlineConfiguration.vallaraPlayername.
        /// </summary>
        private void SetUserName(string userName)
        {
            if (ClientMetaGame.MetaPlayer != null)
            {
                OnlineConfiguration.vallaraPlayername = userName;
                MultiplayerConnector.username = userName;
                ClientMetaGame.MetaPlayer.name = userName;
            }
        }

        private void LoginVallaraMobile()
        {
            // The account list arrives at OnVallaraMobileAccounts, or at
            // OnVallaraMobileAccountError on failure.
            VallaraMobileLogin.GetVallaraMobileAccounts("YOUR_UBIMOBILE_APP_ID");
        }

        /// <summary>
        /// Picks the first account whose "env" matches the sandbox, where DEV and UAT map to "uat"
        /// and any other environment maps to "prod". For example, under DEV the list
        /// [{env:"prod"},{env:"uat",id:"A"}] requests a ticket for "A" and returns; the ticket then
        /// reaches OnVallaraMobileLogin.
        /// </summary>
        public void OnVallaraMobileAccounts(string data)
        {
            System.Collections.Generic.Dictionary<string, FullSerializer.fsData> accountData;
            string envexp;
            SandboxConfiguration sbc = Ubiservices.GetActiveSandboxConfiguration();
            if (sbc.environment == OnlineConstants.SandboxEnv.DEV || Ubiservices.GetActiveSandboxConfiguration().environment == OnlineConstants.SandboxEnv.UAT)
            {
                envexp = "uat";
            }
            else
            {
                envexp = "prod";
            }

            FullSerializer.fsData json = FullSerializer.fsJsonParser.Parse(data);
            if (json != null)
            {
                foreach (FullSerializer.fsData res in json.AsList)
                {
                    accountData = res.AsDictionary;
                    string accountId = JSONUtils.ParseString("id", accountData, string.Empty);
                    string env = JSONUtils.ParseString("env", accountData, string.Empty);
                    if (env == envexp)
                    {
                        VallaraMobileLogin.GetLoginTicket(accountId);
                        return;
                    }
                }
            }
            else
            {
                OnVallaraMobileLoginError("could not find account for " + envexp);
            }
            // Reached when no account matches, for example when a UAT sandbox finds only "prod"
            // accounts, or when the list is empty.
            OnAuthenticationReceivedDelegate(LoginResult.InvalidAccount, string.Empty, string.Empty, string.Empty);
        }

        public void OnVallaraMobileAccountError(string error)
        {
            Debug.LogError("mobile login error: " + error);
            OnAuthenticationReceivedDelegate(LoginResult.InvalidAccount, string.Empty, string.Empty, string.Empty);
        }

        public void OnVallaraMobileLogin(string data)
        {
            System.Collections.Generic.Dictionary<string, FullSerializer.fsData> ticketData;
            FullSerializer.fsData json = FullSerializer.fsJsonParser.Parse(data);
            if (json != null)
            {
                // Missing fields fall back to empty strings, or to "(no name)" for the name.
                // Because "(no name)" is non-empty, it then becomes the user name.
                ticketData = json.AsDictionary;
                string ticket = JSONUtils.ParseString("ticket", ticketData, string.Empty);
                string nameOnPlatform = JSONUtils.ParseString("nameOnPlatform", ticketData, "(no name)");
                string profileId = JSONUtils.ParseString("profileId", ticketData, string.Empty);
                // The session id is stored before completion, so it is already set when the login
                // callback runs.
                OnlineConfiguration.vallaraSessionId = JSONUtils.ParseString("sessionId", ticketData, string.Empty);
                OnAuthenticationReceivedDelegate(LoginResult.Successful, profileId, nameOnPlatform, ticket);
            }
            else
            {
                OnVallaraMobileLoginError("invalid json");
            }
        }

        public void OnVallaraMobileLoginError(string error)
        {
            Debug.LogError("mobile login error: " + error);
            OnAuthenticationReceivedDelegate(LoginResult.InvalidAccount, string.Empty, string.Empty, string.Empty);
        }
	}
}
