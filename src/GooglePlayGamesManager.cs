/*
 * Handles Google Play Games sign-in on Android and turns a server auth code into an access token.
 * Login activates the platform and authenticates the local user. On success it requests a server
 * auth code and polls until the callback has answered, then reports the code through
 * GooglePlayGamesEventManager. GetAccessToken either exchanges a stored code, using it up, or
 * requests a new one first. Each failure path in the login flow ends in OnLoginComplete, which
 * reports the error and clears the in-progress flag.
 */
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using System.Collections;
using System.Collections.Generic;
using FullSerializer;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SocialPlatforms;

namespace PrivoTro.DragonFire
{
    /// <summary>
    //This class is responsible for logging in, logging out, getting information
    //from user and getting access token to use google play games.
    /// </summary>
    public class GooglePlayGamesManager : OnDemandSingletonMonoBehaviour<GooglePlayGamesManager>
    {
        /// <summary>
        /// Kept across scene loads, so the login state and any stored code survive scene changes.
        /// </summary>
        protected override bool DestroyOnLoad { get { return false; } }

        private string authCode;
        private bool authCodeResponseReceived;
        /// <summary>
        /// Blocks a second Login while one is pending. Only OnLoginComplete clears it.
        /// </summary>
        private bool isLoggingIn;

        public void Login()
        {
            // Other platforms fail at once with ServiceMissing, so listeners still get a login
            // error event.
            if (Application.platform != RuntimePlatform.Android)
            {
                OnLoginComplete(false, CommonStatusCodes.ServiceMissing);
                return;
            }

            if (isLoggingIn)
            {
                Debug.Log("Already logging into google account");
                return;
            }

            PlayGamesPlatform.Activate();
            PlayGamesPlatform.DebugLogEnabled = Debug.isDebugBuild;
            Social.localUser.Authenticate(OnPlayerAuthenticated);
            isLoggingIn = true;
        }

        private void OnPlayerAuthenticated(bool success)
        {
            if(success)
            {
                GetAuthenticationCode();
            }
            else
            {
                // A failed sign-in still asks for player stats, only to get a status code that is
                // then reported as the login error.
                PlayGamesPlatform.Instance.GetPlayerStats(CheckPlayerStats);
            }
        }

        private void CheckPlayerStats(CommonStatusCodes status, GooglePlayGames.BasicApi.PlayerStats playerStats)
        {
           
            OnLoginComplete(false, status);
        }

        private void GetAuthenticationCode()
        {
            authCodeResponseReceived = false;
            authCode = null;

            PlayGamesPlatform.Instance.GetServerAuthCode(OnServerAuthCodeReceived);

            StartCoroutine(WaitForAuthCode());
        }


        /// <summary>
        /// A Success or SuccessCached status with a non-empty code stores the code. Any other
        /// result reports a failure. The received flag is set in every case, so the polling
        /// coroutine can finish.
        /// </summary>
        private void OnServerAuthCodeReceived(CommonStatusCodes status, string _authCode)
        {
            
            if (status == CommonStatusCodes.Success || status == CommonStatusCodes.SuccessCached)
            {
                if (!string.IsNullOrEmpty(_authCode))
                {
                    authCode = _authCode;
                }
                else
                {
                    OnLoginComplete(false, status);
                }
            }
            else
            {
                OnLoginComplete(false, status);
            }

            authCodeResponseReceived = true;
        }

        /// <summary>
        /// Checks every 0.1 s by starting a fresh copy of itself until the callback has answered. A
        /// stored code is then reported as a successful login. Failures were already reported by
        /// the callback, so nothing more is sent for them.
        /// </summary>
        private IEnumerator WaitForAuthCode()
        {
            if (!authCodeResponseReceived)
            {
                yield return new WaitForSeconds(0.1f);
                StartCoroutine(WaitForAuthCode());
            }
            else
            {
                if (!string.IsNullOrEmpty(authCode))
                {
                    OnLoginComplete(true, CommonStatusCodes.Success, authCode);
                }
            }

            yield return null;
        }

        /// <summary>
        /// Success publishes the auth code and failure publishes the status. Either way the
        /// in-progress flag is cleared, so Login can run again.
        /// </summary>
        private void OnLoginComplete(bool success, CommonStatusCodes status, string _authCode = "")
        {
            if (success)
            {
                GooglePlayGamesEventManager.OnGooglePlayGamesAuthCodeReceived(_authCode);
            }
            else
            {
                GooglePlayGamesEventManager.OnGooglePlayGamesLoginError(status);
            }

            isLoggingIn = false;
        }

        /// <summary>
        /// Android only. An OAuth authorization code can be redeemed just once, so the stored one
        /// is cleared before the exchange. With no stored code a new one is fetched instead, and
        /// that path ends in the auth-code event, not a token.
        /// </summary>
        public void GetAccessToken()
        {
            if (Application.platform != RuntimePlatform.Android)
                return;

            if (!string.IsNullOrEmpty(authCode))
            {
                string code = authCode;
                authCode = null;
                GetAccessToken(code);
            }
            else
            {
                GetAuthenticationCode();
            }
        }

        /// <summary>
        /// Posts a standard OAuth 2.0 authorization_code grant as form data. OnAccessTokenReceived
        /// handles the response.
        /// </summary>
        private void GetAccessToken(string authCode)
        {
            string URL = "https://accounts.google.com/o/oauth2/token";

            Dictionary<string, string> formData = new Dictionary<string, string>();
            formData.Add("grant_type", "authorization_code");
            formData.Add("code", authCode);

            formData.Add("client_id", "YOUR_CLIENT_ID.apps.googleusercontent.com");
            formData.Add("client_secret", "YOUR_CLIENT_SECRET");
            formData.Add("redirect_uri", "https://www.google.com/oauth2callback");

            var request = UnityWebRequest.Post(URL, formData);

            Online.Instance.request.RunWebRequest(request, OnAccessTokenReceived,null);
        }

        private void OnAccessTokenReceived(UnityWebRequest request, object requestData)
        {
            // On success the JSON body is parsed and its access_token field, or an empty string as
            // the fallback, is published. Any request error is reported as a NetworkError login
            // failure.
            OnlineError error = OnlineRequestManager.GetErrorFromResponse(request);

            if (error == OnlineError.ErrorNone)
            {
                fsData data = fsJsonParser.Parse(request.downloadHandler.text);
                Dictionary<string, fsData> responseDictionary = data.AsDictionary;
                string accesstoken = JSONUtils.ParseString("access_token", responseDictionary, string.Empty);
                GooglePlayGamesEventManager.OnGooglePlayGamesAccessTokenReceived(accesstoken);
            }
            else
            {
                OnLoginComplete(false, CommonStatusCodes.NetworkError);
            }
        }

        public void Logout()
        {
            PlayGamesPlatform.Instance.SignOut();
        }

        public string GetGooglePlayGamesPlayerName()
        {
            return PlayGamesPlatform.Instance.GetUserDisplayName();
        }
    }
}
