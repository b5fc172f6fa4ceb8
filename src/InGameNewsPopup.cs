/*
 * Popup that shows an InGameNews list. It records when it was activated, and on close it logs one
 * impression per item, using the whole time the popup was open.
 */
using UnityEngine;
using UnityEngine.UI;

namespace PrivoTro.DragonFire
{
    /// <summary>
    /// Handles the IngameNews popup.
    /// </summary>
    public class InGameNewsPopup : Popup
    {
        //! Reference to the IngameNews prefab that is shown.
        public InGameNews inGameNews;

        /// <summary>
        /// Activation time, used for close-time durations. It is kept separate from the
        /// configuration's own enterTime, which the button clicks use.
        /// </summary>
        private float newsSceneEnterTime;

        public override void OnActivate(object param)
        {
            base.OnActivate(param);
            newsSceneEnterTime = Time.fixedTime;
            // Any other parameter type skips Init, so panels built by a previous activation stay.
            InGameNewsConfiguration data = param as InGameNewsConfiguration;
            if (data != null)
            {
                inGameNews.Init(data);
            }
        }

        public void OnCloseButtonClick()
        {
            if (inGameNews.newsConfiguration != null && inGameNews.newsConfiguration.newsItems != null)
            {
                // One duration is shared by all items. For example, opening at 3.0 and closing at
                // 10.7 logs 7 for every item.
                float currentDuration = Time.fixedTime - newsSceneEnterTime;

                foreach (InGameNewsItem item in inGameNews.newsConfiguration.newsItems)
                {
                    OnDemandSingletonMonoBehaviour<EventTrackingManager>.Instance.LogNewsImpressionEvent(item.newsId, inGameNews.newsConfiguration.newsPlacement, (int)currentDuration);
                }
            }
            Pop();
        }

        public override void OnBackKeyPressed()
        {
            // Back behaves exactly like the close button, so the impressions are logged either
            // way.
            OnCloseButtonClick();
        }
    }
}
