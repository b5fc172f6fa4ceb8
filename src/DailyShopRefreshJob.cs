/*
 * Asks the store to refresh the items of this shop's type and, if a request goes out, shows a
 * "Connecting" popup. It waits for the refreshed message, reloads the shop's items and closes the
 * popup. Init must subscribe before Run, since only the handler ends the wait; Cleanup
 * unsubscribes.
 */
using System.Collections;
using UnityEngine;

namespace PrivoTro.DragonFire
{
    public class DailyShopRefreshJob : JobBase
    {
        private bool dailyShopRefresed;
        StoreConstants.DailyShopType type;
        private DailyShop dailyShop;
        
        public DailyShopRefreshJob(DailyShop dailyShop)
        {
            type = dailyShop.shopType;
            this.dailyShop = dailyShop;
        }

        public override void Init()
        {
            Messenger<RDVService.Error>.AddListener("StoreDailyShopRefreshed", OnDailyShopRefresed);
        }
        public override void Cleanup()
        {
            Messenger<RDVService.Error>.RemoveListener("StoreDailyShopRefreshed", OnDailyShopRefresed);
        }
        
        /// <summary>
        /// The error carried by the message is ignored, so any reply ends the wait.
        /// </summary>
        private void OnDailyShopRefresed(RDVService.Error error)
        {
            dailyShopRefresed = true;
        }

        public override IEnumerator Run()
        {
            // Resets the flag so a message from an earlier run cannot end this wait early.
            dailyShopRefresed = false;
            
            // When RefreshItems returns false, no popup is shown and the job ends at once.
            if (Store.Instance.dailyShop.RefreshItems(type))
            {
                yield return ShowAsyncMessagePopup("Connecting");
                
                // Polls once per frame; if the message never arrives, this loop never ends.
                while (!dailyShopRefresed)
                {
                    yield return new WaitForEndOfFrame();
                }
                
                yield return JobManager.Instance.StartCoroutine(dailyShop.LoadItemsDailyShop());
                yield return CloseAsyncMessagePopup();
            }
        }
    }
}
