/*
 * Connects store products to platform in-app billing through OpenIAB, then tracks each paid
 * receipt with the server until it is validated. QueryInAppPurchases asks the platform for prices
 * of IAP products that have none yet, and UpdateProductInfoIAB feeds the answers into iapInfo and
 * the currency conversion. A purchase result comes back through OnPurchaseOpenIAB and is sent to
 * the server; a confirmed receipt becomes a PendingPurchase. Each Update call polls those receipts
 * with a growing delay, and OnProductStatusIAPDelegate reports the final outcome to the Store.
 * Receipts queued by offer id before their category loads are turned into recovering purchases
 * once Init's listener sees that category.
 */
using System.Collections.Generic;
using OnePF;
using UnityEngine;
namespace PrivoTro.DragonFire
{
    public class IAPManager
    {
        /// <summary>
        /// Added to realCurrencyRechardgedTime in GetRemainingTimeTillRecharge to find when the
        /// next recharge is due.
        /// </summary>
        public const uint realCurrencyRechardgeInterval = 86400;
        
        public OpenIABManager openIAB;
        public bool iapEnabled;
        public bool iapReady;
        /// <summary>
        /// Zero means no recharge time is known, and Update then skips the balance request
        /// entirely.
        /// </summary>
        public uint realCurrencyRechardgedTime;
        /// <summary>
        /// Holds the Time.time of the last balance request; starting at 0 means the first request
        /// can only happen once Time.time passes 3600 seconds.
        /// </summary>
        private uint currencyUpdateTimeStamp = 0;

        public class IAPInformation
        {
            public int price = 0;
            public string formattedPrice;
            public string currencyCode;
            public string title;
            public string description;
            /// <summary>
            /// Price is in cents and stays 0 until platform details arrive through
            /// SetInAppPurchaseDetails.
            /// </summary>
            public bool IsReady()
            {
                return (price > 0);
            }
        }

        /// <summary>
        /// Update treats a result of 0 as "recharge due".
        /// </summary>
        public uint GetRemainingTimeTillRecharge()
        {
            // Add 60s because we push the request for balance with same interval to give certain safety margin
            return TimeUtil.RemainingSecondsToOnlineTime(realCurrencyRechardgedTime + realCurrencyRechardgeInterval + 60);
        }

        /// <summary>
        /// Keyed by IAP id; entries start empty from GetIAPIdentifier, and SetInAppPurchaseDetails
        /// only fills ids that already have an entry.
        /// </summary>
        public Dictionary<string, IAPInformation> iapInfo = new Dictionary<string, IAPInformation>();
        private Dictionary<string, StoreProduct> _storeProducts = new Dictionary<string, StoreProduct>();

        public Dictionary<string, StoreProduct> StoreProducts
        {
            get { return _storeProducts; }
        }

        /// <summary>
        /// Must be called before category loads arrive, or receipts in pendingReceipts are never
        /// turned into pending purchases.
        /// </summary>
        public void Init()
        {
            Messenger<StoreConstants.Category>.AddListener("StoreCategoryLoaded", OnCategoryLoaded);
        }

        /// <summary>
        /// Fires for every store category; products without a queued receipt are ignored.
        /// </summary>
        private void OnCategoryLoaded(StoreConstants.Category category)
        {
            List<StoreProduct> products = Store.Instance.products.GetProductsByCategory(category);
            foreach (StoreProduct product in products)
            {
                if (product.IsInAppPurchse() && pendingReceipts.ContainsKey(product.offerId))
                {
                    // Recovered with a null Purchase, so nothing is consumed and no tracking event
                    // is logged for it later.
                    AddPendingPurchaseToQueue(pendingReceipts[product.offerId], product, null, true);
                    pendingReceipts.Remove(product.offerId);
                }
            }
        }

        public void QueryInAppPurchases()
        {
            List<string> query = new List<string>();

            foreach (KeyValuePair<uint, StoreProduct> kvp in Store.Instance.products.GetProducts())
            {
                string identifer = kvp.Value.iapId;

                if (kvp.Value.IsInAppPurchse())
                {
                    // Creating the empty entry here lets the later price callback find and fill
                    // it.
                    IAPInformation iap = GetIAPIdentifier(identifer);
                    // Only unpriced ids are asked for again, so a repeat call after prices arrive
                    // only refreshes _storeProducts.
                    if (iap.price == 0)
                    {
                        query.Add(kvp.Value.iapId);
                    }

                    // Both branches end with the latest product stored for this IAP id.
                    if (!_storeProducts.ContainsKey(kvp.Value.iapId))
                    {
                        _storeProducts.Add(kvp.Value.iapId, kvp.Value);
                    }
                    else
                    {
                        _storeProducts[kvp.Value.iapId] = kvp.Value;
                    }
                }
            }

            if (query.Count > 0)
            {
                openIAB.QueryPurchases(query);
            }
        }

        /// <summary>
        /// Get-or-create that never returns null, unlike GetIAPInformation, which returns null and
        /// adds nothing for an unknown id.
        /// </summary>
        public IAPInformation GetIAPIdentifier(string key)
        {
            if (!iapInfo.ContainsKey(key))
            {
                IAPInformation iap = new IAPInformation();
                iapInfo.Add(key, iap);
                return iap;
            }
            return iapInfo[key];
        }

        public void Purchase(StoreProduct product)
        {
            openIAB.Purchase(product);
        }

        /// <summary>
        /// Each call also resets the local currency template from the formatted price and the
        /// conversion rate from the product's in-game currency value and this cent price.
        /// </summary>
        public void SetInAppPurchaseDetails(string identifer, int price, string formattedPrice, string currencyCode, string title, string description)
        {
            if (iapInfo.ContainsKey(identifer))
            {
                iapInfo[identifer].price = price;
                iapInfo[identifer].formattedPrice = formattedPrice;
                iapInfo[identifer].currencyCode = currencyCode;
                iapInfo[identifer].title = title;
                iapInfo[identifer].description = description;
                StoreUtil.InitLocalCurrencyTemplate(formattedPrice);

                // At this point we have IAP pricing initialized, lets resolve shop IAP products
                StoreProduct product = Store.Instance.products.GetProductByIAPIdentifier(identifer);
                if (product != null)
                {
                    StoreProduct.ProductPrice p = product.price;
                    StoreUtil.InitCurrencyConversion(p.currency.value, price);
                }
            }
        }

        /// <summary>
        /// The recovering flag only chooses which callback gets the server reply; statistics record
        /// the dollar price as soon as the platform reports success.
        /// </summary>
        public void OnPurchaseOpenIAB(OpenIABManager.IAPResult result, StoreProduct product, string receipt, Purchase purchase = null, bool recovoringPurchase = false)
        {
            if (result == OpenIABManager.IAPResult.Successful)
            {
                if (purchase != null)
                {
                    // With no Purchase object the receipt is not sent to the Android validation
                    // client.
                    OnDemandSingletonMonoBehaviour<Online>.Instance.vallaraMobileReceiptClient.SendReceiptToHoustonAndroid(purchase);
                }

                if (!recovoringPurchase)
                {
                    OnDemandSingletonMonoBehaviour<Online>.Instance.rdvStoreClient.RequestPurchaseIAP(OnProductPurchasedIAP, product, receipt, purchase);
                }
                else
                {
                    OnDemandSingletonMonoBehaviour<Online>.Instance.rdvStoreClient.RequestPurchaseIAP(OnProductPurchasedIAPRecover, product, receipt, purchase);
                }
                Singleton<PhoneUIData>.Instance.statistics.AddCurrencyUsed(
                    PhoneUIStatistics.CurrencyType.USD, product.GetDollarCentPrice());
            } 
            else if (result == OpenIABManager.IAPResult.Cancelled)
            {
                // Cancelled and every other failure are reported to the Store with a quantity of 1
                // and no items.
                Store.Instance.OnProductPurchased(RDVService.Error.Cancelled, product, null, 1);
            }
            else
            {
                Store.Instance.OnProductPurchased(RDVService.Error.StorePurchseInvalid, product, null, 1);
            }
        }

        public void OnStoredInitedIAB(bool successful)
        {
            iapEnabled = successful;
            iapReady = successful;
        }

        public void UpdateProductInfoIAB(SkuDetails details)
        {
            // Converts the decimal price to cents, e.g. "4.99" becomes 4.99f * 100, about
            // 498.99997, which RoundToInt turns into 499.
            SetInAppPurchaseDetails(details.Sku, Mathf.RoundToInt(float.Parse(details.PriceValue) * 100), details.Price, details.CurrencyCode, details.Title, details.Description);    
        }

        /// <summary>
        /// Any server error is reported to the Store as NoConnection, whatever the actual error
        /// was.
        /// </summary>
        void OnProductPurchasedIAP(RDVService.Error error, StoreProduct product, uint receiptId, Purchase purchase)
        {
            // Purchase has been successfully purchased in RDV side. Start validating purchase..
            Debug.Log("Purchased " + product.iapId);
            if (error == RDVService.Error.NoError)
            {
                FinishSuccessfulIAP(receiptId, product, purchase, false);
            }
            else
            {
                Store.Instance.OnProductPurchased(RDVService.Error.NoConnection, product, null, 1);
            }
        }

        /// <summary>
        /// Unlike OnProductPurchasedIAP, a failed recovery tells the Store nothing.
        /// </summary>
        void OnProductPurchasedIAPRecover(RDVService.Error error, StoreProduct product, uint receiptId, Purchase purchase)
        {
            // Purchase has been successfully purchased in RDV side. Start validating purchase..
            if (error == RDVService.Error.NoError)
            {
                FinishSuccessfulIAP(receiptId, product, purchase, true);
            }
        }

        /// <summary>
        /// Consumable products are consumed right after the receipt is queued, before the server
        /// has finished validating it.
        /// </summary>
        void FinishSuccessfulIAP(uint receiptId, StoreProduct product, Purchase purchase, bool recovering)
        {
            AddPendingPurchaseToQueue(receiptId, product, purchase, recovering);
            if (purchase != null && product.IsConsumable)
            {
                Debug.Log("Consuming : " + purchase.Sku);
                OpenIAB.consumeProduct(purchase);
            }
        }

        void AddPendingPurchaseToQueue(uint receiptId, StoreProduct product, Purchase purchase = null, bool recoverPurchase = false)
        {
            // Receipt can be non-loaded properly at this time because:
            // 1) User was offline and system started polling already before category was downloaded
            // If we lose info to use the receiptId with correct offerId, we can lose what purchase was made
            AddPendingPurchase(receiptId, product, purchase, recoverPurchase);
        }

        /// <summary>
        /// Only the first receipt for an offer id is kept; later ones for the same offer are
        /// dropped until OnCategoryLoaded removes the entry.
        /// </summary>
        Dictionary<uint, uint> pendingReceipts = new Dictionary<uint, uint>(); // offerId -> receiptId
        public void AddReceiptToQueue(uint receiptId, uint offerId)
        {
            if (!pendingReceipts.ContainsKey(offerId))
            {
                pendingReceipts.Add(offerId, receiptId);
            }
        }

        /// <summary>
        /// Drives the receipt polling on every call; the balance request additionally needs a known
        /// recharge time, a due recharge and an hour since the last request.
        /// </summary>
        public void Update()
        {
            UpdateIAPQueue();

            if (realCurrencyRechardgedTime != 0)
            {
                if (GetRemainingTimeTillRecharge() == 0)
                {
                    // E.g. with Time.time 5000 and stamp 0, 5000 > 3600 sends a request and sets
                    // the stamp to 5000, so the next one waits until after 8600.
                    if ((uint)Time.time > currencyUpdateTimeStamp + 60 * 60)
                    {
                        OnDemandSingletonMonoBehaviour<Online>.Instance.rdvWalletClient.RequestBalance(null);
                        currencyUpdateTimeStamp = (uint)Time.time;
                    }
                }
            }
        }
        /// <summary>
        /// Receipts still being polled; they leave only when a terminal status arrives.
        /// </summary>
        private List<PendingPurchase> pendingPurchases = new List<PendingPurchase>();
        /// <summary>
        /// Recovered purchases that reached Ready, handed out oldest first by GetRecoveredPurchase.
        /// </summary>
        private List<PendingPurchase> recoveredPurchases = new List<PendingPurchase>();

        /// <summary>
        /// updated holds realtimeSinceStartup whole seconds of the last request, counter counts
        /// status requests sent, and loading is set while one is outstanding.
        /// </summary>
        public class PendingPurchase
        {
            public StoreProduct product;
            public uint receiptId;
            public uint updated;
            public Purchase purchase;
            public bool recoverPurchase;
            public int counter = 0;
            public bool loading = false;
            public string receipt = string.Empty;
        }

        /// <summary>
        /// Returns and removes the oldest entry, or null when there is none.
        /// </summary>
        public PendingPurchase GetRecoveredPurchase()
        {
            if (recoveredPurchases.Count > 0)
            {
                PendingPurchase p = recoveredPurchases[0];
                recoveredPurchases.Remove(p);
                return p;
            }
            return null;
        }

        /// <summary>
        /// A receipt id already in the queue is ignored, even if the recovery flag differs.
        /// </summary>
        public void AddPendingPurchase(uint receiptId, StoreProduct product, Purchase _purchase, bool recoverPurchase)
        {
            var p = pendingPurchases.Find(s => s.receiptId == receiptId);
            if (p == null)
            {
                PendingPurchase pending = new PendingPurchase();
                pending.purchase = _purchase;
                pending.receiptId = receiptId;
                pending.product = product;
                // Starting the clock now makes the first status request wait more than 3 seconds.
                pending.updated = (uint)Time.realtimeSinceStartup;
                pending.recoverPurchase = recoverPurchase;
                pendingPurchases.Add(pending);
            }
        }

        public void UpdateIAPQueue()
        {
            foreach (PendingPurchase p in pendingPurchases)
            {
                RequestIAPStatus(p);
            }
        }

        /// <summary>
        /// Waits more than 3 + counter seconds between requests, e.g. counter 0 sends after 4 s,
        /// counter 1 after 5 s.
        /// </summary>
        private void RequestIAPStatus(PendingPurchase purchase)
        {
            uint diff = (uint)Time.realtimeSinceStartup - purchase.updated;
            int ts = (3 + purchase.counter);

            if (!purchase.loading && diff > ts)
            {
                // After 10 requests a normal purchase reports a timeout once and becomes a
                // recovering one, which keeps being polled with the same growing delay.
                if (purchase.counter != 10 || purchase.recoverPurchase)
                {
                    // Set before the request so no further request is sent for this receipt until
                    // OnProductStatusIAPDelegate clears it.
                    purchase.loading = true;
                    OnDemandSingletonMonoBehaviour<Online>.Instance.rdvStoreClient.RequestStatusIAP(OnProductStatusIAPDelegate, purchase.receiptId);
                    purchase.updated = (uint)Time.realtimeSinceStartup;
                    purchase.counter++;
                }
                else
                {
                    Store.Instance.OnProductPurchased(RDVService.Error.StoreValidationTimeOut, purchase.product, null, 1);
                    purchase.recoverPurchase = true;
                }
            }
        }

        /// <summary>
        /// Unknown receipt ids are ignored; statuses other than Ready, Rejected and Duplicate keep
        /// the receipt queued for the next poll.
        /// </summary>
        private void OnProductStatusIAPDelegate(RDVService.Error error, uint receiptId, int status, ItemList receivedItems)
        {
            PendingPurchase p = pendingPurchases.Find(s => s.receiptId == receiptId);
            if (p != null)
            {
                p.loading = false;
                StoreConstants.IAPPurchaseStatus st = (StoreConstants.IAPPurchaseStatus)status;
                // Validation is completed, packet is ready or rejected for huge issues
                if (st == StoreConstants.IAPPurchaseStatus.Ready || st == StoreConstants.IAPPurchaseStatus.Rejected || st == StoreConstants.IAPPurchaseStatus.Duplicate)
                {
                    // Removed before the Store is notified, so the receipt is not polled again.
                    pendingPurchases.Remove(p);
                    if (st == StoreConstants.IAPPurchaseStatus.Ready)
                    {
                        // At this point we should have received everything
                        if (p.recoverPurchase) recoveredPurchases.Add(p);
                        Store.Instance.OnProductPurchased(RDVService.Error.NoError, p.product, receivedItems, 1);
                        if (p.purchase != null)
                        {
                            OnDemandSingletonMonoBehaviour<EventTrackingManager>.Instance.LogIAPPurchaseEvent(p.product, p.purchase);
                        }
                        int c = OnDemandSingletonMonoBehaviour<EventTrackingManager>.Instance.GetUserAttributesInt("paid");
                        // Adds the product's in-game currency value to the running "paid" total,
                        // e.g. 100 plus a value of 50 gives 150.
                        c += p.product.price.currency.value;
                        OnDemandSingletonMonoBehaviour<EventTrackingManager>.Instance.SetUserAttributesInt("paid", c);
                    }
                    else
                    {
                        // Rejected and Duplicate are both reported as an invalid receipt and
                        // logged as an abandoned purchase.
                        Store.Instance.OnProductPurchased(RDVService.Error.StoreIAPReceiptInvalid, p.product, receivedItems, 1);
                        OnDemandSingletonMonoBehaviour<EventTrackingManager>.Instance.LogInAppPurchaseAbandon();
                    }
                }
            }
        }   

        public IAPInformation GetIAPInformation(string identifier)
        {
            IAPInformation info = null;
            iapInfo.TryGetValue(identifier, out info);
            return info;
        }
    }
}
