namespace PrivoTro.DragonFire
{
	public class LocalNotificationConstants
	{ 

		/// <summary>
		/// Key names shared with the native side for the notification id and the deep-link uri.
		/// </summary>
		public const string LocalNotificationIdKey = "id";
		public const string LocalNotificationUriKey = "uri";
	}
}
