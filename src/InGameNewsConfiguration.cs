/*
 * Data passed into InGameNews: the items to show, the placement name sent with tracking events,
 * and the entry time used for durations.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace PrivoTro.DragonFire
{
    public class InGameNewsConfiguration
    {
        public List<InGameNewsItem> newsItems = new List<InGameNewsItem>();
        public string newsPlacement;
        public float enterTime;
    }
}
