/*
 * Builds the visual for a store product inside a given Image and returns the created object, or
 * null when only the Image sprite changes. Old card and item views under the image are destroyed
 * first. The product's single item type then picks the branch: gear, currencies, stickers and
 * unknown items get an item card, and cards get a card prefab built from the player's copy or a
 * fresh one. Card packs and other types only swap the sprite. When a prefab is created, the Image
 * itself is disabled so only the prefab shows.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

namespace PrivoTro.DragonFire
{
	public static class DailyShopIcons
	{
		public static GameObject SetVisualization(StoreProduct product, Image icon, bool simplified = false, bool hideAmounts = true)
		{
			GameObject go = null;
			icon.enabled = true;
			icon.preserveAspect = false;
			foreach (var cardUI in icon.GetComponentsInChildren<CardUI>())
			{
				cardUI.gameObject.DestroyDelayed();
			}
			foreach (var cardItemUI in icon.GetComponentsInChildren<CardItemUI>())
			{
				cardItemUI.gameObject.DestroyDelayed();
			}

			ItemType type = product.singleItemType();
			if (type == ItemType.Gear)
			{
				// Gear and cards read only the first entry of the product's items or cards list.
				var itemConfig = HeroEquippableItemConfigs.GetEquippableItemConfig(product.items[0].id);
				go = CardPopupUtility.CreateCardItemPrefab(itemConfig, icon.GetComponent<RectTransform>(), false, StoreConstants.ProductTierOverride.ColorNone);
				go.transform.localPosition = Vector3.zero;
				go.transform.localScale = Vector3.one;
                icon.enabled = false;
			}
			else if (type == ItemType.Card)
			{
				var config = CardConfigs.GetCardById(product.cards[0].cardId);
				var theCard = ClientMetaGame.MetaPlayer.FindCard(config.Id);
				if (theCard == null)
				{
					theCard = new Card(config);
				}
				go = CardPopupUtility.CreateCardPrefab(theCard, icon.GetComponent<RectTransform>(), false, simplified);
				go.transform.localPosition = Vector3.zero;
				go.transform.localScale = Vector3.one;
                icon.enabled = false;
			}
			else if (type == ItemType.RandomCardPack)
			{
				icon.sprite = CardItemUtil.GetCardPackGraphic(product.productTierOverride);
				icon.preserveAspect = true;
			}
			else if (type == ItemType.SoftCurrency || type == ItemType.HardCurrency || type == ItemType.Unknown || type == ItemType.PVPCurrency || type == ItemType.Sticker)
			{
                StoreConstants.ProductTierOverride overrideTier = product.GetOverrideTier();
				go = CardPopupUtility.CreateCardItemPrefab(product.items.FirstOrDefault(), icon.GetComponent<RectTransform>(), false, overrideTier);
				go.transform.localPosition = Vector3.zero;
				go.transform.localScale = Vector3.one;
                icon.enabled = false;
			}
			else
			{
				icon.sprite = ThemeUtil.GetItemTypeSprite(type);
			}

            if (go != null)
            {
                // With hideAmounts at its default of true, any amount labels on the new item card
                // are hidden.
                if (hideAmounts)
                {
                    var cui = go.GetComponentInChildren<CardItemUI>();
                    if (cui != null)
                    {
                        cui.HideAmounts();
                    }
                }
            }

			return go;
		}
	}
}
