/*
 * A card pack tile that shows the product's localized name and records a shop card pack purchase
 * when buying. When its own purchase succeeds, it opens the card pack popup with the received
 * cards.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;


namespace PrivoTro.DragonFire
{
    public class CardPackStorePack : CardPackStoreProduct
    {
        public DragonFireText productName;
        
        public override void Init(StoreProduct product)
        {
            base.Init(product);
            productName.Text = product.GetLocalizedName();
        }

        protected override void OnBuy()
        {
            base.OnBuy();
            PhoneUIData.Instance.statistics.AddCardPack(PhoneUIStatistics.CardPackType.CardPackShop);
            // Inventory amount updates are switched off as soon as the purchase is queued.
            Messenger<bool>.Broadcast("SetInventoryAmountUpdatesAllowed", false);
        }

        protected override void OnPurchaseJobSucceeded(StoreProduct purchasedProduct, ItemList receivedItems)
        {
            if (purchasedProduct == product)
            {
                CardPackPopup.InitData opcData = new CardPackPopup.InitData();
                opcData.initialPosition = (transform as RectTransform).InScreenSpacePosition();
                opcData.product = receivedItems.GetAsCardPack();
                opcData.packColor = product.GetOverrideTier();
                opcData.source = "MainShop";
                // The first item's amount is used as the category ID, so the product needs at
                // least one item.
                opcData.cardPackCategoryID = product.items[0].amount;
                CardPackStoreHandler.instance.PushChild("CardPackPopupScene", opcData);
            }
        }
    }
}
