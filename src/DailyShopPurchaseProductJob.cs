/*
 * Runs the base product purchase as a nested coroutine, then reloads the daily shop's items and
 * refreshes its buy popup so both show the result.
 */
using System.Collections;
using UnityEngine;

namespace PrivoTro.DragonFire
{
    public class DailyShopPurchaseProductJob : PurchaseProductJob
    {
        private DailyShop dailyShop;
        
        public DailyShopPurchaseProductJob(DailyShop dailyShop, DailyShopItem item, int amount) : 
            base(item.product, item.GetComponentInParent<MenuState>(), false, amount)
        {
            this.dailyShop = dailyShop;
        }

        public override IEnumerator Run()
        {
            // The refresh steps wait here until the whole purchase coroutine has finished.
            yield return JobManager.Instance.StartCoroutine(base.Run());
            dailyShop.UpdateShopItems();
            dailyShop.buyPopup.Refresh();
        }
    }
}
