/*
 * Client for the online services backend. It chooses a sandbox and derives base addresses, fetches
 * the app configuration, signs in with email/password, Game Center or Google, renews the ticket,
 * and loads friends and profile names. Each Request method first calls CheckUbiservicesConnection,
 * builds a UnityWebRequest, and hands it to Online.request with a handler, passing the caller's
 * delegate as requestData. Each handler parses the JSON with FullSerializer, stores values in
 * OnlineConfiguration and casts requestData back to call it. InitSandboxConnection must run first
 * because every URL starts from the addresses it sets.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Security.Cryptography;
using UnityEngine;
using UnityEngine.Networking;
using FullSerializer;

namespace PrivoTro.DragonFire
{
	public class Ubiservices
	{
		/// <summary>
		/// Delegates the callers supply. They travel as the untyped requestData and are cast back
		/// in the matching response handler.
		/// </summary>
		public delegate void OnConfigurationReceivedDelegate(OnlineError error);
		public delegate void OnAuthenticationReceivedDelegate(VallaraLogin.LoginResult result, string userId, string userName, string authenticationTicket);
		public delegate void OnRenewAuthenticationReceivedDelegate(VallaraLogin.LoginResult result, string authenticationTicket);
		public delegate void OnFriendsReceivedDelegate(OnlineError error);
		public delegate void OnProfilesReceivedDelegate(OnlineError error);

		/// <summary>
		/// Carries the profile list and the final callback through each batched profile request.
		/// </summary>
		private class ProfileQueryData
		{
			public List<OnlineProfile> profiles;
			public OnProfilesReceivedDelegate callback;
		}

		public Ubiservices()
		{
		}

		public void Init()
		{
			InitSandboxConnection(GetActiveSandboxConfiguration());
		}

		/// <summary>
		/// The services address depends on the environment: DEV and UAT share one host and every
		/// other environment uses the other. The RDV address is either the sandbox address plus
		/// "/public" or a path built from the services address, space id and sandbox name. The
		/// directAddress test, and the address used in its branch, come from the active
		/// configuration rather than from the parameter.
		/// </summary>
		public void InitSandboxConnection(SandboxConfiguration configuration)
		{
			OnlineConfiguration.rdvSandboxName = configuration.address;
			if (configuration.environment == OnlineConstants.SandboxEnv.DEV || configuration.environment == OnlineConstants.SandboxEnv.UAT)
			{
				OnlineConfiguration.vallaraServicesAddress = "https://uat-api-services.example";
			}
			else
			{
				OnlineConfiguration.vallaraServicesAddress = "https://api-services.example";
			}
			
			SandboxConfiguration sbConfig = Ubiservices.GetActiveSandboxConfiguration();
			if ( sbConfig.directAddress )
			{
				OnlineConfiguration.rdvServerAddress = Ubiservices.GetActiveSandboxConfiguration().address + "/public";
			}
			else
			{
				OnlineConfiguration.rdvServerAddress = OnlineConfiguration.vallaraServicesAddress + "/v1/spaces/" + configuration.spaceId + "/sandboxes/" + OnlineConfiguration.rdvSandboxName;
			}
		}

		/// <summary>
		/// When the connection check fails, its error is returned at once and the callback is never
		/// called. This is the same for every Request method here.
		/// </summary>
		public OnlineError RequestApplicationConfiguration(OnConfigurationReceivedDelegate callback)
		{
			OnlineError error = CheckUbiservicesConnection(false);
			if (error == OnlineError.ErrorNone)
			{
				string url = OnlineConfiguration.vallaraServicesAddress + "/v1/applications/YOUR_APPLICATION_ID/configuration";
				UnityWebRequest webrequest = OnlineRequestManager.CreateVallaraGETRequest(url, false);
				OnDemandSingletonMonoBehaviour<Online>.Instance.request.RunWebRequest(webrequest, new Online.OnWebRequestResponse(OnConfigurationReceived), callback);
			}
			return error;
		}

		/// <summary>
		/// Reads configuration.platformConfig.spaceId and falls back to an empty string. The
		/// callback receives the error whether or not parsing took place.
		/// </summary>
		public void OnConfigurationReceived(UnityWebRequest request, System.Object requestData)
		{
			OnlineError error = OnlineRequestManager.GetErrorFromResponse(request);
			if (error == OnlineError.ErrorNone)
			{
				fsData data;
				fsJsonParser.Parse(request.downloadHandler.text, out data);
				Dictionary<string, fsData> dataDictionary = data.AsDictionary;
				Dictionary<string, fsData> configurationDictionary = dataDictionary["configuration"].AsDictionary;
				Dictionary<string, fsData> productionPlatformConfigDocument = configurationDictionary["platformConfig"].AsDictionary;
				OnlineConfiguration.vallaraApplicationSpaceId = JSONUtils.ParseString("spaceId", productionPlatformConfigDocument, string.Empty);
			}
			if (requestData != null)
			{
				((OnConfigurationReceivedDelegate)requestData)(error);
			}
		}

		/// <summary>
		/// Credentials go in a Basic Authorization header as base64 of "email:password", with an
		/// empty JSON object as the body.
		/// </summary>
		public OnlineError RequestAuthentication(OnAuthenticationReceivedDelegate callback, string email, string password)
		{
			OnlineError error = CheckUbiservicesConnection(false);
			if (error == OnlineError.ErrorNone)
			{
				string url = OnlineConfiguration.vallaraServicesAddress + "/v3/profiles/sessions";

				byte[] authData = Encoding.UTF8.GetBytes(email + ":" + password);
				string base64AuthData = System.Convert.ToBase64String(authData);

				UnityWebRequest webrequest = OnlineRequestManager.CreateVallaraPOSTRequest(url, false, "{}");
				webrequest.SetRequestHeader("Authorization", "Basic " + base64AuthData);

				OnDemandSingletonMonoBehaviour<Online>.Instance.request.RunWebRequest(webrequest, new Online.OnWebRequestResponse(OnAuthenticationReceived), callback);
			}
			return error;
		}

		public OnlineError RequestGameCenterAuthentication(OnAuthenticationReceivedDelegate callback, string signature, string salt, string gcName, string gcId, long timestamp, string publicKeyUrl, string bundleId)
		{
			OnlineError error = CheckUbiservicesConnection(false);
			if (error == OnlineError.ErrorNone)
			{
				string url = OnlineConfiguration.vallaraServicesAddress + "/v3/profiles/sessions";

				fsData authDocument = fsData.CreateDictionary();
				// Backslashes in the player name are doubled before the document is serialized.
				authDocument.AsDictionary.Add("nameonplatform", new fsData(gcName.Replace("\\","\\\\")));
				authDocument.AsDictionary.Add("playerId", new fsData(gcId));
				authDocument.AsDictionary.Add("timestamp", new fsData(timestamp));
				authDocument.AsDictionary.Add("publicKeyUrl", new fsData(publicKeyUrl));
				authDocument.AsDictionary.Add("signature", new fsData(signature));
				authDocument.AsDictionary.Add("salt", new fsData(salt));
				authDocument.AsDictionary.Add("bundleId", new fsData(bundleId));

				string authJson = fsJsonPrinter.CompressedJson(authDocument); //Do not print string as "{ "email": "" }" since we do not have enough header space

				byte[] authData = Encoding.UTF8.GetBytes(authJson);
				string base64AuthData = System.Convert.ToBase64String(authData);

				UnityWebRequest webrequest = OnlineRequestManager.CreateVallaraPOSTRequest(url, false, "{}");
				// The compressed JSON, base64 encoded, is sent in the Authorization header behind
				// the "gamecenter t=" scheme.
				webrequest.SetRequestHeader("Authorization", "gamecenter t=" + base64AuthData);

				Debug.Log("login with: " + gcId + ", " + gcName);

				OnDemandSingletonMonoBehaviour<Online>.Instance.request.RunWebRequest(webrequest, new Online.OnWebRequestResponse(OnAuthenticationReceived), callback);
			}
			return error;
		}

		public OnlineError RequestGoogleAuthentication(OnAuthenticationReceivedDelegate callback, string authCode)
		{
			Debug.Log("RequestGoogleAuthentication");
			OnlineError error = CheckUbiservicesConnection(false);
			if (error == OnlineError.ErrorNone)
			{
				// The code is sent as base64 of "code=<authCode>" under the "googlegames t="
				// scheme, to the v2 sessions endpoint rather than v3.
				string authcodeEntry = "code=" + authCode;
				byte[] authCodeData = Encoding.UTF8.GetBytes(authcodeEntry);
				string base64AuthCode = System.Convert.ToBase64String(authCodeData);

				string url = OnlineConfiguration.vallaraServicesAddress + "/v2/profiles/sessions";


				UnityWebRequest webrequest = OnlineRequestManager.CreateVallaraPOSTRequest(url, false, "{}");
				webrequest.SetRequestHeader("Authorization", "googlegames t=" + base64AuthCode);



				OnDemandSingletonMonoBehaviour<Online>.Instance.request.RunWebRequest(webrequest, new Online.OnWebRequestResponse(OnAuthenticationReceived), callback);
			}
			return error;
		}

		/// <summary>
		/// Handles every sign-in path. On success it reads the ticket, the username (falling back
		/// to nameOnPlatform) and the userId, and stores sessionId and profileId for later use. On
		/// failure ErrorNoAuthentication maps to InvalidAccount, anything else maps to
		/// NoConnection, and the strings are passed as empty.
		/// </summary>
		public void OnAuthenticationReceived(UnityWebRequest request, System.Object requestData)
		{
			OnlineError error = OnlineRequestManager.GetErrorFromResponse(request);
			if (error == OnlineError.ErrorNone)
			{
				fsData data;
				fsJsonParser.Parse(request.downloadHandler.text, out data);
				Dictionary<string, fsData> dataDictionary = data.AsDictionary;
				string ticket = JSONUtils.ParseString("ticket", dataDictionary, string.Empty);
				string userName = JSONUtils.ParseString("username", dataDictionary, JSONUtils.ParseString("nameOnPlatform", dataDictionary, string.Empty)); //[UCP] got less priviledges by default with v3, no more nameOnPlatform field
				string userId = JSONUtils.ParseString("userId", dataDictionary, string.Empty);

				//sessionId is required to renew the authentication ticket. Keep it in memory
				OnlineConfiguration.vallaraSessionId = JSONUtils.ParseString("sessionId", dataDictionary, string.Empty);
				OnlineConfiguration.vallaraProfileId = JSONUtils.ParseString("profileId", dataDictionary, string.Empty);
			
				Debug.Log("logged as: " + userName + " / " + userId);

				((OnAuthenticationReceivedDelegate)requestData)(VallaraLogin.LoginResult.Successful, userId, userName, ticket);
			}
			else
			{
				if (requestData != null)
				{
					VallaraLogin.LoginResult result = (error == OnlineError.ErrorNoAuthentication) ? VallaraLogin.LoginResult.InvalidAccount : VallaraLogin.LoginResult.NoConnection;
					((OnAuthenticationReceivedDelegate)requestData)(result, string.Empty, string.Empty, string.Empty);
				}
			}
		}

		public OnlineError RequestRenewAuthentication(OnRenewAuthenticationReceivedDelegate callback)
		{
			OnlineError error = CheckUbiservicesConnection(false);
			if (error == OnlineError.ErrorNone)
			{
				//Generate a new ticket from the sessionId
				string url = OnlineConfiguration.vallaraServicesAddress + "/v1/profiles/sessions";

				// Sent as a PUT with an empty JSON body. The response uses the same result mapping
				// as sign-in but returns only the new ticket.
				UnityWebRequest webrequest = OnlineRequestManager.CreateVallaraPUTRequest(url, true, "{}");
				OnDemandSingletonMonoBehaviour<Online>.Instance.request.RunWebRequest(webrequest, new Online.OnWebRequestResponse(OnRenewAuthenticationReceived), callback);
			}
			return error;
		}

		public void OnRenewAuthenticationReceived(UnityWebRequest webrequest, System.Object requestData)
		{
			OnlineError error = OnlineRequestManager.GetErrorFromResponse(webrequest);
			if (error == OnlineError.ErrorNone)
			{
				fsData data;
				fsJsonParser.Parse(webrequest.downloadHandler.text, out data);
				Dictionary<string, fsData> dataDictionary = data.AsDictionary;
				string ticket = JSONUtils.ParseString("ticket", dataDictionary, string.Empty);

				((OnRenewAuthenticationReceivedDelegate)requestData)(VallaraLogin.LoginResult.Successful, ticket);
			}
			else
			{
				if (requestData != null)
				{
					VallaraLogin.LoginResult result = (error == OnlineError.ErrorNoAuthentication) ? VallaraLogin.LoginResult.InvalidAccount : VallaraLogin.LoginResult.NoConnection;
					((OnRenewAuthenticationReceivedDelegate)requestData)(result, string.Empty);
				}
			}
		}


		public OnlineError RequestFriends(OnFriendsReceivedDelegate callback)
		{
			OnlineError error = CheckUbiservicesConnection(false);
			if (error == OnlineError.ErrorNone)
			{
				string url = OnlineConfiguration.vallaraServicesAddress + "/v1/profiles/me/friends";
				UnityWebRequest webrequest = OnlineRequestManager.CreateVallaraGETRequest(url, true);
				OnDemandSingletonMonoBehaviour<Online>.Instance.request.RunWebRequest(webrequest, new Online.OnWebRequestResponse(OnFriendsReceived), callback);
			}
			return error;
		}

		/// <summary>
		/// The friends list is parsed only when the response has a "friends" key. The callback gets
		/// the error either way.
		/// </summary>
		public void OnFriendsReceived(UnityWebRequest webrequest, System.Object requestData)
		{
			OnlineError error = OnlineRequestManager.GetErrorFromResponse(webrequest);
			if (error == OnlineError.ErrorNone)
			{
				fsData data;
				fsJsonParser.Parse(webrequest.downloadHandler.text, out data);
				Dictionary<string, fsData> dataDictionary = data.AsDictionary;
				if (dataDictionary.ContainsKey("friends"))
				{
					List<fsData> friendsDataList = dataDictionary["friends"].AsList;
					ParseUPLayFriends(friendsDataList);
				}
			}
			if (requestData != null)
			{
				((OnFriendsReceivedDelegate)requestData)(error);
			}
		}

		public void RequestProfiles(OnProfilesReceivedDelegate callback, List<OnlineProfile> profiles)
		{
			ProfileQueryData data = new ProfileQueryData();
			data.callback = callback;
			data.profiles = profiles;
			RequestProfilesInternal(data);
		}

		/// <summary>
		/// Puts the ids of up to 20 NotResolved profiles into one comma-separated query and marks
		/// them Resolving, so the next batch skips them. For example, 45 unresolved profiles go out
		/// in batches of 20, 20 and 5.
		/// </summary>
		private void RequestProfilesInternal(ProfileQueryData requestData)
		{
			string url = OnlineConfiguration.vallaraServicesAddress + "/v1/profiles?profileId=";
			int profileCount = 0;
			foreach (var profile in requestData.profiles)
			{
				if (profile.status == OnlineProfile.Status.NotResolved)
				{
					if (profileCount > 0)
					{
						url += ",";
					}
					url += profile.profileId;
					profile.status = OnlineProfile.Status.Resolving;
					profileCount++;
					if (profileCount >= 20)
					{
						break;
					}
				}
			}

			UnityWebRequest request = OnlineRequestManager.CreateVallaraGETRequest(url, true);
			OnDemandSingletonMonoBehaviour<Online>.Instance.request.RunServiceRequestRDV(request, new Online.OnWebRequestResponse(OnProfilesReceived), requestData, false);
		}

		/// <summary>
		/// Every returned profile is added to the profile manager. Each profile in this batch is
		/// then resolved from the cache if present, or marked Failed if not. If NotResolved
		/// profiles remain, the next batch is sent and the method returns, so the callback fires
		/// once: after the last batch, or at once on an error.
		/// </summary>
		public void OnProfilesReceived(UnityWebRequest webrequest, System.Object requestData)
		{
			OnlineError error = OnlineRequestManager.GetErrorFromResponse(webrequest);
			ProfileQueryData profileData = (ProfileQueryData)requestData;

			if (error == OnlineError.ErrorNone)
			{
				fsData data;
				fsJsonParser.Parse(webrequest.downloadHandler.text, out data);
				Dictionary<string, fsData> dataDictionary = data.AsDictionary;
				if (dataDictionary.ContainsKey("profiles"))
				{
					List<fsData> profilesDataList = dataDictionary["profiles"].AsList;
					foreach (var profileEntry in profilesDataList)
					{
						OnDemandSingletonMonoBehaviour<Online>.Instance.profileManager.AddProfile(JSONUtils.ParseString("profileId", profileEntry.AsDictionary, string.Empty), JSONUtils.ParseString("nameOnPlatform", profileEntry.AsDictionary, string.Empty));
					}

				}

				int unresolved = 0;
				foreach (var profile in profileData.profiles)
				{
					if (profile.status == OnlineProfile.Status.NotResolved)
					{
						unresolved++;
					}
					if (profile.status == OnlineProfile.Status.Resolving)
					{
						var cacheEntry = OnDemandSingletonMonoBehaviour<Online>.Instance.profileManager.cache.Get(profile.profileId);
						if (cacheEntry != null)
						{
							profile.name = cacheEntry.name; 
							profile.status = OnlineProfile.Status.Resolved;
						}
						else
						{
							profile.status = OnlineProfile.Status.Failed; 
						}
					}
				}
				if (unresolved > 0)
				{
					RequestProfilesInternal(profileData);
					return;
				}
			}
			if (profileData.callback != null)
			{
				profileData.callback(error);
			}
		}

		/// <summary>
		/// Only entries whose state is "Friends" are passed on to the friend manager, using their
		/// pid and username.
		/// </summary>
		private void ParseUPLayFriends(List<fsData> data)
		{
			foreach (var friend in data)
			{
				var dataDictionary = friend.AsDictionary;
				//Only interested in confirmed friendships
				if (dataDictionary["state"].AsString == "Friends")
				{
					string friendUPlayId = dataDictionary["pid"].AsString;
					string userName = dataDictionary["username"].AsString;
					SocialManager.FriendManager.AddUPlayFriend(friendUPlayId, userName);
				}
			}
		}

		/// <summary>
		/// The ticket is checked before the network, so a missing ticket reports
		/// ErrorNoAuthentication even when offline. Every call in this class passes false.
		/// </summary>
		public static OnlineError CheckUbiservicesConnection(bool needAuthentication)
		{
			if (needAuthentication && string.IsNullOrEmpty(OnDemandSingletonMonoBehaviour<Online>.Instance.vallaraAuthentication.GetAuthenticationTicket()))
			{
				return OnlineError.ErrorNoAuthentication;
			}
			if (!OnDemandSingletonMonoBehaviour<Online>.Instance.CheckNetworkConnection())
			{
				return OnlineError.ErrorNoConnection;
			}
			return OnlineError.ErrorNone;
		}

		/// <summary>
		/// Appends the service name to the RDV address, and appends "/v1" as well for
		/// direct-address sandboxes.
		/// </summary>
		public static string GetServiceURL(string serviceName)
		{
			string url = OnlineConfiguration.rdvServerAddress + "/" + serviceName;
			if ( GetActiveSandboxConfiguration().directAddress )
			{
				url += "/v1";
			}
			return url;
		}

		public static SandboxConfiguration GetActiveSandboxConfiguration()
		{
			return OnlineConstants.RDVSandboxConfig[Ubiservices.GetSandboxConfigurationIndex()];
		}

		/// <summary>
		/// The stored index is read back only when AutoBuilderVersion.CanChooseGameServer is true.
		/// </summary>
		public static void SetSandboxConfiguration(int index)
		{
			PlayerPrefs.SetInt("Vallara_SandboxIndex", index);
		}

		public static int GetSandboxConfigurationIndex()
		{
			if (AutoBuilderVersion.CanChooseGameServer)
			{
				// The modulo keeps a stored index within the table. With 5 configurations, a
				// stored 7 selects index 2.
				return PlayerPrefs.GetInt("Vallara_SandboxIndex", GetDefaultSandboxIndex()) % OnlineConstants.RDVSandboxConfig.Length;
			}
			return GetDefaultSandboxIndex();
		}

		/// <summary>
		/// Returns the first configuration whose address equals DefaultGameServer, or the fixed
		/// index 3 when none match.
		/// </summary>
		public static int GetDefaultSandboxIndex()
		{
			for (int i = 0; i < OnlineConstants.RDVSandboxConfig.Length ; ++i)
			{
				if (OnlineConstants.RDVSandboxConfig[i].address == AutoBuilderVersion.DefaultGameServer)
				{
					return i;
				}
			}

			return 3;
		}
	}
}
