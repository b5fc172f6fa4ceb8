/*
 * Wraps the Facebook Unity SDK for the game: initialization, login, app-event logging, sharing
 * links and photos, invites, gift requests, and loading the player's profile and friends. Actions
 * that need a logged-in user are stored in the single PendingEvent slot. They run at once when the
 * session allows; otherwise a login is started, and AuthCallback runs the stored action after a
 * successful login and then clears it. Results are reported through localized toasts and log
 * output. Profile and friend responses are parsed and handed to the online session and the shared
 * FriendManager, after which missing friend pictures are fetched one by one.
 */
namespace PrivoTro.DragonFire
{
	using DG.Tweening;
	using Facebook.Unity;
	using FullSerializer;
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Linq;
	using UnityEngine;

	/// <summary>
	/// Plain holder for a friend's id, display name and downloaded picture; the picture callbacks
	/// below store textures on FriendManager's Friend entries instead.
	/// </summary>
	public class FacebookFriend
	{
		public string			facebookId;
		public string			name;
		public Texture2D 		picture;
	}
	public class FacebookManager
	{
		/// <summary>
		/// Selects which SDK app event LogAppEvent sends and which of its optional parameters are
		/// attached.
		/// </summary>
		public enum EEventtype
		{
			ActivatedApp,
			CompletedRegistration,
			SpentCredits,
			AchievedLevel,
			UnlockedAchievement,
			CompletedTutorial,
			InitiatedCheckout,
			Purchased
		}
		/// <summary>
		/// Gift kind encoded as the text before the colon in an app request's data string;
		/// AppRequestsCallback maps 'Cards' back to Cards and any other prefix to Rewards.
		/// </summary>
		public enum EGifttype
		{
			Cards,
			Rewards
		}
		
		/// <summary>
		/// Single deferred action that needs a logged-in session. Each share or request method
		/// overwrites it, so only the most recent one survives a login; AuthCallback runs it on
		/// success and clears it in every case.
		/// </summary>
		private event   	Action 		PendingEvent;
		
		public delegate 	void 	AppRequestCallback(List<KeyValuePair<EGifttype, string>> list);
		/// <summary>
		/// Receiver of the parsed gift list; GetAppRequest stores it and AppRequestsCallback
		/// invokes it once after a successful fetch, then clears it.
		/// </summary>
		private 			AppRequestCallback _appRequestCallback;
		/// <summary>
		/// Gifts from the last successful request fetch as (kind, value) pairs, kept index by index
		/// in step with _appRequestIds; both lists are cleared together.
		/// </summary>
		public 				List<KeyValuePair<EGifttype, string>> AppRequestDataList;
		private 			List<string> _appRequestIds;


		/// <summary>
		/// Must run before the request methods, since it creates the two lists they use. If the SDK
		/// is already initialized it only reports activation; otherwise activation happens in
		/// InitCallback.
		/// </summary>
		public void			Initialize()
		{
             _appRequestIds = new List<string>();
             AppRequestDataList = new List<KeyValuePair<EGifttype, string>>();

			Debug.Log("Initialize : FB.IsInitialized = " + FB.IsInitialized);
            if (!FB.IsInitialized)
            {
                FB.Init(InitCallback, OnHideUnity);
            }
            else
            {
				FB.ActivateApp();
            }
		}
        private void		InitCallback()
        {
            Debug.Log("InitCallback : FB.IsInitialized = " + FB.IsInitialized);
            if (FB.IsInitialized)
            {
                FB.ActivateApp();
            }
            else
            {
                Debug.Log("Failed to Initialize the Facebook SDK");
            }
        }
        /// <summary>
        /// Pauses game time while an SDK dialog hides the game and restores normal speed when the
        /// game is shown again.
        /// </summary>
        private void		OnHideUnity(bool isGameShown)
        {
            if (!isGameShown)
            {
                Time.timeScale = 0;
            }
            else
            {
                Time.timeScale = 1;
            }
        }

        /// <summary>
        /// Requests profile, email and friend read permissions; the optional caller callback runs
        /// first, then AuthCallback, which may execute a pending action.
        /// </summary>
        public void			LoginWithReadPermission(Action<ILoginResult> callback = null)
        {
            var perms = new List<string>(){"public_profile", "email", "user_friends"};
            FB.LogInWithReadPermissions(perms, r =>
			{
				if (callback != null)
				{
					callback(r);
				}
				
				AuthCallback(r);
			});
		}
		/// <summary>
		/// Used when a photo post lacks publish_actions; a successful login lets AuthCallback run
		/// the stored upload.
		/// </summary>
		public void			LoginWithPublishPermission(Action<ILoginResult> callback = null)
		{
		    var perms = new List<string>(){"publish_actions"};
		    FB.LogInWithPublishPermissions(perms, r =>
		    {
				if (callback != null)
				{
					callback(r);
				}
				
				AuthCallback(r);
			});
		}
		/// <summary>
		/// Reads the granted permissions of the current access token; both callers check
		/// FB.IsLoggedIn first.
		/// </summary>
		private bool		IsUserHavePublishPermission()
		{
			var perms = AccessToken.CurrentAccessToken.Permissions;
		    if (perms.Contains("publish_actions"))
		    {
		        return true;
		    }

		    return false;
		}
        public void			LogOut()
        {
            FB.LogOut();
        }
        /// <summary>
        /// Handles every login result from both login methods. On success it runs any pending
        /// action before the registration event and the FacebookLoginCompleted broadcast; on
        /// failure or cancel the pending action is dropped.
        /// </summary>
        private void		AuthCallback(ILoginResult result)
        {
            if (FB.IsLoggedIn)
            {
				NativeTools.Instance.ShowToastMessage(LocalizationManager.Instance.GetText("DF_SF_FB_LOGIN_SUCESS"));

				
                // AccessToken class will have info about the access token of current user.
                AccessToken token = AccessToken.CurrentAccessToken;

                Debug.Log(token.UserId);
                foreach (string perm in token.Permissions)
                {
                    Debug.Log(perm);
                }

                if (PendingEvent != null)
				{
					PendingEvent();
				}

                OnDemandSingletonMonoBehaviour<EventTrackingManager>.Instance.LogRegistrationCompleteEvent("Facebook");
                
                Messenger.Broadcast("FacebookLoginCompleted");
            }
            else
            {
				NativeTools.Instance.ShowToastMessage(LocalizationManager.Instance.GetText("DF_SF_FB_LOGIN_FAILED"));
                Debug.Log("User cancelled login");
            }

			// Cleared on both branches so a failed login never leaves a stale action for the next
			// successful one.
			PendingEvent = null;
		}		
		
		/// <summary>
		/// Empty or null URLs become null Uri values, so the SDK gets no link or image instead of
		/// new Uri throwing on an empty string.
		/// </summary>
		public void			ShareLink(string contentURL = "", string contentTitle = "", string contentDescription = "", string photoURL = "")
		{
			System.Uri contentURI = string.IsNullOrEmpty(contentURL) ? null : new Uri(contentURL);
			Uri photoURI = string.IsNullOrEmpty(photoURL) ? null : new Uri(photoURL);
			FB.ShareLink(contentURI, contentTitle, contentDescription, photoURI, ShareCallback);
		}
		private void		ShareCallback(IShareResult result)
		{
			if (result.Cancelled || !String.IsNullOrEmpty(result.Error))
			{
				Debug.Log("ShareLink Error: " + result.Error + "Cancelld ? "+ result.Cancelled);
				NativeTools.Instance.ShowToastMessage(LocalizationManager.Instance.GetText("DF_SF_FB_POST_FAILED"));
			}
			else
			{
				NativeTools.Instance.ShowToastMessage(LocalizationManager.Instance.GetText("DF_SF_FB_POST_SUCCESS"));
			}
		}
		
		/// <summary>
		/// Builds the SDK event name and parameter dictionary from eventtype; parameters unrelated
		/// to the chosen type are ignored. ActivatedApp sends no parameter dictionary at all.
		/// Example: AchievedLevel with success true and level 7 sends Success = 1 and Level = 7
		/// with no value to sum.
		/// </summary>
		public void			LogAppEvent(EEventtype eventtype, string registrationMethod = "Facebook", bool success = false, int level = 0, string achievementId = "none", string tutorialStep = "0", string contentType = "IGC", string contentId = "", string currency = "", float valueToSum = 0f)
		{
		    Dictionary<string, object> queryData = new Dictionary<string, object>();
		    string logevent = string.Empty;

		    // Stays null unless SpentCredits, InitiatedCheckout or Purchased sets it, so other
		    // events carry no value to sum.
		    float? valueToSumtmp = null;
		    switch (eventtype)
			{
				case EEventtype.ActivatedApp:
					logevent = AppEventName.ActivatedApp;
					queryData = null;
					break;
				case EEventtype.CompletedRegistration:
					logevent = AppEventName.CompletedRegistration;
					queryData[AppEventParameterName.RegistrationMethod] = registrationMethod;
					break;
				case EEventtype.SpentCredits:
					logevent = AppEventName.SpentCredits;
					queryData[AppEventParameterName.ContentType] = contentType;
					valueToSumtmp = valueToSum;
					break;
				case EEventtype.AchievedLevel:
					logevent = AppEventName.AchievedLevel;
					queryData[AppEventParameterName.Success] = success == true ? 1 : 0;
					queryData[AppEventParameterName.Level] = level;
					break;
				case EEventtype.UnlockedAchievement:
					logevent = AppEventName.UnlockedAchievement;
					queryData[AppEventParameterName.Description] = achievementId;
					break;
				case EEventtype.CompletedTutorial:
					logevent = AppEventName.CompletedTutorial;
					queryData[AppEventParameterName.Description] = tutorialStep;
					break;
					
				case EEventtype.InitiatedCheckout:
					logevent = AppEventName.InitiatedCheckout;
					queryData[AppEventParameterName.ContentType] = contentType;
					queryData[AppEventParameterName.ContentID] = contentId;
					queryData[AppEventParameterName.Currency] = currency;
					valueToSumtmp = valueToSum;
					break;
				case EEventtype.Purchased:
					logevent = AppEventName.Purchased;
					queryData[AppEventParameterName.ContentType] = contentType;
					queryData[AppEventParameterName.ContentID] = contentId;
					queryData[AppEventParameterName.Currency] = currency;
					valueToSumtmp = valueToSum;
					break;
			}

		    Debug.Log("FacebookManager.LogAppEvent : logevent = " + logevent);
		    FB.LogAppEvent(logevent, valueToSumtmp, queryData);
		}

		/// <summary>
		/// The coroutine is wrapped in PendingEvent so the capture can wait for login and publish
		/// permission; it is started on the AssetManagement singleton because StartCoroutine needs
		/// a MonoBehaviour and this class is not one.
		/// </summary>
		public void			ShareScreenshot(string message = null)
		{
			PendingEvent = () => {
				OnDemandSingletonMonoBehaviour<AssetManagement>.Instance.StartCoroutine(Co_ShareScreenshot(message));
			};
			
			if (Facebook.Unity.FB.IsLoggedIn && this.IsUserHavePublishPermission() == true)
			{
				PendingEvent();
				PendingEvent = null;
			}
			else
			{
				LoginWithPublishPermission();
			}
		}

		/// <summary>
		/// Waits for the end of the frame so ReadPixels copies the fully rendered screen, then
		/// encodes it as PNG and posts it with an optional caption to me/photos; the result goes to
		/// APICallback.
		/// </summary>
		IEnumerator			Co_ShareScreenshot(string message)
		{
			yield return new WaitForEndOfFrame();
			
			var width = Screen.width;
			var height = Screen.height;
			var tex = new Texture2D(width,height, TextureFormat.RGB24, false);
			tex.ReadPixels(new Rect(0, 0, width, height), 0, 0);
			tex.Apply();
			var screenshot = tex.EncodeToPNG();

			var wwwForm = new WWWForm();
			wwwForm.AddBinaryData("image",screenshot, "Screenshot.png");
			if(!String.IsNullOrEmpty(message))
			{
				wwwForm.AddField("message", message);
			}

			FB.API("me/photos", HttpMethod.POST, APICallback, wwwForm);
		}
		
		/// <summary>
		/// Unlike ShareScreenshot, the PNG and form are built immediately, so an upload deferred
		/// until login sends the pixels as they were at call time. Returns without any message when
		/// imageTex.CanReadWrite() is false, since EncodeToPNG needs readable pixels.
		/// </summary>
		public void			ShareImage(Texture2D imageTex, string message = null)
		{
			if(imageTex.CanReadWrite() == false)
				return;
			
			var screenshot = imageTex.EncodeToPNG();
			var wwwForm = new WWWForm();
			wwwForm.AddBinaryData("image",screenshot, "Screenshot.png");
			if(!String.IsNullOrEmpty(message))
			{
				wwwForm.AddField("message", message);
			}
			
			PendingEvent = () =>
			{
				FB.API("me/photos", HttpMethod.POST, APICallback, wwwForm);
			};
			
			if (Facebook.Unity.FB.IsLoggedIn && this.IsUserHavePublishPermission() == true)
			{
				PendingEvent();
				PendingEvent = null;
			}
			else
			{
				LoginWithPublishPermission();
			}
		}
		/// <summary>
		/// Shared result handler for both photo uploads; cancel or any error text counts as
		/// failure.
		/// </summary>
		private void		APICallback(IGraphResult result)
		{
			if (result.Cancelled || !String.IsNullOrEmpty(result.Error))
			{
			    Debug.Log("ShareLink Error: " + result.Error);
			    NativeTools.Instance.ShowToastMessage(LocalizationManager.Instance.GetText("DF_SF_FB_POST_FAILED"));
			}
			else
			{
                Debug.Log("SharePhoto success!" + result.RawResult);
                NativeTools.Instance.ShowToastMessage(LocalizationManager.Instance.GetText("DF_SF_FB_POST_SUCCESS"));
			}
		}

		/// <summary>
		/// Both strings are parsed as absolute URIs before the SDK call; the outcome is reported by
		/// AppInviteCallback.
		/// </summary>
		public void			AppInvite(string appURI, string imageURI)
		{
			FB.Mobile.AppInvite(new System.Uri(appURI),
		                        new System.Uri(imageURI),
		                        AppInviteCallback);
		}
		private void		AppInviteCallback(IAppInviteResult result)
		{
			if (result.Cancelled || !String.IsNullOrEmpty(result.Error))
			{
				Debug.Log("AppInvite Error: " + result.Error);
				NativeTools.Instance.ShowToastMessage(LocalizationManager.Instance.GetText("DF_SF_FB_INVITATION_FAILED"));
			}
			else
			{
				Debug.Log("AppInvite success!");
				NativeTools.Instance.ShowToastMessage(LocalizationManager.Instance.GetText("DF_SF_FB_INVITATION_SUCCESS"));
			}
		}

		
		/// <summary>
		/// Sends a request whose data field is '&lt;type&gt;:&lt;rewardsValue&gt;', the format
		/// AppRequestsCallback splits later. With user true the recipient picker is filtered to
		/// app_users; otherwise no filter is passed. Example: Cards and '5' send 'Cards:5'.
		/// </summary>
		public void			AppRequest(string message, EGifttype type, string rewardsValue, bool user = false)
		{
		    var to = (user == true) ? new List<object>(){ "app_users" } : null;
		    
		    FB.AppRequest(
				message: message,
				to: null,
				filters: to,
				excludeIds: null,
				maxRecipients: null,
				data: type+":"+rewardsValue,
				title: null,
				callback: (result) => {
					if (result.Cancelled || !String.IsNullOrEmpty(result.Error))
					{
						NativeTools.Instance.ShowToastMessage(LocalizationManager.Instance.GetText("DF_SF_FB_APPREQUEST_FAILED"));
					}
					else
					{
						NativeTools.Instance.ShowToastMessage(LocalizationManager.Instance.GetText("DF_SF_FB_APPREQUEST_SUCCESS"));
					}
					
					Debug.Log(result.RawResult);
				}
			);
		}
		/// <summary>
		/// Only read permission is needed here, so a missing session starts a read login and the
		/// fetch runs from AuthCallback.
		/// </summary>
		public void			GetAppRequest(AppRequestCallback callback)
		{
			_appRequestCallback = callback;
			PendingEvent = () => 
			{
				FB.API("/me/apprequests", HttpMethod.GET, AppRequestsCallback);
			};
			
			if (Facebook.Unity.FB.IsLoggedIn)
			{
				PendingEvent();
				PendingEvent = null;
			}
			else
			{
				LoginWithReadPermission(null);
			}
		}
		/// <summary>
		/// Replaces AppRequestDataList and _appRequestIds with the requests in the response. Every
		/// top-level key is tried; where JSONUtils.ParseArray yields a list, each element's data
		/// string is split on ':' and its id kept at the same index. Example: data 'Rewards:20'
		/// adds (Rewards, '20'). The stored callback fires only on this success branch.
		/// </summary>
		private void		AppRequestsCallback(IGraphResult result)
		{
			string value = string.Empty;
            if (result != null)
            {
                if (result.Cancelled || !string.IsNullOrEmpty(result.Error))
                {
                    value = "AppRequestsCallback Callback: Error Response:\n" + result.Error;
					NativeTools.Instance.ShowToastMessage(LocalizationManager.Instance.GetText("DF_SF_FB_APPREQUEST_FAILED"));
                }
                else if (!string.IsNullOrEmpty(result.ToString()))
                {
					AppRequestDataList.Clear();
					_appRequestIds.Clear();
					
					value = "AppRequestsCallback Callback: Success Response:\n" + result;
					
					// Unescapes JSON forward slashes before handing the text to the FullSerializer
					// parser.
					var str = result.RawResult.Replace(@"\/", "/");
					fsData json = fsJsonParser.Parse(str);
					
					var dict1 = json.AsDictionary;

					for (int cntr2 = 0; cntr2 < dict1.Count; cntr2++)
					{
						string key2 = dict1.ElementAt(cntr2).Key;
						if (key2 != null)
						{
							List<fsData> array = JSONUtils.ParseArray(key2, dict1);
							if (array != null)
							{
								for (int cntr3 = 0; cntr3 < array.Count; cntr3++)
								{
									var dict3 = array[cntr3].AsDictionary;
									var objectData 	= JSONUtils.ParseString("data", dict3);
									var id 			= JSONUtils.ParseString("id", dict3);

									var memo 	= objectData.Split(new []{':'});
									// Any prefix other than 'Cards' is read as Rewards, and only
									// the text between the first and second colon is kept as the
									// value.
									AppRequestDataList.Add(new KeyValuePair<EGifttype, string>(memo[0].Equals(EGifttype.Cards.ToString()) ? EGifttype.Cards : EGifttype.Rewards, memo[1]));
									_appRequestIds.Add(id);
								}
							}
						}
					}

					NativeTools.Instance.ShowToastMessage(LocalizationManager.Instance.GetText("DF_SF_FB_APPREQUEST_SUCCESS"));
					
					if(_appRequestCallback != null)
					{
						_appRequestCallback(AppRequestDataList);
					}
					
					_appRequestCallback = null;
                }
				Debug.Log(value);
            }
            else
            {
                Debug.Log("AppRequestsCallback Callback: Response is empty");
            }
		}
		/// <summary>
		/// Deletes each request id from the last fetch with its own Graph call. The ids are copied
		/// first because both lists are cleared at the end of this method, before a deferred
		/// deletion may run after login.
		/// </summary>
		public void			DeleteAllRequests()
		{
			List<string> requestIds = new List<string>(_appRequestIds);
			PendingEvent = () => 
			{
				for(int n = 0; n < requestIds.Count; n++)
				{
					FB.API(requestIds[n], HttpMethod.DELETE, ConsumeAllGiftsCallback);
				}
			};
			
			if (Facebook.Unity.FB.IsLoggedIn)
			{
				PendingEvent();
				PendingEvent = null;
			}
			else
			{
				LoginWithReadPermission(null);
			}
			
			_appRequestIds.Clear();
			AppRequestDataList.Clear();
		}
		/// <summary>
		/// Called once per deleted request, so a toast appears for each id.
		/// </summary>
		private void		ConsumeAllGiftsCallback(IGraphResult result)
		{
			if (result.Cancelled || !String.IsNullOrEmpty(result.Error))
			{
			    Debug.Log("ConsumeAllGiftsCallback Error: " + result.Error);
			    NativeTools.Instance.ShowToastMessage(LocalizationManager.Instance.GetText("DF_SF_FB_GIFT_CONSUMED_FAILED"));
			}
			else
			{
				Debug.Log("ConsumeAllGiftsCallback success!");
				NativeTools.Instance.ShowToastMessage(LocalizationManager.Instance.GetText("DF_SF_FB_GIFT_CONSUMED_SUCCESS"));
			}
		}



		/// <summary>
		/// The id and name from the response become the online session's local profile through
		/// ParseFacebookProfile.
		/// </summary>
		public void 		GetFacebookProfile()
		{
            FB.API("/me", HttpMethod.GET, OnFacebookProfileReceived);
        }
        
        private void        OnFacebookProfileReceived(IGraphResult result)
        {
            if (result.Cancelled || !string.IsNullOrEmpty(result.Error))
            {
                Debug.LogError("Error Fetching Facebook Profile. Error = " + result.Error);
            }
            else if (!string.IsNullOrEmpty(result.ToString()))
            {
                ParseFacebookProfile(result.RawResult);
            }
            else
            {
                Debug.LogError("Response of Get Facebook Profile is Empty.");
            }
        }
		
		public void 		GetFacebookFriends()
		{
            FB.API("/me/friends", HttpMethod.GET, OnFacebookFriendsReceived);
		}
		
		/// <summary>
		/// Picture loading runs after every outcome, so friends already known to FriendManager
		/// still get pictures when this fetch fails.
		/// </summary>
		void 				OnFacebookFriendsReceived(IGraphResult result)
		{
			if (result.Cancelled || !string.IsNullOrEmpty(result.Error))
			{
				Debug.LogError("Error Fetching Facebook Friends. Error = " + result.Error);
			}
			else if (!string.IsNullOrEmpty(result.ToString()))
			{
				ParseFriendList(result.RawResult);
			}
			else
			{
				Debug.LogError("Response of Get Facebook Friends is Empty.");
			}
			
			LoadPicturesOfFriends();
		}
		
		/// <summary>
		/// Only friends without a picture and with a non-empty profile id are queried, so repeated
		/// calls skip pictures already downloaded.
		/// </summary>
		void				LoadPicturesOfFriends()
        {
			foreach (var friend in SocialManager.FriendManager.friendList.Values)
			{
				if (friend.picture == null && !string.IsNullOrEmpty(friend.profileId))
				{
					GetFriendPictureById(friend.profileId, OnFriendPictureDownloaded);
				}
			}
        }
        
		/// <summary>
		/// A picture whose id is no longer in the friend list is dropped.
		/// </summary>
		void				OnFriendPictureDownloaded(string facebookId, Texture2D friendPicture)
		{
			if (friendPicture != null && SocialManager.FriendManager.friendList.ContainsKey(facebookId))
			{
				SocialManager.FriendManager.friendList[facebookId].picture = friendPicture;
			}
		}

		/// <summary>
		/// Requests a 128 by 128 image; the callback receives the texture only when there is no
		/// error and a texture came back.
		/// </summary>
		void 				GetFriendPictureById(string facebookId, System.Action<string, Texture2D> callback)
		{
			var query = GetPictureQuery(facebookId, 128, 128, null, false);
			FB.API(query, HttpMethod.GET, delegate(IGraphResult result)
			{
				if (result.Error != null)
				{
					Debug.LogError("Error Loading picture of friend with id : " + facebookId + " : Error = " + result.Error);

				}
				else if (result.Texture == null)
				{
					Debug.Log("No Picture of the friend with id : " + facebookId + " found");

				}
				else
				{
					callback(facebookId, result.Texture);
				}

			});
		}
		
		/// <summary>
		/// Builds a Graph picture path with optional size, type and redirect parameters. Example:
		/// id '42' with width and height 128 gives '/42/picture?g&amp;width=128&amp;height=128';
		/// with no parameters the path stays '/42/picture'.
		/// </summary>
		string 				GetPictureQuery(string facebookId, int? width = null, int? height = null, string type = null, bool onlyURL = false)
		{
			var query = string.Format("/{0}/picture", facebookId);
			var widthParam		= width.HasValue ? "&width=" + width.ToString() : string.Empty;
			var heightParam 	= height.HasValue ? "&height=" + height.ToString() : string.Empty;
			var typeParam 		= type != null ? "&type=" + type : string.Empty;
			var onlyURLParam 	= onlyURL ? "&redirect=false" : string.Empty;
			
			string queryParams = widthParam;
			queryParams += heightParam;
			queryParams += typeParam;
			
			if (onlyURL)
			{
				queryParams += onlyURLParam;
			}
			
			if (queryParams != string.Empty)
			{
				query = query + "?g" + queryParams;
			}
			
			return query;
		}

        
        /// <summary>
        /// Expects a top-level 'data' array of objects with id and name, each added or updated as a
        /// Facebook friend with missing fields read as empty strings; FriendManager then forwards
        /// all Facebook ids.
        /// </summary>
        private void        ParseFriendList(string responseJson)
		{
			if (string.IsNullOrEmpty(responseJson))
			{
				Debug.LogError("responseJson ParseFriendList is null or empty.");
				return;
			}
			
			fsData json = fsJsonParser.Parse(responseJson);
			Dictionary<string, fsData> dict = json.AsDictionary;
			
			List<fsData> data = dict["data"].AsList;
			
			for (int i = 0; i < data.Count; ++i)
			{
				Dictionary<string, fsData> friend = data[i].AsDictionary;
				string friendId = JSONUtils.ParseString("id", friend, string.Empty);
				string friendName = JSONUtils.ParseString("name", friend, string.Empty);
				SocialManager.FriendManager.AddFacebookFriend(friendId, friendName);
			}
            
            SocialManager.FriendManager.OnFacebookFriendsLoaded();
		}

        /// <summary>
        /// Reads id and name from the /me response, defaulting each to an empty string, and stores
        /// them on the online session.
        /// </summary>
        private void        ParseFacebookProfile(string responseJson)
        {
			if (string.IsNullOrEmpty(responseJson))
			{
				Debug.LogError("responseJson ParseFriendList is null or empty.");
				return;
			}
			
			fsData json = fsJsonParser.Parse(responseJson);
			Dictionary<string, fsData> dict = json.AsDictionary;
            
            var profileId = JSONUtils.ParseString("id", dict, string.Empty);
            var profileName = JSONUtils.ParseString("name", dict, string.Empty);
            OnDemandSingletonMonoBehaviour<Online>.Instance.onlineSession.SetLocalFacebookProfile(profileId, profileName);
        }
	}
}
