using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Collections;

namespace PrivoTro.DragonFire
{
#if false // IPurchaseableItem.cs holds the fuller IPurchaseableItem
    public interface IPurchaseableItem
    {
        StoreProduct product { get; }
    }
#endif

    /// <summary>
    /// This is the base for one store tile. Subclasses react to purchase results through OnBuy and
    /// OnPurchaseJobSucceeded.
    /// </summary>
    public class CardPackStoreProduct : MonoBehaviour, IPointerClickHandler, IPurchaseableItem
    {
        public Image productImage;
        
        public ProductPriceComponent priceObj;
        public DragonFireText productDescription;

        protected StoreProduct product;

        StoreProduct IPurchaseableItem.product
        {
            get { return product; }
        }

        public virtual void Init(StoreProduct product)
        {
            this.product = product;
            string desc = GetLocalizedDescription(product.category, product.productTierOverride);
            productDescription.Text = desc;
            // When there is no localized description, the description is hidden and its height is
            // taken off the tile.
            productDescription.SetActive(!string.IsNullOrEmpty(desc));
            if (!productDescription.activeInHierarchy)
            {
                // GetComponentInParent also checks the object itself, so rt is normally the
                // description's own RectTransform.
                RectTransform rt = productDescription.GetComponentInParent<RectTransform>();
                LayoutElement le = GetComponent<LayoutElement>();
                if (rt != null && le != null)
                {
                    // This subtraction happens on every Init call where the description is hidden,
                    // so it adds up if Init runs more than once.
                    le.preferredHeight -= rt.rect.height;
                }
            }

            if (priceObj != null)
            {
                priceObj.InitFromProduct(product, LocalizationManager.Instance.GetText(product.name));
            }
            
            // The image is assigned only after the product's bundles are ready.
            StartCoroutine(PreLoadCardItems(this.product));
        }

        public IEnumerator PreLoadCardItems(StoreProduct product)
        {
            string[] requiredAssets = product.GetRequiredAssets();
            yield return OnDemandSingletonMonoBehaviour<AssetManagement>.Instance.AssetCache.PrepareBundlesForAssets(requiredAssets, null);
            AssignProductImage(product);
        }

        private void AssignProductImage(StoreProduct product)
        {
            // The old sprite is cleared first so a stale image is not shown.
            productImage.sprite = null;
            GameObject cardItemCreated = DailyShopIcons.SetVisualization(product, productImage);

            if (product.category == StoreConstants.Category.SoftCurrency || product.category == StoreConstants.Category.HardCurrency)
            {
                // cardItemCreated must not be null for currency products.
                CardItemUI card = cardItemCreated.GetComponentInChildren<CardItemUI>();
                if (card != null)
                {
                    card.cardName.Text = LocalizationManager.Instance.GetText(product.name);
                }
            }
        }

        [ContextMenu("Test assign graphic")]
        public void Test()
        {
            AssignProductImage(product);
        }
        
        private void OnEnable()
        {
            // The subscription lasts only while the tile is enabled, so disabled tiles miss
            // purchase results.
            Messenger<StoreProduct, ItemList>.AddListener("PurchaseJobSucceeded", OnPurchaseJobSucceeded);
        }

        public void OnDisable()
        {
            Messenger<StoreProduct, ItemList>.RemoveListener("PurchaseJobSucceeded", OnPurchaseJobSucceeded);
        }

        public void Buy(int amount = 1)
        {
            // Buying is ignored while the component is disabled.
            if (enabled)
            {
                DragonFireSound.PlaySoundEvent(this, "Play_SHOP_ITEM_SELECT");
                // OnBuy runs right after the job is queued, not after it succeeds.
                OnDemandSingletonMonoBehaviour<JobManager>.Instance.QueueJob(new PurchaseProductJob(product, GetComponentInParent<MenuState>(), true));
                OnBuy();
            }
        }

        protected virtual void OnBuy()
        {
        }
        
        protected virtual void OnPurchaseJobSucceeded(StoreProduct purchasedProduct, ItemList receivedItems) { }

        public StoreProduct GetStoreProduct()
        {
            return product;
        }

        /// <summary>
        /// This builds a key like DF_SHOP_DESCRIPTION_PACK_2. Unknown values add nothing, so a key
        /// can end in a bare underscore. It returns an empty string when the key has no text.
        /// </summary>
        public static string GetLocalizedDescription(StoreConstants.Category category, StoreConstants.ProductTierOverride rarity)
        {
            string key = "DF_SHOP_DESCRIPTION_";
            string text = string.Empty;
            switch (category)
            {
                case StoreConstants.Category.CardPacks:
                    key += "PACK";
                    break;
                case StoreConstants.Category.SoftCurrency:
                    key += "SOFT_CURRENCY";
                    break;
                case StoreConstants.Category.HardCurrency:
                    key += "HARD_CURRENCY";
                    break;
            }

            key += "_";
            switch (rarity)
            {
                case StoreConstants.ProductTierOverride.Color1:
                    key += "1";
                    break;
                case StoreConstants.ProductTierOverride.Color2:
                    key += "2";
                    break;
                case StoreConstants.ProductTierOverride.Color3:
                    key += "3";
                    break;
                case StoreConstants.ProductTierOverride.Color4:
                    key += "4";
                    break;
            }
            
            if (LocalizationManager.Instance.HasText(key))
            {
                text = LocalizationManager.Instance.GetText(key);
            }
            
            return text;
        }

        private string GetFormattedPrice()
        {
            IAPManager.IAPInformation iapProduct = product.GetIAPInformation();
            if (iapProduct != null)
            {
                // Store IAP pricing takes priority; otherwise the in-game currency amount and its
                // name are shown.
                return iapProduct.formattedPrice;
            }
            StoreProduct.ProductPrice price = product.price;
            return price.currency.value + " " + LocalizationManager.Instance.GetText(product.price.GetLocalizedCurrencyName());
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (priceObj != null)
            {
                priceObj.OnProductButtonClickedHandler();
            }
        }
    }
}
