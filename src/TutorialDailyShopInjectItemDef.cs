/*
 * Puts a named store product into a daily shop item slot for the tutorial and acts as that item's
 * IDailyShop, passing buy and show calls on to the enclosing DailyShop. Activation hides the slot
 * and starts ProductsUpdater, and the step cannot exit until that coroutine sets ready.
 */
using System.Collections;

using UnityEngine;
using PrivoTro.DragonFire;

namespace PrivoTro.DragonFire
{
	[System.Serializable]
	public class TutorialDailyShopInjectItemDef : TutorialDef, IDailyShop
	{
		public string tutorialItemName = StoreConstants.TutorialDailyShopGear;

		public OverlayElement itemContainer;

		private bool ready = false;

		private DailyShop _dailyShop = null;
		/// <summary>
		/// Found once among the slot's parents, then cached.
		/// </summary>
		private DailyShop dailyShop {
			get { 
				if(_dailyShop == null) {
					_dailyShop = itemContainer.GetObject().GetComponentInParent<DailyShop>();
				}
				return _dailyShop;
			}
		}

		private StoreProduct storeProduct;

		/// <summary>
		/// After buying, the slot is hidden and the product gets an empty price list.
		/// </summary>
		public void BuyProduct(DailyShopItem item, int amount = 1, bool show = false) {
			dailyShop.BuyProduct(item, amount);
			itemContainer.GetObject().SetActive(false);
	        SetItemSoldOut();
	    }

		void SetItemSoldOut() {
	        this.storeProduct.priceList = new PriceList();
	    }

		public void ShowProduct(DailyShopItem item) {
			dailyShop.ShowProduct(item);
		}

		protected override void ActivateInstantly()
		{
			itemContainer.GetObject().gameObject.SetActive(false);
			fsm.StartCoroutine(ProductsUpdater());

			var delegateReq = new DelegateRequirement(IsReady);
			exitRequirements.Add(delegateReq);

		}

		private bool IsReady() {
			return ready;
		}

		/// <summary>
		/// Polls each frame until the store knows the product and the item has a product of its
		/// own, then initializes the item with this def, removes any CardUI child at once and shows
		/// the slot.
		/// </summary>
		private IEnumerator ProductsUpdater() {
			storeProduct = Store.Instance.products.GetProductByName(tutorialItemName);
			while(storeProduct == null) {
				storeProduct = Store.Instance.products.GetProductByName(tutorialItemName);
				yield return null;
			}
			GameObject itemContainerObject = itemContainer.GetObject();
			DailyShopItem item = itemContainerObject.GetComponent<DailyShopItem>();

			while (item.product == null) {
				yield return null;
			}
			
			item.Init(this, storeProduct);
			
			CardUI card = item.GetComponentInChildren<CardUI>();
			if (card != null) {
				UnityEngine.Object.DestroyImmediate(card.gameObject);
			}
			
			itemContainer.GetObject().gameObject.SetActive(true);
			ready = true;
		}
	}
}
