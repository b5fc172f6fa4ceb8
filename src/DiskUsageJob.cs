/*
 * Reports free disk space and the application's own disk usage through the DiskUsageData message.
 * The constructor broadcasts both values, read synchronously from NativeTools. Run broadcasts the
 * stored fields once no worker thread is alive.
 */
using System.Threading;
using System.Collections;
using UnityEngine;

namespace PrivoTro.DragonFire
{
    public class DiskUsageJob : JobBase
    {
        Thread thread;
        /// <summary>
        /// Both fields start at -1 as a not-yet-measured marker. They are volatile so that a write
        /// from another thread is seen by the coroutine.
        /// </summary>
        volatile float freeSpace = -1;
        volatile float usedSpace = -1;

        public DiskUsageJob()
        {
            Messenger<float, float>.Broadcast("DiskUsageData", NativeTools.Instance.GetAvailableDiskSpace(), NativeTools.Instance.GetApplicationDiskSpaceUsage());
        }

        public override void Init()
        {
        }
        public override void Cleanup()
        {
            if (thread != null && thread.IsAlive)
            {
                thread.Abort();
            }
        }
        public override IEnumerator Run()
        {
            while (thread != null && thread.IsAlive)
            {
                yield return null;
            }

            Messenger<float, float>.Broadcast("DiskUsageData", freeSpace, usedSpace);
        }

        void DiskFunc()
        {
            freeSpace = NativeTools.Instance.GetAvailableDiskSpace();
            usedSpace = NativeTools.Instance.GetApplicationDiskSpaceUsage();
        }
    }
}
