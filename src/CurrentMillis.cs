/*
 * Gives the current UTC time as whole milliseconds since the Unix epoch; the cast to long cuts off
 * the fraction.
 */
using UnityEngine;

namespace PrivoTro.DragonFire
{
    public static class CurrentMillis
    {
        static readonly System.DateTime Jan1St1970 = new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);

        public static long Millis
        {
            get { return (long)((System.DateTime.UtcNow - Jan1St1970).TotalMilliseconds); }
        }
    }
}
