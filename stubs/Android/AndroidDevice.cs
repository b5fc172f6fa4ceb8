// Stand-in for the Android device behind the Java bridge: the game's native plugin, its notification manager, the player activity and the wifi service. The licence query always answers "not licensed"; the storage permission is granted unless a test refuses it; a scheduled notification opened hands its uri to the game; the forced native crash throws.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class AndroidDevice
	{
		private const string NativeAndroid = "com.valdemex.dragonfireandroidplugin.utils.NativeAndroid";
		private const string NetworkUtil = "com.valdemex.dragonfireandroidplugin.location.NetworkUtil";
		private const string Notifications = "com.valdemex.dragonfireandroidplugin.notifications.LocalNotificationManager";
		private const string UnityPlayer = "com.unity3d.player.UnityPlayer";
		private const string Activity = "android.app.Activity";
		private const string WifiManager = "android.net.wifi.WifiManager";
		private const string WifiInfo = "android.net.wifi.WifiInfo";
		private const string Manufacturer = "unknown";
		private const string Model = "Android SDK built for x86";
		private const string Release = "9";
		private const int ApiLevel = 28;

		private static readonly HashSet<string> classes = new HashSet<string> { NativeAndroid, NetworkUtil, Notifications, UnityPlayer, Activity, WifiManager, WifiInfo };

		/// <summary>
		/// A notification waiting to be shown: its title, its delay in milliseconds and the uri
		/// that opening it hands the game.
		/// </summary>
		public sealed class Notification
		{
			public string title;
			public long delay;
			public string uri;
		}

		/// <summary>
		/// Notifications waiting to be shown, by id.
		/// </summary>
		public static readonly Dictionary<int, Notification> scheduledNotifications = new Dictionary<int, Notification>();

		private static bool storagePermissionRefused;

		/// <summary>
		/// Test hook: the storage permission is refused for this run. Nothing in the game or its
		/// start calls this.
		/// </summary>
		public static void testRefuseStoragePermission()
		{
			storagePermissionRefused = true;
		}

		internal static void Reset()
		{
			storagePermissionRefused = false;
		}

		/// <summary>
		/// The player opens a scheduled notification: it leaves the tray, the app comes back to
		/// the foreground, and the notification's activity hands its uri to the game's
		/// PushNotificationManager object, as the plugin's message to the engine does.
		/// </summary>
		public static void OpenNotification(int id)
		{
			Notification notification = scheduledNotifications[id];
			scheduledNotifications.Remove(id);
			PlayerLoop.BroadcastApplicationMessage("OnApplicationPause", false);
			PlayerLoop.BroadcastApplicationMessage("OnApplicationFocus", true);
			GameObject receiver = GameObject.Find("PushNotificationManager");
			if (receiver != null)
			{
				receiver.SendMessage("OnAppOpenedFromPush", notification.uri, SendMessageOptions.DontRequireReceiver);
			}
		}

		internal static void CheckClass(string className)
		{
			if (!classes.Contains(className))
			{
				throw new AndroidJavaException("java.lang.ClassNotFoundException: " + className);
			}
		}

		internal static object GetStatic(string className, string fieldName)
		{
			if (className == UnityPlayer && fieldName == "currentActivity")
			{
				return new AndroidJavaObject(Activity);
			}
			throw new AndroidJavaException("java.lang.NoSuchFieldError: no static field with name='" + fieldName + "' in class " + className);
		}

		internal static object Call(string className, string method, object[] args)
		{
			switch (className + "." + method)
			{
				// The licence check: this device never reports the game as licensed.
				case NativeAndroid + "._isGameLicensed":
					return false;
				case NativeAndroid + "._isGPSEnabled":
				case NativeAndroid + "._WasGameCrashed":
				case NativeAndroid + "._IsVideoPlayerActive":
					return false;
				case NativeAndroid + "._isNotificationEnabled":
					return true;
				case NativeAndroid + "._HaveStoragePermission":
					return !storagePermissionRefused;
				case NativeAndroid + "._GetVersionCode":
					return "1";
				case NativeAndroid + "._GetAvailableDiskSpace":
					return (float)(new DriveInfo(Path.GetFullPath(Application.persistentDataPath)).AvailableFreeSpace / 1048576.0);
				case NativeAndroid + "._GetDeviceManufacturer":
					return Manufacturer;
				case NativeAndroid + "._GetDeviceInfoForCSTS":
					return Manufacturer + " " + Model + ", Android " + Release + " (API " + ApiLevel + ")";
				case NativeAndroid + "._GetAdvertisingId":
					return "00000000-0000-0000-0000-000000000000";
				case NativeAndroid + "._GetSystemLanguage":
					return "en_US";
				case NativeAndroid + "._alertBoxNormal":
				case NativeAndroid + "._ShowToastMessage":
				case NativeAndroid + "._OpenUrlinWebView":
				case NativeAndroid + "._OpenCSTS":
				case NativeAndroid + "._PlayMedia":
				case NativeAndroid + "._ShareImageWithIntent":
					Debug.Log("[device] " + method + "(" + string.Join(", ", args) + ")");
					return null;
				// The plugin's forced crash: the exception it raises comes back through the bridge.
				case NativeAndroid + "._simulateNativeCrash":
					throw new AndroidJavaException("java.lang.RuntimeException: simulated native crash");
				case NativeAndroid + "._askForGPS":
				case NativeAndroid + "._askForSettings":
				case NativeAndroid + "._askForPermission":
				case NativeAndroid + "._addCertificate":
				case NativeAndroid + "._PauseMedia":
				case NativeAndroid + "._ResumeMedia":
				case NativeAndroid + "._StopMedia":
					return null;
				case NetworkUtil + "._getGeoLocation":
					return string.Empty;
				case Notifications + ".SetNotification":
				case Notifications + ".SetRepeatingNotification":
					scheduledNotifications[Convert.ToInt32(args[0])] = new Notification { title = (string)args[2], delay = Convert.ToInt64(args[1]), uri = (string)args[13] };
					return null;
				case Notifications + ".CancelNotification":
					scheduledNotifications.Remove(Convert.ToInt32(args[0]));
					return null;
				case Notifications + ".CancelAll":
					scheduledNotifications.Clear();
					return null;
				case Activity + ".getSystemService":
					return (string)args[0] == "wifi" ? new AndroidJavaObject(WifiManager) : null;
				case WifiManager + ".getConnectionInfo":
					return new AndroidJavaObject(WifiInfo);
				case WifiInfo + ".getMacAddress":
					return "02:00:00:00:00:00";
			}
			throw new AndroidJavaException("java.lang.NoSuchMethodError: no method with name='" + method + "' in class " + className);
		}
	}
}
