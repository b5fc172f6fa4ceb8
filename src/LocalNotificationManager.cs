/*
 * Keeps an enable flag per notification id in PlayerPrefs and schedules Android local
 * notifications from the game's free pack, PvP pack and daily shop timers. Pending notifications
 * are scheduled only while the app is paused or quitting; they are cancelled on start and on
 * resume. A deep-link scene name becomes a uri, which PushNotificationManager parses when the app
 * is opened from the notification.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace PrivoTro.DragonFire
{
	public class LocalNotificationManager : OnDemandSingletonMonoBehaviour <LocalNotificationManager> {
		protected override bool DestroyOnLoad { get { return false; } }

		public enum NotificationId
		{
			DailyShopItemRefreshed	= 0,
			PvPShopItemRefreshed = 1,
			FreeCardPackAvailable = 2,
			PvPCardPackAvailable = 3,
			TestNotificationForCheat = 4



		}

		/// <summary>
		/// Maps ids to localization keys. It is also the set of ids that UpdateNotificationSettings
		/// writes, so PvPShopItemRefreshed and TestNotificationForCheat never get a stored flag and
		/// read as enabled.
		/// </summary>
		readonly Dictionary<NotificationId,string> _notificationList = new Dictionary<NotificationId,string>();
		public bool isNotificationEnabled
		{
			get{ return NativeTools.Instance.IsNotificationEnabled(); }}
		public Dictionary<NotificationId, string> notificationList {
			get {
				return _notificationList;
			}
		}
		
		protected override void OnAwake ()
		{
			base.OnAwake ();
			// Clears anything left scheduled by an earlier pause or quit before the mapping is
			// filled.
			CancelAllNotifications ();

			// Dictionary.Add throws on a duplicate key, so OnAwake must run only once per
			// instance.
			_notificationList.Add(NotificationId.DailyShopItemRefreshed,"DF_NOTIF_SHOP_REFRESHED");
			_notificationList.Add(NotificationId.FreeCardPackAvailable ,"DF_NOTIF_CARDPACK_AVAILABLE");
			_notificationList.Add(NotificationId.PvPCardPackAvailable ,"DF_NOTIF_PVPPACK_AVAILABLE");
		}


		public void RequestForEnableNotification ()
		{

			// Only when the OS reports notifications disabled does it open the settings prompt and
			// register for push.
			if(!isNotificationEnabled)
			{
				NativeTools.Instance.AskForSettings(NativeToolsBase.CallBackCodes.NOTIFICATION_CODE);
				PushNotificationManager.Instance.RegisterForPushNotifications();
			}

		}	
		public void ScheduleNotification (NotificationId id, string title, string msg, TimeSpan delay, string deepLinkScene ="" ,string sound = null,string image = null) {
			 
			// The PlayerPrefs key is the enum name, such as "FreeCardPackAvailable". A missing key
			// reads as 1, so an id is enabled until UpdateNotificationSettings writes 0.
			if(PlayerPrefs.GetInt(id.ToString(),1) == 1)
			{
				Debug.Log("Scheduling Local Notification : id = "+id+": Title = "+ title+" : deepLinkScene = "+deepLinkScene+" : Delay = "+delay.TotalSeconds);
				string uri = string.Empty;
				if(!string.IsNullOrEmpty(deepLinkScene))
				{
					uri = "DragonFire://DeepLink?SceneName="+deepLinkScene;
				}
				Debug.Log ("ScheduleNotification : id.ToString() = " + id.ToString () + " : uri = " + uri);
				AndroidLocalNotification.ScheduleNotification ((int)id, title, msg, delay, image, uri );
			}
			
		}

		public void ScheduleNotification (NotificationId id, string title, string msg, int delay, string deepLinkScene ="" ,string sound = null,string image = null) {
			// The int delay is in seconds; 3600 becomes a one-hour TimeSpan, and the callee
			// converts it back through TotalSeconds.
			ScheduleNotification (id,  title,  msg, new TimeSpan (0, 0, delay), deepLinkScene,  sound,  image);
		}

		public void CancelAllNotifications () {
			
			AndroidLocalNotification.CancelAllLocalNotifications ();
			
		}
		
		public void CanceNotification (NotificationId id) {
			AndroidLocalNotification.CancelLocalNotification ((int)id);
		}
		
		public void ClearLocalNotifications () {
			AndroidLocalNotification.ClearLocalNotifications ();
		}
		
		/// <summary>
		/// On pause, the schedule is rebuilt from the current timers. On resume, the stored flags
		/// are zeroed if the OS has notifications off, and anything pending is cancelled while the
		/// app runs.
		/// </summary>
		protected void OnApplicationPause (bool pauseStatus) {
			if (pauseStatus) {

				// On app pause cancel all notifications and reschedule all the required notifications.
				CancelAllNotifications ();
				ScheduleLocalNotifications ();
			}
			else {
				if(!isNotificationEnabled)
				{
					UpdateNotificationSettings(false);
				}
				CancelAllNotifications ();
			}
			
		}
		
		/// <summary>
		/// Does the same as pausing, so the quit-time schedule reflects the latest timers.
		/// </summary>
		protected override void OnApplicationQuit () {
			
			CancelAllNotifications ();
			ScheduleLocalNotifications ();
			
		}

		/// <summary>
		/// Each timer is read in seconds, and only a positive value schedules anything. Zero or
		/// less means the reward is already available. The daily shop notification carries no deep
		/// link.
		/// </summary>
		void ScheduleLocalNotifications()
		{

			int scheduleTime = (int)ClientMetaGame.MetaPlayer.freeCardPack.TimeUntilNextFreeCardPack ();

			if(scheduleTime > 0)
			{
				ScheduleNotification (NotificationId.FreeCardPackAvailable , Application.productName, 
				                      LocalizationManager.Instance.GetText("DF_NOTIF_CARDPACK_AVAILABLE", false), scheduleTime, "DailyShopScene");
			}


			int pvpScheduleTime = (int)TimeUtil.RemainingSecondsToOnlineTime(PVP.Instance.player.data.nextRewardUnlockTime);

			if(pvpScheduleTime > 0)
			{
				ScheduleNotification (NotificationId.PvPCardPackAvailable, Application.productName, 
				                      LocalizationManager.Instance.GetText("DF_NOTIF_PVPPACK_AVAILABLE", false), pvpScheduleTime, "BoardGameStoreScene");
			}


			int dailyShopScheduleTimer = (int)Store.Instance.dailyShop.GetRemainingOfferTime(StoreConstants.DailyShopType.Main);

			if(dailyShopScheduleTimer > 0)
			{
				ScheduleNotification (NotificationId.DailyShopItemRefreshed , Application.productName,
				                      LocalizationManager.Instance.GetText("DF_NOTIF_SHOP_REFRESHED", false), dailyShopScheduleTimer); 
			}


		}
		/// <summary>
		/// Writes 1 or 0 under each mapped id name; ids missing from the mapping keep whatever they
		/// had.
		/// </summary>
		public void UpdateNotificationSettings(bool isEnabled)
		{
			foreach (KeyValuePair<LocalNotificationManager.NotificationId,string> notificationMapping in notificationList) {
				PlayerPrefs.SetInt (notificationMapping.Key.ToString (),isEnabled? 1:0);
			}
		}
	}
}
