using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

namespace PrivoTro.DragonFire
{
	/// <summary>
	/// Holds the online session and one client per backend service, sends their web requests and
	/// keeps them updated. It survives scene loads.
	/// </summary>
	public class Online : OnDemandSingletonMonoBehaviour<Online>
	{
		public delegate void OnWebRequestResponse(UnityWebRequest request, object requestData);

		/// <summary>
		/// The Unix epoch in UTC; GetTime counts seconds from it.
		/// </summary>
		private static readonly DateTime epochStart = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

		public OnlineSession onlineSession;
		public OnlineRequestManager request = new OnlineRequestManager();
		public OnlineProgressManager progressManager = new OnlineProgressManager();
		public OnlineBattleManager battleManager = new OnlineBattleManager();
		public OnlineProfileManager profileManager = new OnlineProfileManager();
		public VallaraAuthentication vallaraAuthentication = new VallaraAuthentication();

		public Ubiservices vallaraServiceClient = new Ubiservices();
		public VallaraMobileManager vallaraMobileManager = new VallaraMobileManager();
		public VallaraMobileProfile vallaraMobileProfileClient = new VallaraMobileProfile();
		public VallaraMobileSession vallaraMobileSessionClient = new VallaraMobileSession();
		public VallaraMobileReceipt vallaraMobileReceiptClient = new VallaraMobileReceipt();

		public RDVSession rdvSessionClient = new RDVSession();
		public RDVTimeService rdvTimeServiceClient = new RDVTimeService();
		public RDVConfiguration rdvConfigurationClient = new RDVConfiguration();
		public RDVInventory rdvInventoryClient = new RDVInventory();
		public RDVGameState rdvGameStateClient = new RDVGameState();
		public RDVLevel rdvLevelClient = new RDVLevel();
		public RDVBattle rdvBattleClient = new RDVBattle();
		public RDVStatistic rdvStatisticClient = new RDVStatistic();
		public RDVAchievement rdvAchievementClient = new RDVAchievement();
		public RDVStore rdvStoreClient = new RDVStore();
		public RDVWallet rdvWalletClient = new RDVWallet();
		public RDVDailyShop rdvDailyShopClient = new RDVDailyShop();
		public RDVCardPack rdvCardPackClient = new RDVCardPack();
		public RDVLoot rdvLootClient = new RDVLoot();
		public RDVTechTree rdvTechTree = new RDVTechTree();
		public RDVPromoCode rdvPromoCodeClient = new RDVPromoCode();
		public RDVFriend rdvFriendClient = new RDVFriend();
		public RDVPlayerStats2 rdvPlayerStats2Client = new RDVPlayerStats2();
		public RDVPvP rdvPvPClient = new RDVPvP();
		public RDVPvPAsync rdvPvPAsyncClient = new RDVPvPAsync();
		public RDVClan rdvClanClient = new RDVClan();
		public RDVTeam rdvTeamClient = new RDVTeam();

		/// <summary>
		/// The instance survives scene loads, so sessions and clients are not rebuilt on each scene
		/// change.
		/// </summary>
		protected override bool DestroyOnLoad { get { return false; } }

		public bool cheatsEnabled
		{
			get { return AutoBuilderVersion.EnableCheats; }
		}

		protected override void OnAwake()
		{
			vallaraServiceClient.Init();
			battleManager.Init();
			// Update reads onlineSession, which exists only once OnAwake has run.
			onlineSession = new OnlineSession();
		}

		void Update()
		{
			request.Update();
			onlineSession.Update();
			progressManager.Update();
			vallaraMobileManager.Update();
		}

		/// <summary>
		/// Server time in seconds since 1970: the device clock corrected by the offset the time
		/// service measured.
		/// </summary>
		public uint GetTime()
		{
			// The cast drops the fractional part of the second.
			uint deviceTime = (uint)(DateTime.UtcNow - epochStart).TotalSeconds;
			// For example, a device time of 1000 with a delta of 5 gives 995.
			return (uint)(deviceTime - OnlineConfiguration.vallaraServerTimeDelta);
		}

		public bool CheckNetworkConnection()
		{
			// This only says that a network is available, not that any server answers.
			return Application.internetReachability != NetworkReachability.NotReachable;
		}

		/// <summary>
		/// The caller has already added the amount locally, so the server is sent the new total.
		/// </summary>
		public void CheatCoins(ItemId item, int amount)
		{
			// The total is read after the caller's local change and sent as an absolute value, so
			// sending it twice sets the same balance.
			int total = ClientMetaGame.MetaPlayer.inventory.GetItemAmount(item);
			// Items with a currency code go to the wallet service; all others go to the inventory
			// service.
			if (!string.IsNullOrEmpty(OnlineConstants.ItemIDToCurrencyCode(item)))
			{
				rdvWalletClient.RequestCheatBalance(item, total);
			}
			else
			{
				rdvInventoryClient.RequestCheatItem(item, total);
			}
		}

		public IEnumerator RunWebRequestInternal(UnityWebRequest webRequest, OnWebRequestResponse callback, object data)
		{
			float startTime = Time.realtimeSinceStartup;
			yield return webRequest.SendWebRequest();
			// The duration is in real seconds, so it is not affected by Time.timeScale.
			OnlineRequestLogger.LogRequest(webRequest, Time.realtimeSinceStartup - startTime);
			if (callback != null)
			{
				callback(webRequest, data);
			}
		}

		/// <summary>
		/// Like RunWebRequestInternal, and a lost connection or a refused ticket also puts the
		/// session into reconnection before the callback runs.
		/// </summary>
		public IEnumerator RunWebRequestInternalRDV(UnityWebRequest webRequest, OnWebRequestResponse callback, object data)
		{
			float startTime = Time.realtimeSinceStartup;
			yield return webRequest.SendWebRequest();
			OnlineRequestLogger.LogRequest(webRequest, Time.realtimeSinceStartup - startTime);
			OnlineError error = OnlineRequestManager.GetErrorFromResponse(webRequest);
			// Reconnection starts before the callback runs, so the callback already sees the
			// session in that state.
			if (error == OnlineError.ErrorNoConnection || error == OnlineError.ErrorNoAuthentication)
			{
				onlineSession.OnConnectionLost(error);
			}
			if (callback != null)
			{
				callback(webRequest, data);
			}
		}
	}
}
