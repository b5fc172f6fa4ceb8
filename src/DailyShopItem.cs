/*
 * One tile in the daily shop grid that passes buy and show requests to its owning IDailyShop. Init
 * stores the shop and product, sets the name, price and icon, and applies the sold-out state; any
 * exception there hides the tile and logs it. Sold-out handling depends on whether a sold-out
 * overlay is assigned. With an overlay, the tile stays and its price is hidden; without one, the
 * whole tile is hidden.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

namespace PrivoTro.DragonFire
{
    public class DailyShopItem : MonoBehaviour, IPurchaseableItem
    {
        public enum Operation
        {
            Buy,
            Show,
        }

        [SerializeField] private DragonFireText itemNameText;

        [SerializeField] private ProductPriceComponent priceComponent;

		[SerializeField] private Image icon;

		[SerializeField] private RectTransform soldOutVisual;

		[SerializeField] private RectTransform offerVisual;
		
        [SerializeField] private Button buyBtn;

        [SerializeField] public Operation operation = Operation.Show;

        public StoreProduct product;

        private IDailyShop dailyShop;
		
		/// <summary>
		/// Explicit interface property, so the popup reads this same product field.
		/// </summary>
		StoreProduct IPurchaseableItem.product
		{
			get { return product; }
		}

        public void Init(IDailyShop dailyShop, StoreProduct product)
        {
            try
            {
                this.dailyShop = dailyShop;
                this.product = product;

                SetSoldOut(product.IsSoldOut());

                if (itemNameText != null)
                {
                    itemNameText.Text = product.GetLocalizedName();
                }
                priceComponent.InitFromProduct(product, String.Empty);

                if (icon != null)
                {
                    var vis = DailyShopIcons.SetVisualization(product, icon, true );
                    if (vis != null)
                    {
                        // Moving the visual to the first sibling draws it behind the tile's other
                        // children.
                        vis.transform.SetAsFirstSibling();
                    }
                }
            }
            catch (Exception ex)
            {
                gameObject.SetActive(false);
                Debug.LogException(ex);
            }
        }

        public void UpdateItem()
        {
            priceComponent.InitFromProduct(product, String.Empty);
			SetSoldOut(product.IsSoldOut());
        }
		
		public void Buy(int amount)
		{
			// Requests for sold-out products are dropped before they reach the shop.
			if (!product.IsSoldOut())
			{
				dailyShop.BuyProduct(this, amount);
			}
		}

		public void ShowPopup()
		{
			if (!product.IsSoldOut())
			{
				dailyShop.ShowProduct(this);
			}
		}

		private void SetSoldOut(bool soldOut)
		{
			if (soldOutVisual != null)
			{
				soldOutVisual.gameObject.SetActive(soldOut);
				priceComponent.gameObject.SetActive(!soldOut);
			}
			else
			{
				gameObject.SetActive(!soldOut);
			}

			if (offerVisual != null)
			{
				offerVisual.gameObject.SetActive(product.isOffer() && !soldOut);
			}
		}

		public void Show(bool show)
		{
            // A tile with no overlay stays hidden when sold out, matching SetSoldOut.
            gameObject.SetActive(show && product != null && ( soldOutVisual != null || !product.IsSoldOut() ) );
		}
	}
}
