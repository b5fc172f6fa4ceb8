/*
 * Static helpers that compare the local network clock with timestamps from other PvP players or
 * with the last server sync. CheckTimeDriftAndTrySyncWithServer measures drift against a remote
 * timestamp and requests a server time sync when that drift is over the threshold. The threshold
 * is a configured value, or a cheat-build override, plus half the round-trip time. ResetSession
 * clears the per-session maximum, the sent flag, the sync time and the cached override.
 */
using System.Collections.Generic;
using UnityEngine;

namespace PrivoTro.DragonFire
{
    public class TimeDriftUtils
    {
        /// <summary>
        /// Only grows: the private setter ignores values at or below the current maximum, so it
        /// keeps the largest absolute drift seen since ResetSession.
        /// </summary>
        public static float currentSessionMaxTimeDrift
        {
            get
            {
                return _maxTimeDrift;
            }
            private set
            {
                if (value > _maxTimeDrift)
                {
                    _maxTimeDrift = value;
                }
            }
        }

        private const string cheatTypeName = "clock-cheat";

        private static float _maxTimeDrift;

        public static bool eventSent;

        private static float? _overrideDriftValue;

        private static float syncTreshold = 2f;

        /// <summary>
        /// Read from PlayerPrefs once and cached; ResetSession clears the cache, so the next read
        /// loads it again.
        /// </summary>
        public static float overrideDriftValue
        {
            get
            {
                if (_overrideDriftValue == null)
                {
                    _overrideDriftValue = PlayerPrefs.GetFloat("TIME_DRIFT", 0f);
                }

                return _overrideDriftValue.Value;
            }
        }

        /// <summary>
        /// In builds with cheats enabled, a positive override forces inspection on regardless of
        /// the config flag, and driftThreshold uses it in place of the configured value.
        /// </summary>
        public static bool inspectionActive
        {
            get
            {
                if (AutoBuilderVersion.EnableCheats && overrideDriftValue > 0f)
                {
                    return true;
                }

                return PVPConfigs.PVPDriftInspection;
            }
        }

        public static float driftThreshold
        {
            get
            {
                var configValue = PVPConfigs.PVPDriftThreshold;
                if (AutoBuilderVersion.EnableCheats && overrideDriftValue > 0f)
                {
                    // With an override of 0.5 and a roundTripTime of 0.2, the threshold is 0.5 +
                    // 0.1 = 0.6.
                    return overrideDriftValue + (float)(NetworkTime.roundTripTime / 2);
                }

                return configValue + (float)(NetworkTime.roundTripTime / 2);
            }
        }

        public static double lastSyncTime;

        public static void CheckTimeDriftAndTrySyncWithServer(PhotonView photonView, int senderID, double timestamp)
        {
            if (!inspectionActive)
            {
                return;
            }

            // Only timestamps from another sender are checked; the local player's own messages are
            // skipped.
            bool isOwTimeStamps = senderID != PhotonNetwork.player.ID;
            if (isOwTimeStamps)
            {
                float drift = 0f;
                if (CheckTimeDrift(NetworkTime.time, timestamp, out drift))
                {
                    // A sync is requested when more than two seconds have passed since the last
                    // one, or, with network time available, when drift is over twice the
                    // threshold.
                    if (Mathf.Abs((float)NetworkTime.GetTimePassedSince(lastSyncTime)) > syncTreshold
                        || (NetworkTime.timeIsAvailable && drift > driftThreshold * 2))
                    {
                        if (AutoBuilderVersion.EnableCheats)
                        {
                            Debug.Log("****** Request server sync *********");
                        }

                        RequestServerSyncTime();
                    }
                }
            }
        }

        public static void RequestServerSyncTime()
        {
            // The time is recorded before the sync request, so TimeDriftingInspector can compare
            // the post-sync network time against it.
            lastSyncTime = NetworkTime.time;
            NetworkTime.SyncServerTimestamp();
        }

        /// <summary>
        /// drift returns the raw difference, or its absolute value when normalized is true. The
        /// session maximum and the threshold test always use the absolute value: a difference of -3
        /// leaves drift at -3 when unnormalized, but 3 is compared.
        /// </summary>
        public static bool CheckTimeDrift(double timeStampA, double timestampB, out float drift, bool normalized = true)
        {
            drift = (float)NetworkTime.GetTimeDifference(timeStampA, timestampB);
            var fixedDrift = Mathf.Abs(drift);
            if (normalized)
            {
                drift = fixedDrift;
            }

            if (AutoBuilderVersion.EnableCheats)
            {
                Debug.Log("****** Time drift ****** Drift: " + drift + " gametime: " + BattleField.Instance.handler.Logic.gameTime + " " + NetworkTime.time);
            }

            currentSessionMaxTimeDrift = fixedDrift;
            return fixedDrift > driftThreshold;
        }

        /// <summary>
        /// The event is logged at most once per session; eventSent blocks repeats until
        /// ResetSession.
        /// </summary>
        public static void SendCheatEvent()
        {
            if (!eventSent)
            {
                Debug.Log("****** Cheat event sent *******");
                eventSent = true;
                var eventKeyValue = new Dictionary<string, object>();
                eventKeyValue.Add("cheattype", cheatTypeName);
                eventKeyValue.Add("cheatvalue", 0);
                EventTrackingManager.Instance.LogCustomEvent("custom.player.cheat", eventKeyValue);
            }
        }

        public static void ResetSession()
        {
            _maxTimeDrift = 0f;
            eventSent = false;
            lastSyncTime = 0;
            _overrideDriftValue = null;
        }
    }
}
