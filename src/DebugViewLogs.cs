/*
 * A newest-first list of DebugViewLog rows with a size cap, drawn as a vertical stack by calling
 * each row's own OnGUI.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace PrivoTro.DragonFire
{
    public class DebugViewLogs : IEnumerable<DebugViewLog>
    {
        private List<DebugViewLog> logs = new List<DebugViewLog>();
        private int limit = 300;

        public DebugViewLogs(int limit = 300)
        {
            this.limit = limit;
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return logs.GetEnumerator();
        }

        public void Add(DebugViewLog log)
        {
            // Trimming happens before the insert and only while the count exceeds limit, so the
            // list can hold limit + 1 rows. With limit 300, adding to 300 rows leaves 301; each
            // later add drops the oldest row first.
            while (logs.Count > limit)
            {
                logs.RemoveAt(logs.Count - 1);
            }
            logs.Insert(0, log);
        }

        public void Clear()
        {
            logs.Clear();
        }

        public void OnScrollViewGUI()
        {
            GUILayout.BeginVertical();
            var it = GetEnumerator();
            while (it.MoveNext())
            {
                DebugViewLog item = it.Current;
                item.OnGUI();
            }
            GUILayout.EndVertical();
        }

        public IEnumerator<DebugViewLog> GetEnumerator()
        {
            return logs.GetEnumerator();
        }
    }
}
