//Using directives
using UnityEngine;
using System;

namespace Epoch
{
    /// <summary>
    /// Epoch time handling class.
    /// </summary>
    public static class Epoch
    {
        /// <summary>
        /// Kind is Unspecified, so subtraction ignores the DateTime's kind and local times are
        /// treated as if they were UTC.
        /// </summary>
        public static readonly DateTime epochStart = new DateTime(1970, 1, 1, 0, 0, 0);

        /// <summary>
        /// Change an epoch time seconds since epoch to a DateTime
        /// </summary>
        /// <param name="secondsSinceepoch"></param>
        /// <returns>DateTime counted from the epoch start</returns>
        public static DateTime FromUnix(int secondsSinceepoch)
        {
            return epochStart.AddSeconds(secondsSinceepoch);
        }

        /// <summary>
        /// Change a datetime to epoch seconds since epoch
        /// </summary>
        /// <param name="dateTime"></param>
        /// <returns>Seconds since epoch</returns>
        public static int ToUnix(DateTime dateTime)
        {
            // The cast truncates fractional seconds toward zero, e.g. 1.9 seconds after the epoch
            // gives 1.
            return (int)(dateTime - epochStart).TotalSeconds;
        }

        /// <summary>
        /// Seconds since epoch starting time.
        /// </summary>
        /// <value>Now in epoch time.</value>
        public static int Now
        {
            get
            {
                // Uses UtcNow, so Now and ToUnix(DateTime.UtcNow) agree.
                return (int)(DateTime.UtcNow - epochStart).TotalSeconds;
            }
        }
    }
}
