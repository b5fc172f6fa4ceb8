using System.Collections.Generic;
using OnePF;
using UnityEngine;

namespace PrivoTro.DragonFire
{
	/// <summary>
	/// The game's side of the billing plugin: starts it, asks it for prices and purchases, and
	/// hands its answers to the store's IAPManager (prices also to the card pack store). Purchases the plugin still holds unconsumed in
	/// its first inventory answer (left from an earlier run) are handed on as recovered ones.
	/// </summary>
	public class OpenIABManager : MonoBehaviour
	{
		public enum IAPResult
		{
			Successful,
			Cancelled,
			Failed,
		}

		private StoreProduct purchasingProduct;
		private bool ownedPurchasesRecovered;

		private IAPManager iap
		{
			get { return Store.Instance.iap; }
		}

		private void Awake()
		{
			OpenIABEventManager.billingSupportedEvent += OnBillingSupported;
			OpenIABEventManager.queryInventorySucceededEvent += OnQueryInventorySucceeded;
			OpenIABEventManager.purchaseSucceededEvent += OnPurchaseSucceeded;
			OpenIABEventManager.purchaseFailedEvent += OnPurchaseFailed;

			Options options = new Options();
			options.storeKeys.Add(OpenIAB_Android.STORE_GOOGLE, StoreConstants.GooglePublicKey);
			OpenIAB.init(options);
		}

		private void OnDestroy()
		{
			OpenIABEventManager.billingSupportedEvent -= OnBillingSupported;
			OpenIABEventManager.queryInventorySucceededEvent -= OnQueryInventorySucceeded;
			OpenIABEventManager.purchaseSucceededEvent -= OnPurchaseSucceeded;
			OpenIABEventManager.purchaseFailedEvent -= OnPurchaseFailed;
		}

		public void QueryPurchases(List<string> skus)
		{
			OpenIAB.queryInventory(skus.ToArray());
		}

		/// <summary>
		/// One purchase at a time: the plugin's answer is matched to the last product asked for.
		/// </summary>
		public void Purchase(StoreProduct product)
		{
			purchasingProduct = product;
			OpenIAB.purchaseProduct(product.iapId, product.offerId.ToString());
		}

		private void OnBillingSupported()
		{
			iap.OnStoredInitedIAB(true);
		}

		private void OnQueryInventorySucceeded(OnePF.Inventory inventory)
		{
			foreach (SkuDetails details in inventory.GetAllAvailableSkus())
			{
				iap.UpdateProductInfoIAB(details);
			}
			// The prices come after the open card pack store has set up its tiles, so it sets
			// them up again.
			if (CardPackStoreHandler.instance != null)
			{
				CardPackStoreHandler.instance.Reset();
			}
			if (ownedPurchasesRecovered)
			{
				return;
			}
			ownedPurchasesRecovered = true;
			foreach (Purchase purchase in inventory.GetAllPurchases())
			{
				StoreProduct product;
				if (iap.StoreProducts.TryGetValue(purchase.Sku, out product))
				{
					iap.OnPurchaseOpenIAB(IAPResult.Successful, product, purchase.OriginalJson, purchase, true);
				}
			}
		}

		private void OnPurchaseSucceeded(Purchase purchase)
		{
			StoreProduct product = purchasingProduct;
			purchasingProduct = null;
			if (product == null || product.iapId != purchase.Sku)
			{
				iap.StoreProducts.TryGetValue(purchase.Sku, out product);
			}
			if (product != null)
			{
				iap.OnPurchaseOpenIAB(IAPResult.Successful, product, purchase.OriginalJson, purchase);
			}
		}

		private void OnPurchaseFailed(int errorCode, string message)
		{
			Debug.Log("Purchase failed: " + errorCode + " " + message);
			StoreProduct product = purchasingProduct;
			purchasingProduct = null;
			if (product != null)
			{
				iap.OnPurchaseOpenIAB(errorCode == OpenIAB.UserCancelled ? IAPResult.Cancelled : IAPResult.Failed, product, null);
			}
		}
	}
}
