using UnityEngine;

namespace PrivoTro.DragonFire
{
	/// <summary>
	/// The player's online session. Once the asset bundles are ready it logs in, then, once the
	/// configs are loaded, starts the game session that brings the player's data, broadcasting
	/// "OnlineLoginCompleted" when the data is in or "OnlineLoginFailed" when either step fails. A refused login is tried again once another
	/// login is stored; a lost connection is retried until the server answers again.
	/// </summary>
	public class OnlineSession
	{
		enum State
		{
			Idle,
			WaitingForLogin,
			LoggingIn,
			LoggedIn,
			Starting,
			Started,
			Reconnecting
		}

		const float ReconnectInterval = 5f;

		public VallaraLogin vallaraLogin = new VallaraLogin();

		State state = State.Idle;
		bool startedOnce;
		/// <summary>
		/// The stored login that was refused, kept until another one is stored.
		/// </summary>
		string refusedLogin;
		bool analyticsStarted;
		bool reconnectRequestPending;
		float nextReconnectTime;

		public OnlineSession()
		{
			Messenger.AddListener("ASSET_BUNDLES_READY", OnAssetBundlesReady);
			Messenger.AddListener("ConfigsLoaded", OnConfigsLoaded);
		}

		public bool HasStarted()
		{
			return state == State.Started || state == State.Reconnecting;
		}

		public bool IsConnected()
		{
			return state == State.Started;
		}

		public bool IsWaitingForServerConnection()
		{
			return state == State.Reconnecting;
		}

		/// <summary>
		/// Logs in with the stored login, or waits until there is one. A ticket that is still
		/// valid is used as it is.
		/// </summary>
		public void StartSession()
		{
			if (state != State.Idle && state != State.WaitingForLogin)
			{
				return;
			}
			startedOnce = true;
			refusedLogin = null;
			if (!VallaraLogin.HasLogin())
			{
				state = State.WaitingForLogin;
				return;
			}
			state = State.LoggingIn;
			if (vallaraLogin.CheckLogin(OnLoginCompleted))
			{
				OnLoginCompleted(VallaraLogin.LoginResult.Successful);
			}
		}

		/// <summary>
		/// Forgets the game session and every queued request; the ticket is kept.
		/// </summary>
		public void ResetGameSession()
		{
			state = State.Idle;
			reconnectRequestPending = false;
			Online.Instance.request.Reset();
			Online.Instance.progressManager.Reset();
			Online.Instance.battleManager.Reset();
		}

		public void RetryLogin()
		{
			ResetGameSession();
			StartSession();
		}

		public void LogoutVallara()
		{
			vallaraLogin.Logout();
			RetryLogin();
		}

		public void SetLocalFacebookProfile(string profileId, string profileName)
		{
			OnlineConfiguration.localFacebookProfile.profileId = profileId;
			OnlineConfiguration.localFacebookProfile.name = profileName;
			OnlineConfiguration.localFacebookProfile.profileType = OnlineProfile.Type.Facebook;
		}

		/// <summary>
		/// Starts when a login has been stored, when a refused one has been replaced, and for the
		/// first time when the bundles were ready before this session existed.
		/// </summary>
		public void Update()
		{
			if ((state == State.WaitingForLogin && VallaraLogin.HasLogin())
				|| (state == State.Idle && refusedLogin != null && refusedLogin != StoredLogin())
				|| (state == State.Idle && !startedOnce && OnDemandSingletonMonoBehaviour<AssetManagement>.Instance.AssetBundleManager.IsRequiredBundlesLoaded()))
			{
				StartSession();
			}
			else if (state == State.Reconnecting && !reconnectRequestPending && Time.realtimeSinceStartup >= nextReconnectTime)
			{
				Reconnect();
			}
		}

		/// <summary>
		/// Called for a request that could not reach the server or whose ticket was refused.
		/// </summary>
		public void OnConnectionLost(OnlineError error)
		{
			if (error == OnlineError.ErrorNoAuthentication)
			{
				Online.Instance.vallaraAuthentication.InvalidateTicket();
			}
			if (state == State.Started)
			{
				state = State.Reconnecting;
				nextReconnectTime = Time.realtimeSinceStartup + ReconnectInterval;
				Messenger<bool>.Broadcast("OnlineConnectionStatus", false);
			}
		}

		void OnAssetBundlesReady()
		{
			if (state == State.Idle)
			{
				StartSession();
			}
		}

		void OnConfigsLoaded()
		{
			if (state == State.LoggedIn)
			{
				StartGameSession();
			}
		}

		void OnLoginCompleted(VallaraLogin.LoginResult result)
		{
			if (state == State.Reconnecting)
			{
				reconnectRequestPending = false;
				if (result == VallaraLogin.LoginResult.Successful)
				{
					Reconnect();
				}
				else
				{
					nextReconnectTime = Time.realtimeSinceStartup + ReconnectInterval;
				}
				return;
			}
			if (state != State.LoggingIn)
			{
				return;
			}
			if (result != VallaraLogin.LoginResult.Successful)
			{
				state = State.Idle;
				refusedLogin = StoredLogin();
				Messenger<VallaraLogin.LoginResult>.Broadcast("OnlineLoginFailed", result);
				return;
			}
			state = State.LoggedIn;
			if (!analyticsStarted)
			{
				// The analytics configuration is asked for the space that the application's
				// configuration names.
				analyticsStarted = true;
				if (Online.Instance.vallaraServiceClient.RequestApplicationConfiguration(OnApplicationConfigurationReceived) != OnlineError.ErrorNone)
				{
					OnApplicationConfigurationReceived(OnlineError.ErrorNoConnection);
				}
			}
			if (OnDemandSingletonMonoBehaviour<GameManagers>.Instance.ConfigsLoaded)
			{
				StartGameSession();
			}
		}

		void OnApplicationConfigurationReceived(OnlineError error)
		{
			OnDemandSingletonMonoBehaviour<DNAManager>.Instance.InitializeDNA();
		}

		static string StoredLogin()
		{
			return (int)VallaraLogin.GetLoginType() + "\n" + PlayerPrefs.GetString(VallaraLogin.SettingsVallaraEmailKey) + "\n" + PlayerPrefs.GetString(VallaraLogin.SettingsVallaraPasswordKey);
		}

		/// <summary>
		/// The session reply carries the player's data, which is parsed against the loaded configs.
		/// </summary>
		void StartGameSession()
		{
			state = State.Starting;
			if (Online.Instance.rdvSessionClient.RequestStartSession(OnGameSessionStarted) != OnlineError.ErrorNone)
			{
				OnGameSessionStarted(RDVService.Error.NoConnection);
			}
		}

		void OnGameSessionStarted(RDVService.Error error)
		{
			if (state != State.Starting)
			{
				return;
			}
			if (error == RDVService.Error.NoError)
			{
				state = State.Started;
				Messenger<bool>.Broadcast("LevelStatusLoaded", true);
				Messenger.Broadcast("OnlineLoginCompleted");
			}
			else
			{
				state = State.LoggedIn;
				Messenger<bool>.Broadcast("LevelStatusLoaded", false);
				Messenger<VallaraLogin.LoginResult>.Broadcast("OnlineLoginFailed", error == RDVService.Error.SessionGeoBlocked ? VallaraLogin.LoginResult.GeoBlocked : VallaraLogin.LoginResult.NoConnection);
			}
		}

		/// <summary>
		/// Logs in again if the ticket was refused, else asks the time service whether the server
		/// answers.
		/// </summary>
		void Reconnect()
		{
			reconnectRequestPending = true;
			if (string.IsNullOrEmpty(Online.Instance.vallaraAuthentication.GetAuthenticationTicket()))
			{
				if (!vallaraLogin.Login(OnLoginCompleted))
				{
					reconnectRequestPending = false;
					nextReconnectTime = Time.realtimeSinceStartup + ReconnectInterval;
				}
				return;
			}
			string url = Ubiservices.GetServiceURL("timeservice") + "/time";
			Online.Instance.request.RunWebRequest(OnlineRequestManager.CreateVallaraGETRequest(url, false), Online.Instance.rdvTimeServiceClient.OnTimeReceived, new RDVTimeService.OnTimeReceovedDelegate(OnReconnectTimeReceived));
		}

		void OnReconnectTimeReceived(OnlineError error, uint time)
		{
			reconnectRequestPending = false;
			if (state != State.Reconnecting)
			{
				return;
			}
			if (error == OnlineError.ErrorNone)
			{
				state = State.Started;
				Messenger<bool>.Broadcast("OnlineConnectionStatus", true);
			}
			else
			{
				nextReconnectTime = Time.realtimeSinceStartup + ReconnectInterval;
			}
		}
	}
}
