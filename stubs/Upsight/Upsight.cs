// Stand-in for the push and analytics SDK's Upsight class: registration for push notifications is kept, and no message ever arrives (there is no network).
public static class Upsight
{
	internal static bool registeredForPush;

	public static void registerForPushNotifications()
	{
		registeredForPush = true;
	}

	public static void unregisterForPushNotifications()
	{
		registeredForPush = false;
	}
}
