namespace PrivoTro.DragonFire {
    /// <summary>
    /// Photon actor numbers for the two players in a room.
    /// </summary>
    public class PhotonActorID
    {
        public const int PlayerA = 1;
        public const int PlayerB = 2;
    }

    /// <summary>
    /// Provides tools for accessing network time and comparing it to other network times.
    /// </summary>
    public static class NetworkTime 
    {
        /// <summary>
        /// Photon's timestamp is a 32-bit millisecond counter, so network time wraps at 4294967.295
        /// seconds back to 0.
        /// </summary>
        private const double WrapAroundValue = 4294967.295d;
        private static double lastTime = 0.0f;

        /// <summary>
        /// Times within 60 seconds of either end are treated as having crossed the wrap.
        /// </summary>
        private static double WrapAroundMargin = 60.0d;

        private static bool _timeIsAvailable = true;

        /// <summary>
        /// Tells whether the last read of the network time got a valid timestamp from the server.
        /// </summary>
        public static bool timeIsAvailable
        {
            get
            {
                return _timeIsAvailable;
            }
            private set
            {
                NetworkTime._timeIsAvailable = value;
            }
        }

        /// <summary>
        /// Returns RoundTripTime of the client in seconds.
        /// </summary>
        public static double roundTripTime
        {
            get
            {
                // get time in seconds
                return PhotonNetwork.networkingPeer.RoundTripTime /1000.0d;
            }
        }

        /// <summary>
        /// Returns the offset-compensated timestamp from remote server.
        /// </summary>
        public static double time
        {
            get
            {
                if (PhotonNetwork.time > 0)
                {
                    NetworkTime.timeIsAvailable = true;

                    NetworkTime.lastTime = PhotonNetwork.time;
                    return PhotonNetwork.time;
                }

                NetworkTime.timeIsAvailable = false;
                // With no server time, returns the last good value; WrapTime leaves it unchanged
                // because both arguments are equal.
                return NetworkTime.WrapTime(NetworkTime.lastTime, NetworkTime.lastTime);
            }
        }

        public static void SyncServerTimestamp()
        {
            if (PhotonNetwork.connected)
            {
                PhotonNetwork.FetchServerTimestamp();
            }
        }

        /// <summary>
        /// Evaluates if a time equals the current NetworkTime.
        /// </summary>
        public static bool IsEqual(double value)
        {
            // Exact double comparison, so only an identical timestamp counts.
            return ((value) == NetworkTime.time);
        }

        /// <summary>
        /// Evaluates if the current NetworkTime is greater than a certain time.
        /// </summary>
        public static bool IsGreaterThan(double value)
        {
            return NetworkTime.IsTimePassed(value, NetworkTime.time);
        }

        /// <summary>
        /// Evaluates if the current NetworkTime is less than a certain time.
        /// </summary>
        public static bool IsLessThan(double value)
        {
            return !NetworkTime.IsTimePassed(value, NetworkTime.time);
        }

        /// <summary>
        /// Subtracts a value from a time, wrapping around below zero.
        /// </summary>
        public static double SubtrackFrom(double time, double value)
        {
            // E.g. SubtrackFrom(10, 30) gives -20 + 4294967.295 = 4294947.295.
            double moveTimeBackWithValue = time - value;
            if (moveTimeBackWithValue < 0)
            {
                // crossed the time 0, happens in the end of the round for example
                moveTimeBackWithValue += NetworkTime.WrapAroundValue;
            }
            return moveTimeBackWithValue;
        }

        /// <summary>
        /// Adds a value to a time, wrapping around past the maximum.
        /// </summary>
        public static double AddTo(double time, double value)
        {
            // E.g. AddTo(4294960, 20) gives 4294980 - 4294967.295 = 12.705.
            double moveTimeForwardWithValue = time + value;
            if (moveTimeForwardWithValue > NetworkTime.WrapAroundValue)
            {
                // crossed the time 0, happens in the end of the round for example
                moveTimeForwardWithValue -= NetworkTime.WrapAroundValue;
            }
            return moveTimeForwardWithValue;
        }

        public static double GetTimePassedSince(double? value)
        {
            if (value == null)
            {
                return 0.0d;
            }
            double timeNow = NetworkTime.time;
            // A null start counts as no time passed.
            return NetworkTime.WrapTime(timeNow, value.Value) - value.Value;
        }

        public static double GetTimeDifference(double timeThen, double timeNow)
        {
            return WrapTime(timeNow, timeThen) - timeThen;    
        }

        private static bool IsTimePassed(double time, double timeNow)
        {
            // A negative time is only logged, and the comparison still runs.
            if (time < 0)
            {
                UnityEngine.Debug.LogError("NetworkTime does not support negative value comparisons!");
            }
            return time < NetworkTime.WrapTime(timeNow, time);
        }

        /// <summary>
        /// Lifts timeNow by the wrap value when it is just past 0 while timeThen is just before the
        /// wrap, e.g. now 5, then 4294960 gives 4294972.295, so the difference is 12.295 seconds
        /// rather than a large negative value.
        /// </summary>
        private static double WrapTime(double timeNow, double timeThen)
        {
            if (timeNow < timeThen && timeNow < NetworkTime.WrapAroundMargin && timeThen > NetworkTime.WrapAroundValue - NetworkTime.WrapAroundMargin)
            {
                // crossed the time 0, happens in the end of the round for example
                timeNow += NetworkTime.WrapAroundValue;
            }
            return timeNow;    
        }
    }
}
