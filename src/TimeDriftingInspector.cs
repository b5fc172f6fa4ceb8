/*
 * While drift inspection is on, watches the network-time availability flag. A drop to unavailable
 * marks a pending server sync, and the next return to available compares the new network time with
 * the time stored when that sync was requested. Drift over the threshold raises the external
 * latency flag and sends the cheat event, which goes out at most once per session.
 */
using UnityEngine;

namespace PrivoTro.DragonFire
{
    public class TimeDriftingInspector : SingletonMonoBehaviour<TimeDriftingInspector>
    {
        private bool syncServerFlag = false;
        private bool lastTimeIsAvailableFlag = false;
        public float lastTimeDriftAfterServerSync = 0f;

        private void Update()
        {
            var inspectionActive = TimeDriftUtils.inspectionActive;
            if (!inspectionActive)
            {
                return;
            }

            if (lastTimeIsAvailableFlag != NetworkTime.timeIsAvailable)
            {
                lastTimeIsAvailableFlag = NetworkTime.timeIsAvailable;

                if (!lastTimeIsAvailableFlag)
                {
                    syncServerFlag = true;
                }
                else if (syncServerFlag)
                {
                    // Passing false keeps the signed difference in lastTimeDriftAfterServerSync,
                    // while the threshold test still uses its absolute value.
                    if (TimeDriftUtils.CheckTimeDrift(NetworkTime.time, TimeDriftUtils.lastSyncTime, out lastTimeDriftAfterServerSync, false))
                    {
                        PvPConnectionState.Instance.externalLatencyFlag = true;
                        if (AutoBuilderVersion.EnableCheats)
                        {
                            Debug.Log(" ***** TIME DRIFT SERVER CHEAT******* ");
                        }

                        TimeDriftUtils.SendCheatEvent();
                    }

                    syncServerFlag = false;
                    if (AutoBuilderVersion.EnableCheats)
                    {
                        Debug.Log(" ***** TIME DRIFT SERVER ******* " + lastTimeDriftAfterServerSync);
                    }
                }
            }
        }
    }
}
