/*
 * Fills a popup's title and body text from a StoreProduct's name, card list, item list and price,
 * and keeps the product so the purchase button can buy it through Store.Instance. SetPurchase must
 * run before OnPurchasePressed, because that method sends the stored product reference. Both
 * buttons then hide the popup's GameObject.
 */
using UnityEngine;
using UnityEngine.UI;

namespace PrivoTro.DragonFire
{
    public class TestPurchasePopup : MonoBehaviour
    {
        public Text title;
        public Text content;

        /// <summary>
        /// Set only by SetPurchase and null until then.
        /// </summary>
        StoreProduct productRef;

        public void SetPurchase(StoreProduct product)
        {
            title.text = product.name;
            productRef = product;

            string contentText = string.Empty;

            if (product.cards.Count > 0)
            {
                contentText += "Cards: ";
                for (int i = 0; i < product.cards.Count; ++i)
                {
                    if (i > 0)
                        contentText += ", ";

                    // Card names are written as their NameKey and joined with ", ", so two cards
                    // give "Cards: A, B" followed by a newline.
                    contentText += CardConfigs.GetCardById(product.cards[i].cardId).NameKey;
                }
                contentText += "\n";
            }

            if (product.items.Count > 0)
            {
                contentText += "Items: ";
                for (int i = 0; i < product.items.Count; ++i)
                {
                    if (i > 0)
                        contentText += ", ";

                    ItemPile itemReward = product.items[i];

                    // Coins show their amount, so 50 gives "50 x Coins". Gear and avatar pieces
                    // show only their name key, with no amount. Any other item shows its amount
                    // and its id as text.
                    if (itemReward.id == ItemId.SoftCurrency)
                    {
                        contentText += string.Empty + itemReward.amount + " x Coins";
                    }
                    else if (HeroEquippableItemConfigs.IsGear(itemReward.id) || HeroEquippableItemConfigs.IsAvatarPiece(itemReward.id))
                    {
                        contentText += string.Empty + HeroEquippableItemConfigs.GetEquippableItemConfig(itemReward.id).nameKey;
                    }
                    else
                    {
                        contentText += string.Empty + itemReward.amount + " x " + itemReward.id;
                    }

                }
                contentText += "\n";
            }

            // A non-empty IAP id wins. Otherwise the active price's value and currency code are
            // shown, with the code "CN" shown as "coins".
            if (!string.IsNullOrEmpty(product.iapId))
            {
                contentText += "Price: in-app purchase (" + product.iapId + "):" ;

                IAPManager.IAPInformation productInformation = Store.Instance.iap.GetIAPInformation(product.iapId);
                contentText += productInformation.formattedPrice;
            }
            else
            {
                contentText += "Price: " + product.GetActivePrice().currency.value + " ";
                if (product.GetActivePrice().currency.code == "CN")
                {
                    contentText += "coins";
                }
                else
                {
                    contentText += product.GetActivePrice().currency.code;
                }
            }

            content.text = contentText;
        }


        void ClosePopup()
        {
            gameObject.SetActive(false);
        }

        public void OnClosePressed()
        {
            ClosePopup();
        }

        public void OnPurchasePressed()
        {
            // Buys a quantity of 1 before the popup is hidden.
            Store.Instance.Purchase(productRef, 1);

            ClosePopup();
        }
    }



}
