using UnityEngine;

namespace DragonFireHost
{
	/// <summary>
	/// What the phone itself sends the game: its back key, the app sent to the background and
	/// brought back, and the app brought back by opening one of its notifications. A typed line
	/// names one: "device back", "device background", "device foreground", "device notification
	/// 2" (the notification's id).
	/// </summary>
	public static class Device
	{
		public const string LinePrefix = "device ";

		/// <summary>
		/// Sends what a typed device line names; false for any other line.
		/// </summary>
		public static bool Send(string line)
		{
			switch (line)
			{
				case LinePrefix + "back":
					PressBack();
					return true;
				case LinePrefix + "background":
					ToBackground();
					return true;
				case LinePrefix + "foreground":
					ToForeground();
					return true;
			}
			int id;
			if (line.StartsWith(LinePrefix + "notification ") && int.TryParse(line.Substring((LinePrefix + "notification ").Length), out id) && AndroidDevice.scheduledNotifications.ContainsKey(id))
			{
				OpenNotification(id);
				return true;
			}
			return false;
		}

		/// <summary>
		/// The key goes down for a frame and comes up on the next, where the game reads it.
		/// </summary>
		public static void PressBack()
		{
			Input.SetKey(KeyCode.Escape, true);
			EngineHost.RunFrame();
			Input.SetKey(KeyCode.Escape, false);
			EngineHost.RunFrame();
		}

		public static void ToBackground()
		{
			PlayerLoop.BroadcastApplicationMessage("OnApplicationFocus", false);
			PlayerLoop.BroadcastApplicationMessage("OnApplicationPause", true);
		}

		public static void ToForeground()
		{
			PlayerLoop.BroadcastApplicationMessage("OnApplicationPause", false);
			PlayerLoop.BroadcastApplicationMessage("OnApplicationFocus", true);
		}

		public static void OpenNotification(int id)
		{
			AndroidDevice.OpenNotification(id);
		}
	}
}
