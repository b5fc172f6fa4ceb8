/*
 * Waits up to 20 seconds of real time for the store catalog to load the daily shop's category. If
 * it loads, the shop's item loading runs through the job manager; if not, the shop's menu state is
 * popped.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace PrivoTro.DragonFire
{
    public class DailyShopLoadJob : JobBase
    {
        const float dailyShopLoadTimeout = 20f;

        DailyShop dailyShop;

        public DailyShopLoadJob(DailyShop dailyShop, bool showLoading = true)
        {
            this.dailyShop = dailyShop;
        }

        public override IEnumerator Run() 
        {

            float startingTime = Time.unscaledTime;
            while (startingTime + dailyShopLoadTimeout > Time.unscaledTime && !Store.Instance.catalog.IsLoaded(dailyShop.shopCategory))
            {
                yield return null;
            }

            if (Store.Instance.catalog.IsLoaded(dailyShop.shopCategory))
            {
    	        // The loading coroutine runs on the JobManager, and this job waits for it to
    	        // finish.
    	        yield return OnDemandSingletonMonoBehaviour<JobManager>.Instance.StartCoroutine(dailyShop.LoadItemsDailyShop());
			}
			else
			{
				//something went really badly wrong without the dailyshop available here...
                dailyShop.menuState.Pop();
			}
        }
    }
}
