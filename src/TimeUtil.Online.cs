namespace PrivoTro.DragonFire
{
	public static partial class TimeUtil
	{
		/// <summary>
		/// Seconds from the server's clock now until timeStamp; 0 once it has passed.
		/// </summary>
		public static uint RemainingSecondsToOnlineTime(uint timeStamp)
		{
			long now = OnDemandSingletonMonoBehaviour<Online>.Instance.GetTime();
			return timeStamp > now ? (uint)(timeStamp - now) : 0;
		}
	}
}
