/*
 * Turns on a child named Glow on the buy-cards button when the player's soft currency covers the
 * card price. It rechecks at Start and whenever an ItemReceived or RemovedItems message arrives.
 * OnDestroy removes both listeners.
 */
using UnityEngine;
using DG.Tweening;

namespace PrivoTro.DragonFire
{
    public class BuyCardsButton : MonoBehaviour
    {
        private GameObject glow;

        private void ItemsChanged (ItemPile pile)
        {
            CheckGlowVisibility();
        }

        private void Start()
        {
			Transform glowTransform = transform.FindChild("Glow");
			if (glowTransform != null)
			{
				glow = glowTransform.gameObject;
			}

            Messenger <ItemPile>.AddListener("ItemReceived", ItemsChanged);
            Messenger <ItemPile>.AddListener("RemovedItems", ItemsChanged);
            CheckGlowVisibility();
        }

        private void OnDestroy()
        {
            Messenger<ItemPile>.RemoveListener("ItemReceived", ItemsChanged);
            Messenger<ItemPile>.RemoveListener("RemovedItems", ItemsChanged);
        }

        private void CheckGlowVisibility()
        {
            if (glow != null)
            {
                // Equality counts: with a price of 100, holding exactly 100 shows the glow.
                bool show = (ClientMetaGame.MetaPlayer.inventory.GetItemAmount(ItemId.SoftCurrency) >= ClientMetaGame.cardPrice);
                glow.SetActive(show);
            }
        }
    }
}
