/*
 * Holds one row of log text and draws it as a horizontal line of labels. The static Log methods
 * wrap their arguments in an instance and pass it, with its tag, to OnLog subscribers. Outside
 * debug builds they do nothing.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace PrivoTro.DragonFire
{
    public class DebugViewLog
    {
        public static event Action<string, DebugViewLog> OnLog;

        public readonly string[] entries;
        public float timeStamp = Time.fixedTime;

        public DebugViewLog(params string[] list)
        {
            entries = list;
            // This overwrites the fixedTime initializer, so the stored time is Time.time at
            // creation.
            timeStamp = UnityEngine.Time.time;
        }

        public virtual void OnGUI()
        {
            GUILayout.BeginHorizontal();
            foreach (var item in entries)
            {
                GUILayout.Label(item);
            }
            GUILayout.EndHorizontal();
        }

        public static void Log(string tag, params string[] list)
        {
            if (UnityEngine.Debug.isDebugBuild && OnLog != null)
            {
                OnLog(tag, new DebugViewLog(list));
            }
        }

        public static void Log(string tag, params object[] list)
        {
            if (UnityEngine.Debug.isDebugBuild)
            {
                // ToString is called on each element, so every element must be non-null. The
                // strings then go to the other overload, which also requires an OnLog subscriber.
                Log(tag, list.Select((obj) => obj.ToString()).ToArray());
            }
        }
    }
}
