/*
 * Keeps the expiry time of each daily shop type and reloads the matching catalog category once the
 * offer has run out. Update checks both the main and PvP shops on each call, each reload passing
 * through the catalog's LoadCategory, so the catalog's state guards duplicate requests. A lost
 * connection is reported by broadcast instead, and a later Update tries again. Manual refreshes go
 * through the daily shop client, and the result is broadcast as "StoreDailyShopRefreshed".
 */
using System;
using UnityEngine;
using System.Security.Cryptography;

namespace PrivoTro.DragonFire
{
    public class DailyShopManager
    {
        public class ShopState
        {
            public uint itemsValidUntil;

            public ShopState()
            {
            }
        }

        private ShopState[] shopState;

        public DailyShopManager()
        {
            // Indexed by the integer value of the shop type, one slot larger than the member
            // count.
            shopState = new ShopState[Enum.GetValues(typeof(StoreConstants.DailyShopType)).Length + 1];
            for (int i = 0; i < shopState.Length; ++i)
                shopState[i] = new ShopState();
        }

        public ShopState GetShopState( StoreConstants.DailyShopType type )
        {
            return shopState[(int)type];
        }

        public void Update()
        {
            // Check if the daily shop is valid and refresh if necessary.
            LoadDailyShopCategory(StoreConstants.DailyShopType.Main, StoreConstants.Category.DailyShop);
            LoadDailyShopCategory(StoreConstants.DailyShopType.PvP, StoreConstants.Category.PVPShop);
        }

        private void LoadDailyShopCategory(StoreConstants.DailyShopType type, StoreConstants.Category category)
        {
            // The remaining time is unsigned, so this means zero. Requiring Ready keeps a reload
            // from starting while one is already Loading or Invalid.
            if (GetRemainingOfferTime(type) <= 0 && 
                Store.Instance.catalog.GetCategory(category).IsReady()) 
            {
				if (Ubiservices.CheckUbiservicesConnection(true) == OnlineError.ErrorNone)
				{
	                Store.Instance.catalog.LoadCategory(category);
				}
				else
				{
					// Now daily shop is empty, and next request is triggered by periodical update
					Messenger<StoreConstants.Category, RDVService.Error>.Broadcast("StoreDailyShopRefreshError", category, RDVService.Error.NoConnection);
				}
            }
        }

        public bool RefreshItems(StoreConstants.DailyShopType type)
        {
            // True only means the request was sent; the outcome arrives later in
            // OnItemsRefreshDelegate.
            return OnDemandSingletonMonoBehaviour<Online>.Instance.rdvDailyShopClient.RequestRefreshItems(new RDVService.CallBackDelegate(this.OnItemsRefreshDelegate), type) == OnlineError.ErrorNone;
        }

        public void OnItemsRefreshDelegate(RDVService.Error error)
        {
            Messenger<RDVService.Error>.Broadcast("StoreDailyShopRefreshed", error);
        }

        public uint GetRemainingOfferTime(StoreConstants.DailyShopType type)
        {
            // Zero once itemsValidUntil has passed.
            return TimeUtil.RemainingSecondsToOnlineTime(GetShopState(type).itemsValidUntil);
        }

        public static StoreConstants.DailyShopType GetShopTypeByCategory(StoreConstants.Category category)
        {
            // Any category other than DailyShop maps to PvP.
            if (category == StoreConstants.Category.DailyShop)
                return StoreConstants.DailyShopType.Main;
            return StoreConstants.DailyShopType.PvP;
        }
    }


}
