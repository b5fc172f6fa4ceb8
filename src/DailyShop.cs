/*
 * Builds and refreshes a shop screen from the store products of one category. Start queues a load
 * job, and a "StoreCategoryLoaded" message for the same category queues another one unless one is
 * still pending. The load coroutine prepares asset bundles for every product, removes the old item
 * views, fills the featured slot and instantiates one item per remaining product, then tells the
 * parent menu state the shop has loaded. Purchases and refreshes are queued as jobs, and
 * store-entry tracking is sent on Awake or, for the PVP shop, when the scroll view snaps to this
 * shop.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace PrivoTro.DragonFire
{
    public class DailyShop : MonoBehaviour, IDailyShop
    {
        [Header("Popups References")]
        public DailyShopBuyPopup buyPopup;

        [Header("Item References")]
        [SerializeField] private DailyShopItem featuredShopItem;
        [SerializeField] private DailyShopItem itemPrefab;
        [SerializeField] private RectTransform itemList;
        
        /// <summary>
        /// Selects which products Items returns and filters every incoming message by category. It
        /// also picks the tracking path in Awake.
        /// </summary>
        public StoreConstants.Category shopCategory = StoreConstants.Category.DailyShop;
        public DailyShopUIMenuState menuState;

        /// <summary>
        /// A reusable buffer that GetComponentsInChildren overwrites on each call.
        /// </summary>
        private List<DailyShopItem> dailyShopItems = new List<DailyShopItem>();
        /// <summary>
        /// Set only when a category-loaded message queues a load, and cleared when
        /// LoadItemsDailyShop finishes. While it is non-null, further messages queue nothing.
        /// </summary>
        private DailyShopLoadJob dailyShopLoadObject;
        public Transform shopTarget;
        public GameObject inputBlocker;
        /// <summary>
        /// Set once tracking is sent and never reset, so snapping back to this shop logs entry only
        /// once per instance.
        /// </summary>
        private bool shopEnterEventSent = false;

        public StoreConstants.DailyShopType shopType
        {
            get
            {
                return DailyShopManager.GetShopTypeByCategory(shopCategory);
            }
        }

        public int SoftCurrency
        {
            get
            {
                return ClientMetaGame.MetaPlayer.SoftCurrency;
            }
        }

        public int HardCurrency
        {
            get
            {
                return ClientMetaGame.MetaPlayer.HardCurrency;
            }
        }

        /// <summary>
        /// Re-queried from the store on each access, so the three enumerations in
        /// LoadItemsDailyShop each see the current product list.
        /// </summary>
        private IEnumerable<StoreProduct> Items { get { return Store.Instance.products.GetProductsByCategory(shopCategory); } }

        /// <summary>
        /// The first product with the featured subcategory, or null if there is none.
        /// </summary>
        private StoreProduct featuredProduct
        {
            get
            {
                foreach (StoreProduct item in Items)
                {
                    if (item.subCategory == StoreConstants.SubCategory.DailyShopFeaturedItem)
                        return item;
                }

                return null;
            }
        }

        public void Awake()
        {
            Messenger<StoreConstants.Category>.AddListener("StoreCategoryLoaded", OnStoreCategoryLoaded);
            Messenger<StoreConstants.Category, RDVService.Error>.AddListener("StoreDailyShopRefreshError", OnDailyShopRefreshError);

            // The PVP shop sits in a scroll view, so entry tracking waits until the view snaps to
            // shopTarget.
            if (shopCategory == StoreConstants.Category.PVPShop)
            {
                Messenger<Transform>.AddListener("OnScrollViewSnap", SnappedToShopView);
            }
            else
            {
                SendTrackingInformation();
            }
        }

        public void OnDestroy()
        {
            Messenger<StoreConstants.Category>.RemoveListener("StoreCategoryLoaded", OnStoreCategoryLoaded);
            Messenger<StoreConstants.Category, RDVService.Error>.RemoveListener("StoreDailyShopRefreshError", OnDailyShopRefreshError);
            EventTrackingManager.ShopTrackedData.ResetValues();

            if (shopCategory == StoreConstants.Category.PVPShop)
            {
                Messenger<Transform>.RemoveListener("OnScrollViewSnap", SnappedToShopView);
            }
        }

        private void OnStoreCategoryLoaded(StoreConstants.Category category)
        {
            if (shopCategory != category)
                return;

            // Prevents a second load from being queued while one from this path is still pending.
            if (dailyShopLoadObject == null)
            {
                dailyShopLoadObject = new DailyShopLoadJob(this, true);
                JobManager.Instance.QueueJob(dailyShopLoadObject);
            }
        }

        private void OnDailyShopRefreshError(StoreConstants.Category category, RDVService.Error error)
        {
            if (shopCategory != category)
                return;

            // A NoError result shows nothing. Any other error shows the connection error popup.
            if (error != RDVService.Error.NoError)
            {
                UIUtils.ShowErrorPopup(ErrorScenePopup.GetConnectionErrorConfig("DF_BASE_ERROR_UNABLE_TO_CONNECT", closeButton: true));
            }
        }

        /// <summary>
        /// Queues the first load and ends at once. This job is not stored in dailyShopLoadObject,
        /// so a category-loaded message can still queue another load.
        /// </summary>
        IEnumerator Start()
        {
            JobManager.Instance.QueueJob(new DailyShopLoadJob(this));
            yield break;
        }

        public void Update()
        {
            Store.Instance.DailyShopUpdate();
        }

        private void SnappedToShopView(Transform target)
        {
            if (shopTarget != null && target != null)
            {
                if (shopTarget == target)
                {
                    if (shopEnterEventSent == false)
                    {
                        SendTrackingInformation();
                    }
                }
            }

            // The blocker is active whenever another view is snapped. For example, snapping to a
            // different transform calls SetActive(true), and snapping to shopTarget calls
            // SetActive(false).
            if (inputBlocker != null && shopTarget != null && target != null)
            {
                inputBlocker.SetActive(shopTarget != target);
            }
        }

        private void SendTrackingInformation()
        {
            EventTrackingManager.Instance.LogStoreOpen();
            EventTrackingManager.Instance.LogPlayerShopEnterEvent(shopCategory.ToString());
            shopEnterEventSent = true;
        }

        public IEnumerator LoadItemsDailyShop()
        {
            // Bundles are prepared one product at a time, and each coroutine finishes before the
            // next starts. No UI is built until all of them are done.
            foreach (StoreProduct product in Items)
            {
                AssetCache assetCache = AssetManagement.Instance.AssetCache;
                IEnumerator assetRoutine = assetCache.PrepareBundlesForAssets(product.GetRequiredAssets(), gameObject.scene.name);
                yield return this.StartCoroutine(assetRoutine);
            }   

            // Removes the previous item views before rebuilding, so a reload does not duplicate
            // them.
            ShowItems(false);
            StoreProduct featuredProduct = this.featuredProduct;

            if (featuredShopItem != null && featuredProduct != null)
            {
                featuredShopItem.Init(this, featuredProduct);
            }

            foreach (StoreProduct product in Items)
            {
                // Pack items and the featured product, compared by reference, are left out of the
                // list.
                if (!product.IsPackItem() && product != featuredProduct)
                {
                    DailyShopItem newItem = (DailyShopItem)GameObject.Instantiate(itemPrefab);
                    newItem.transform.SetParent(itemList, false);
                    newItem.Init(this, product);
                }
            }

            ShowItems(true);

            // Lets the next category-loaded message queue a fresh load.
            dailyShopLoadObject = null;

            menuState.ActivateBackButton(true);

            GetComponentInParent<DailyShopUIMenuState>().ShopLoaded();
        }

        public void UpdateShopItems()
        {
            StoreProduct featuredProduct = this.featuredProduct;

            if (featuredShopItem != null && featuredProduct != null)
            {
                featuredShopItem.UpdateItem();
            }

            // Collects the active item views under itemList so each one can refresh its display.
            itemList.GetComponentsInChildren<DailyShopItem>(dailyShopItems);

            foreach (DailyShopItem dailyShopItem in dailyShopItems)
            {
                dailyShopItem.UpdateItem();
            }
        }

        private void ShowItems(bool show)
        {
            if (!show)
            {
                itemList.GetComponentsInChildren<DailyShopItem>(dailyShopItems);

                foreach (DailyShopItem item in dailyShopItems)
                {
                    GameObject.Destroy(item.gameObject);
                }
            }

            if (featuredShopItem != null)
            {
                featuredShopItem.Show(show);
            }
        }

        public void OpenPackStore()
        {
            menuState.PushChild("CardPackStoreScene");
        }

        /// <summary>
        /// The purchase itself is handled by the queued job, which receives the item and the
        /// amount.
        /// </summary>
        public void BuyProduct(DailyShopItem item, int amount = 1, bool show = false)
        {
            DailyShopPurchaseProductJob createdJob = new DailyShopPurchaseProductJob(this, item, amount);
            JobManager.Instance.QueueJob(createdJob);
        }

        public void ShowProduct(DailyShopItem item)
        {
            // Opens the popup only if it is not already showing, so repeated taps do not push it
            // twice. Input is disabled for 2.5 seconds.
            if (!buyPopup.gameObject.activeSelf)
            {
                menuState.DisableInput(2.5f);
                menuState.PushChild(buyPopup, item);
            }
        }

        public void Refresh()
        {
            JobManager.Instance.QueueJob(new DailyShopRefreshJob(this));
        }

    }
}
