/*
 * Tracks item counts keyed by ItemId. Sticker ids form a block starting at
 * StickersZeroStarsColor0, laid out as base + theme × StickerType.Count + level, with levels 0 to
 * 3 from ZeroStars to ThreeStars. ItemPile pairs an id with an amount and routes checks, adds and
 * removes through an Inventory; sticker ids are sent to the sticker methods using the given card's
 * theme. Inventory broadcasts ItemReceived or RemovedItems for every change, plus
 * SoftCurrencyChanged for soft currency. Remove never drops a count below zero.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using FullSerializer;


namespace PrivoTro.DragonFire
{
    public static class ItemIdExtension
    {
        public static bool IsSticker(this ItemId itemId)
        {
            // Both ends of the sticker range are inclusive.
            return (int)itemId >= (int)ItemId.StickersZeroStarsColor0 && (int)itemId <= (int)ItemId.StickersThreeStarsColor9;
        }

        public static bool IsColor(this ItemId itemId)
        {
            return ((int)itemId >= (int)ItemId.OutFitColor0 && (int)itemId <= (int)ItemId.OutFitColor36);
        }

        public static bool IsCurrency(this ItemId itemId)
        {
            return itemId == ItemId.SoftCurrency || itemId == ItemId.HardCurrency || itemId == ItemId.PVPCurrency;
        }

        /// <summary>
        /// The offset from the first sticker id is split by 4. For example, offset 9 gives level 9
        /// % 4 = 1, and StickerTheme gives theme 9 / 4 = 2.
        /// </summary>
        public static int StickerLevel(this ItemId itemId)
        {
            return (itemId - ItemId.StickersZeroStarsColor0) % 4;
        }

        public static int StickerTheme(this ItemId itemId)
        {
            return (itemId - ItemId.StickersZeroStarsColor0) / 4;
        }


        /// <summary>
        /// For example, theme 2 with OneStar gives base + 2 × Count + 1. Any type outside the four
        /// levels falls back to the zero-star id.
        /// </summary>
        public static ItemId GetSticker(StickerType stickerType, int themeIndex)
        {
            switch (stickerType)
            {
                case StickerType.ZeroStars:
                    return (ItemId)(ItemId.StickersZeroStarsColor0 + themeIndex * (int)StickerType.Count);
                case StickerType.OneStar:
                    return (ItemId)(ItemId.StickersZeroStarsColor0 + themeIndex * (int)StickerType.Count + 1);
                case StickerType.TwoStars:
                    return (ItemId)(ItemId.StickersZeroStarsColor0 + themeIndex * (int)StickerType.Count + 2);
                case StickerType.ThreeStars:
                    return (ItemId)(ItemId.StickersZeroStarsColor0 + themeIndex * (int)StickerType.Count + 3);
            }

            return (ItemId)(ItemId.StickersZeroStarsColor0 + themeIndex * (int)StickerType.Count);
        }
    }

    public struct ItemPile
    {
        public ItemPile(ItemId id, int amount)
        {
            this.id = id;
            this.amount = amount;
        }

        public ItemPile(string id, int amount)
        {
            // The name must match an ItemId exactly before parsing. An unknown name is logged and
            // becomes 0 SoftCurrency.
            if (System.Enum.GetNames(typeof(ItemId)).Contains(id)){
                this.id = (ItemId)System.Enum.Parse(typeof(ItemId), id, true);
                this.amount = amount;
            }else{
                Debug.LogError("Failed to parse resource " + id);
                this.id = ItemId.SoftCurrency;
                this.amount = 0;
            }

            
        }

        /// <summary>
        /// The currency code is mapped to an item id, and the amount is taken from the price value.
        /// </summary>
        public ItemPile(StoreProduct.ProductPrice productPrice)
        {
            this.id = OnlineConstants.CurrencyCodeToItemID(productPrice.currency.code);
            this.amount = productPrice.currency.value;
        }

        public ItemId id;
        public int amount;

        /// <summary>
        /// For a sticker, only the level comes from id; the theme comes from the card's config, so
        /// the card must be given. For example, a theme-0 one-star pile checked against a theme-3
        /// card reads the theme-3 one-star count.
        /// </summary>
        public int AmountInInventory(Inventory inventory, Card card)
        {
            if (id.IsSticker())
            {
                var stickerType = (StickerType)id.StickerLevel();
                var index = ThemeUtil.GetThemeIndexFromTag(card.config.theme);
                return inventory.GetInventoryStickerAmount(stickerType, index);
            }
            else
            {
                return AmountInInventory(inventory);
            }
        }

        public int AmountInInventory(Inventory inventory)
        {
            return inventory.GetItemAmount(id);
        }

        /// <summary>
        /// Passes when the held amount is at least amount, so equal counts pass.
        /// </summary>
        public bool CheckAmountInInventory(Inventory inventory, Card card)
        {
            return AmountInInventory(inventory, card) >= amount;
        }

        public bool CheckAmountInInventory(Inventory inventory)
        {
            return AmountInInventory(inventory) >= amount;
        }

        public void AddToInventory(Inventory inventory, Card card)
        {
            if (id.IsSticker())
            {
                var stickerType = (StickerType)id.StickerLevel();
                var index = ThemeUtil.GetThemeIndexFromTag(card.config.theme);
                inventory.ChangeInventoryStickerAmount(stickerType, index, amount);
                Messenger<Card, StickerType>.Broadcast("StickerAddedToCard", card, stickerType);
            }
            else 
            {
                inventory.Add(id, amount);
            }
        }

        /// <summary>
        /// The sticker route adds -amount through Add, which has no floor at zero as Remove has. It
        /// broadcasts the same StickerAddedToCard message as adding does.
        /// </summary>
        public void RemoveFromInventory(Inventory inventory, Card card)
        {
            if (id.IsSticker())
            {
                var stickerType = (StickerType)id.StickerLevel();
                var index = ThemeUtil.GetThemeIndexFromTag(card.config.theme);
                inventory.ChangeInventoryStickerAmount(stickerType, index, -amount);
                Messenger<Card, StickerType>.Broadcast("StickerAddedToCard", card, stickerType);
            }
            else
            {
                inventory.Remove(id, amount);
            }
        }
    }

    public class Inventory
	{
		private Dictionary<ItemId, int> items;

		public Inventory()
		{
			this.items = new Dictionary<ItemId, int>();
		}

        /// <summary>
        /// Any amount, including negative or zero, is added as given. ItemReceived carries the
        /// change, not the new total.
        /// </summary>
        public void Add(ItemId id, int amount)
        {
            if (!this.items.ContainsKey(id))
                this.items.Add(id, amount);
            else
                this.items[id] += amount;

            Messenger<ItemPile>.Broadcast("ItemReceived", new ItemPile(id, amount));

            switch (id)
            {
                case ItemId.SoftCurrency:
                    Messenger.Broadcast("SoftCurrencyChanged");
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Ids never added are ignored without a broadcast. actualAmount is the negative of what is
        /// really taken: for example, with 3 held, removing 5 gives max(-5, -3) = -3, stores max(0,
        /// -2) = 0, and RemovedItems carries -3.
        /// </summary>
        public void Remove(ItemId id, int amount)
        {
            if (this.items.ContainsKey(id))
            {
                int actualAmount =  Mathf.Max(-amount, -items[id]);
                this.items[id] = System.Math.Max(0, this.items[id] - amount);
                Messenger<ItemPile>.Broadcast("RemovedItems", new ItemPile(id, actualAmount));

                switch (id)
                {
                    case ItemId.SoftCurrency:
                        Messenger.Broadcast("SoftCurrencyChanged");
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Works by difference: with 10 held, setting 4 removes 6, and setting 12 adds 2. An equal
        /// target still calls Add with 0, so ItemReceived is broadcast. A negative target is
        /// floored at 0 by Remove.
        /// </summary>
        public void SetItemAmount(ItemId id, int amount)
        {
            int existingAmount = GetItemAmount(id);
            if (existingAmount > amount)
                Remove(id, existingAmount - amount);
            else
                Add(id, amount - existingAmount);
        }

        public int GetItemAmount(ItemId id)
        {
            return items.GetValueOrDefault(id, 0);
        }

        /// <summary>
        /// Any level outside the four known ones returns 0.
        /// </summary>
        public int GetInventoryStickerAmount(StickerType level, int themeIndex)
        {
            switch (level)
            {
                case StickerType.ZeroStars:
                    return GetItemAmount((ItemId)(ItemId.StickersZeroStarsColor0 + themeIndex * (int)StickerType.Count));
                case StickerType.OneStar:
                    return GetItemAmount((ItemId)(ItemId.StickersZeroStarsColor0 + themeIndex * (int)StickerType.Count + 1));
                case StickerType.TwoStars:
                    return GetItemAmount((ItemId)(ItemId.StickersZeroStarsColor0 + themeIndex * (int)StickerType.Count + 2));
                case StickerType.ThreeStars:
                    return GetItemAmount((ItemId)(ItemId.StickersZeroStarsColor0 + themeIndex * (int)StickerType.Count + 3));
            }

            return 0;
        }

        /// <summary>
        /// Any level outside the four known ones returns without changing anything. Otherwise the
        /// change goes through Add, so it broadcasts ItemReceived.
        /// </summary>
        public void ChangeInventoryStickerAmount(StickerType level, int themeIndex, int amount)
        {
            ItemId itemId = (ItemId)(ItemId.StickersZeroStarsColor0 + themeIndex * (int)StickerType.Count);


            switch (level)
            {
                case StickerType.ZeroStars:
                    itemId = (ItemId)(ItemId.StickersZeroStarsColor0 + themeIndex * (int)StickerType.Count);
                    break;
                case StickerType.OneStar:
                    itemId = (ItemId)(ItemId.StickersZeroStarsColor0 + themeIndex * (int)StickerType.Count + 1);
                    break;
                case StickerType.TwoStars:
                    itemId = (ItemId)(ItemId.StickersZeroStarsColor0 + themeIndex * (int)StickerType.Count + 2);
                    break;
                case StickerType.ThreeStars:
                    itemId = (ItemId)(ItemId.StickersZeroStarsColor0 + themeIndex * (int)StickerType.Count + 3);
                    break;
                default:
                    return; 
            }

            Add(itemId, amount);
        }

        /// <summary>
        /// Any level outside the four known ones falls back to the zero-star id for that theme.
        /// </summary>
        public ItemId GetStickerItemId(StickerType level, int themeIndex, int amount)
        {
            ItemId itemId = (ItemId)(ItemId.StickersZeroStarsColor0 + themeIndex * (int)StickerType.Count);

            switch (level)
            {
                case StickerType.ZeroStars:
                    itemId = (ItemId)(ItemId.StickersZeroStarsColor0 + themeIndex * (int)StickerType.Count);
                    break;
                case StickerType.OneStar:
                    itemId = (ItemId)(ItemId.StickersZeroStarsColor0 + themeIndex * (int)StickerType.Count + 1);
                    break;
                case StickerType.TwoStars:
                    itemId = (ItemId)(ItemId.StickersZeroStarsColor0 + themeIndex * (int)StickerType.Count + 2);
                    break;
                case StickerType.ThreeStars:
                    itemId = (ItemId)(ItemId.StickersZeroStarsColor0 + themeIndex * (int)StickerType.Count + 3);
                    break;

            }

            return itemId;
        }

        /// <summary>
        /// The old contents are cleared, then each entry goes through Add, so loading broadcasts
        /// ItemReceived for every item and SoftCurrencyChanged for soft currency. Keys are decimal
        /// id strings.
        /// </summary>
        public void FromJSON(fsData jsonData) {
            this.items.Clear();
            
            var itemsDict = jsonData.AsDictionary;
            foreach(var keyValue in itemsDict) {
                var id = (ItemId)int.Parse(keyValue.Key);
                var item = (int)keyValue.Value.AsInt64;
                this.Add(id, item);
            }
        }

        public void Reset()
        {
            this.items.Clear();
        }

        /// <summary>
        /// Checks run in order and the first match wins, so the card, gear and avatar-piece tests
        /// take precedence over the sticker range and the single-id tests. Anything unmatched is
        /// GenericItem.
        /// </summary>
        public static ItemType GetItemTypeFromId(ItemId item)
        {
            if (CardConfigs.IsCard(item))
                return ItemType.Card;
            else if (HeroEquippableItemConfigs.IsGear(item))
                return ItemType.Gear;
            else if (HeroEquippableItemConfigs.IsAvatarPiece(item))
                return ItemType.AvatarPiece;
            else if (item >= ItemId.StickersZeroStarsColor0 && item <= ItemId.StickersThreeStarsColor9)
                return ItemType.Sticker;
            else if (item == ItemId.PlayerXP)
                return ItemType.HeroExperience;
            else if (item == ItemId.SoftCurrency)
                return ItemType.SoftCurrency;
            else if (item == ItemId.HardCurrency)
                return ItemType.HardCurrency;
            else if (item == ItemId.PVPCurrency)
                return ItemType.PVPCurrency;
            else if (item == ItemId.RandomCardPack)
                return ItemType.RandomCardPack;
            else
                return ItemType.GenericItem;
        }
	}
}
