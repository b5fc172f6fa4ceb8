/*
 * Fills an offer popup's content area: the configured layout matching the requested value is
 * activated and the others hidden, then the offer's rewards go into its display slots in the order
 * of itemsOrder. Each id is looked up first among the list's items, then among its cards.
 */
using UnityEngine;

namespace PrivoTro.DragonFire
{
    public class OfferPopupContent : MonoBehaviour
    {
        public enum OfferContentLayout
        {
            Items_1,
            Items_2,
            Items_3,
            Items_5
        }

        [System.Serializable]
        public class ContentLayout
        {
            public OfferContentLayout layout;
            public GameObject layoutRootObj;
            public OfferLootItem mainOfferItem;
            public DragonFireText descriptionText;
        }

        public ContentLayout[] contentLayouts;

        public void SetupContent(OfferContentLayout selectedLayout, int[] itemsOrder, ItemList itemList, string description)
        {
            // If no configured layout matches, nothing is filled.
            ContentLayout currentLayout = SelectLayout(selectedLayout);

            if (currentLayout != null)
            {
                currentLayout.descriptionText.Text = description;

                // Inactive children are included, so slots that are hidden at this point are still
                // filled.
                OfferLootItem[] lootItems = currentLayout.layoutRootObj.GetComponentsInChildren<OfferLootItem>(true);
                int index = 0;

                foreach (int itemsId in itemsOrder)
                {
                    LootManager.RewardInfo rewardInfo = FindItem(itemsId, itemList);
                    if (rewardInfo != null)
                    {
                        // The first reward found goes to mainOfferItem when the layout has one;
                        // later rewards take the next unset loot item. index is not reset between
                        // ids, so the scan resumes where it stopped, and rewards beyond the last
                        // free slot are dropped.
                        if (currentLayout.mainOfferItem != null && !currentLayout.mainOfferItem.IsItemSet)
                        {
                            currentLayout.mainOfferItem.Init(rewardInfo);
                        }
                        else
                        {
                            for (; index < lootItems.Length; ++index)
                            {
                                if (!lootItems[index].IsItemSet)
                                {
                                    lootItems[index].Init(rewardInfo);
                                    break;
                                }
                            }
                        }
                    }
                }
            }
        }

        ContentLayout SelectLayout(OfferContentLayout selectedLayout)
        {
            ContentLayout foundLayout = null;

            // Every entry is visited so all non-matching roots are deactivated; if several entries
            // share the layout, all of them are activated and the last one is returned.
            for (int i = 0; i < contentLayouts.Length; ++i)
            {
                if (contentLayouts[i].layout == selectedLayout)
                {
                    contentLayouts[i].layoutRootObj.SetActive(true);
                    foundLayout = contentLayouts[i];
                }
                else
                {
                    contentLayouts[i].layoutRootObj.SetActive(false);
                }
            }

            return foundLayout;
        }

        LootManager.RewardInfo FindItem(int id, ItemList itemList)
        {
            // The same int is compared as an ItemId against items and as a card id against cards,
            // so an item match wins over a card with the same number.
            ItemId itemId = (ItemId)id;

            StoreConstants.ProductTierOverride tierOverride = itemList.GetOverrideTier();
            foreach (var item in itemList.items)
            {
                if (item.id == itemId)
                {
                    // Only random card packs carry the list's tier override; other items get
                    // ColorNone, while cards always get the override.
                    if (item.id == ItemId.RandomCardPack) {
                        return new LootManager.RewardInfo(item, tierOverride);
                    }
                    return new LootManager.RewardInfo(item, StoreConstants.ProductTierOverride.ColorNone);
                }
            }

            foreach (var card in itemList.cards) {
                if (card.cardId == id) {
                    return new LootManager.RewardInfo(card, tierOverride);
                }
            }

            return null;
        }
    }
}
