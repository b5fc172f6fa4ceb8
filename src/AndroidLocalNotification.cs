using UnityEngine;
using System;

namespace PrivoTro.DragonFire
{
	internal class AndroidLocalNotification {

		public enum NotificationExecuteMode {
			Inexact			=  0, //Alarms might be delayed
			Exact			=  1, //Use and schedule exact time to fire notification
			ExactAndAllowWhileIdle	=  2  //Fires the alarm even while the OS is idle
		}

		public AndroidLocalNotification () {
		}

		private static string fullClassName = "com.valdemex.dragonfireandroidplugin.notifications.LocalNotificationManager";
		private static string mainActivityClassName = "com.valdemex.dragonfireandroidplugin.DFMainActivity";


		/// <summary>
		/// Every notification from this overload gets sound, vibration, lights, a white icon colour
		/// and inexact timing, so it may fire late.
		/// </summary>
		public static void ScheduleNotification (int id, string title, string message,TimeSpan delay,string image, string uri="") {

			// The delay is truncated to whole seconds, so a 1.9 second delay schedules at 1 second
			// and anything under one second fires at once.
			ScheduleNotification (id, (int)delay.TotalSeconds, title, message, Color.white, true, true, true, image,NotificationExecuteMode.Inexact, uri);
		}



		/// <summary>
		/// Schedules a one-shot notification through the native plugin.
		/// </summary>
		/// <param name="id">Identifier for the notificaiton. Should be a value that is unique to the game.</param>
		/// <param name="title">Notification title. Maps to android <code>contentTitle</code>.</param>
		/// <param name="message">Notification message. Maps to android <code>contentText</code>.</param>
		/// <param name="delay">Time delay in seconds after which notification is going to appear</param>
		/// <param name="bgColor">Color of the notification icon.</param>
		/// <param name="sound">Setting this flag will enable the default sound for the notification.</param>
		/// <param name="vibrate">Setting this flag will make the phone vibrate.</param>
		/// <param name="lights">Setting this flag will make the LED flash.</param>
		/// <param name="bigIcon">Filename of the large icon in the drawable folder. Maps to android <code>LargeIcon</code></param>
		/// <param name="executeMode">Set notification mode (see <code>NotificationExecuteMode</code> enum for more details). Default is <code>NotificationExecuteMode.Inexact</code></param>
		static void ScheduleNotification (int id, long delay, string title, string message, Color32 bgColor,bool sound = true, bool vibrate = true, bool lights = true, string bigIcon = "", NotificationExecuteMode executeMode = NotificationExecuteMode.Inexact, string uri="") {
			// A new Java class handle is created on every call, and all calls go to the same
			// plugin manager class.
			AndroidJavaClass notificationManager = new AndroidJavaClass(fullClassName);
			if (notificationManager != null) {
				// The plugin takes milliseconds, so 90 seconds is passed as 90000. The message is
				// sent twice, and the colour is packed as 0xRRGGBB, e.g. r=255, g=128, b=0 gives
				// 16744448.
				notificationManager.CallStatic("SetNotification", id, delay*1000, title, message, message, (sound ? 1 : 0), (vibrate ? 1 : 0), (lights ? 1 : 0), bigIcon, "notif_icon", (bgColor.r * 65536 + bgColor.g * 256 + bgColor.b), (int)executeMode,mainActivityClassName,uri);
			}
		}

		static void ScheduleRepeatingNotification (int id, long delay,long timeout, string title, string message, Color32 bgColor,bool sound = true, bool vibrate = true, bool lights = true, string bigIcon = "", string uri="") {
			AndroidJavaClass notificationManager = new AndroidJavaClass(fullClassName);
			if (notificationManager != null) {
				// The delay and repeat timeout are both converted from seconds to milliseconds.
				// This path uses a different small icon name from the one-shot path.
				notificationManager.CallStatic("SetRepeatingNotification", id,delay*1000, title, message, message,timeout*1000 ,(sound ? 1 : 0), (vibrate ? 1 : 0), (lights ? 1 : 0), bigIcon, "app_icon", (bgColor.r * 65536 + bgColor.g * 256 + bgColor.b),mainActivityClassName, uri);
			}
		}

		public static void CancelLocalNotification (int id) {
			AndroidJavaClass notificationManager = new AndroidJavaClass(fullClassName);
			if (notificationManager != null) {
				notificationManager.CallStatic("CancelNotification", id);
			}
		}

		public static void CancelAllLocalNotifications () {
			AndroidJavaClass notificationManager = new AndroidJavaClass(fullClassName);
			if (notificationManager != null) {
				notificationManager.CallStatic("CancelAll");
			}
		}

		/// <summary>
		/// This does nothing, so callers that rely on it leave delivered notifications in place.
		/// </summary>
		public static void ClearLocalNotifications() {
		}


	}
}
