using System;

namespace PrivoTro.DragonFire
{
	/// <summary>
	/// Epoch time stamps (whole seconds since 1970-01-01 UTC) and countdown texts.
	/// </summary>
	public static class TimeUtil
	{
		public enum RoundTimeTo
		{
			Seconds,
			/// <summary>
			/// Leftover seconds count as a whole minute, so a running countdown never shows zero.
			/// </summary>
			Minutes,
		}

		private static readonly DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

		/// <summary>
		/// The device's clock now.
		/// </summary>
		public static uint GetEpochTimeStamp()
		{
			return DateTimeToEpochTimeStamp(DateTime.UtcNow);
		}

		/// <summary>
		/// A local time is converted to UTC first; other times are taken as UTC.
		/// </summary>
		public static uint DateTimeToEpochTimeStamp(DateTime time)
		{
			if (time.Kind == DateTimeKind.Local)
			{
				time = time.ToUniversalTime();
			}
			return (uint)((time.Ticks - epoch.Ticks) / TimeSpan.TicksPerSecond);
		}

		public static DateTime EpochTimeStampToDateTime(uint timeStamp)
		{
			return epoch.AddSeconds(timeStamp);
		}

		/// <summary>
		/// Days, hours, minutes and seconds, in that order.
		/// </summary>
		public static uint[] TimeStampToDHMSTable(uint seconds, RoundTimeTo round = RoundTimeTo.Seconds)
		{
			if (round == RoundTimeTo.Minutes)
			{
				seconds = (uint)((seconds + 59L) / 60 * 60);
			}
			return new uint[] { seconds / 86400, seconds / 3600 % 24, seconds / 60 % 60, seconds % 60 };
		}

		/// <summary>
		/// Hours, minutes and seconds as "hh:mm:ss"; the hours are not wrapped into days.
		/// </summary>
		public static string TimeStampToString(uint seconds)
		{
			return string.Format("{0:00}:{1:00}:{2:00}", seconds / 3600, seconds / 60 % 60, seconds % 60);
		}

		/// <summary>
		/// Like "1d 2h 3m 4s", leaving out the leading units that are zero ("3m 4s").
		/// </summary>
		public static string TimeStampToStringDHMS(uint seconds)
		{
			uint[] table = TimeStampToDHMSTable(seconds);
			string[] units = { "d", "h", "m", "s" };
			string text = "";
			for (int i = 0; i < table.Length; i++)
			{
				if (text.Length > 0 || table[i] > 0 || i == table.Length - 1)
				{
					text += (text.Length > 0 ? " " : "") + table[i] + units[i];
				}
			}
			return text;
		}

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
