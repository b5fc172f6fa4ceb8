/*
 * A reward bundle of item piles, card piles and nested card packs, which can be read from and
 * written to JSON, granted to the player, and inspected for display. AddItemsToInventory grants
 * items and cards, logs tracking events for each, then recurses into the nested packs.
 * singleItemType and GetItemTypeById classify the contents for the localized name, and getItems
 * turns piles into config objects that GetRequiredAssets maps to UI asset names. When the instance
 * is a StoreProduct, its tier override changes some of those asset names.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace PrivoTro.DragonFire
{
    public class ItemList
    {
        /// <summary>
        /// A card id with the number of copies the bundle grants.
        /// </summary>
        public struct CardPile
        {
            public int cardId;
            public int amount;
            public CardPile(int cardId, int amount)
            {
                this.cardId = cardId;
                this.amount = amount;
            }
        }

        public struct ItemPart
        {
            public int itemid;
            public int value;
        }

        public List<ItemPile> items = new List<ItemPile>();
        public List<CardPile> cards = new List<CardPile>();
        /// <summary>
        /// AddItemsToInventory grants these nested bundles, but ToJSON and FromJSON neither write
        /// nor read them, and TotalItemsAmount does not count them.
        /// </summary>
        public List<ItemList> cardPacks = new List<ItemList>();

        public ItemList()
        {
        }

        public ItemList(string json)
        {
            FromJSON(json);
        }

        public ItemList(FullSerializer.fsData json)
        {
            FromJSON(json);
        }

        /// <summary>
        /// Empties all three lists. FromJSON only appends, so call this before reusing an instance
        /// for new data.
        /// </summary>
        public virtual void Reset()
        {
            items.Clear();
            cards.Clear();
            cardPacks.Clear();
        }

        /// <summary>
        /// Item amounts are multiplied by count: an amount of 50 with a count of 3 adds 150. Piles
        /// with the RandomCardPack id are not added to the inventory.
        /// </summary>
        public void AddItemsToInventory(EventTrackingManager.InventorySource source = EventTrackingManager.InventorySource.Unknown, int count = 1)
        {
            foreach (ItemPile item in items)
            {
                if (item.id != ItemId.RandomCardPack)
                {
                    int totalAmount = item.amount * count;

                    ClientMetaGame.MetaPlayer.inventory.Add(item.id, totalAmount);
                    // Runs after Add, so the coin balance that TrackItemsAdded reports already
                    // includes this amount.
                    TrackItemsAdded(item.id, totalAmount, source.ToString());
                }
            }

            int cardAmountAdded = 0;
            foreach (CardPile card in cards)
            {
                CardConfig cardById = CardConfigs.GetCardById(card.cardId);
                // Copies are given one at a time, card.amount times count, so an amount of 2 with
                // a count of 3 makes six calls.
                for (int j = 0; j < card.amount * count; j++)
                {
                    ClientMetaGame.GiveCard(cardById);
                }
                EventTrackingManager.Instance.LogPlayerItemsEarnedEvent(source.ToString(), ItemType.Card, card.cardId, card.amount);
                cardAmountAdded += card.amount;
            }

            // One cards-earned event covers the sum over all piles, and none is sent when the list
            // has no cards.
            if (cardAmountAdded > 0)
            {
                EventTrackingManager.Instance.LogPlayerCardsEarnedEvent(source.ToString(), cardAmountAdded);
            }

            foreach (var item in cardPacks)
            {
                // Each nested pack grants its own contents with the same source and its default
                // count of 1.
                item.AddItemsToInventory(source);
            }
        }

        /// <summary>
        /// Currency items first get a coin event, with soft currency logged as Coins and PVP and
        /// hard currency as their own types. Every item then gets the generic item event.
        /// </summary>
        void TrackItemsAdded(ItemId item, int amount, string source)
        {
            switch (item)
            {
                case ItemId.SoftCurrency:
                case ItemId.PVPCurrency:
                case ItemId.HardCurrency:
                    EventTrackingManager.CoinType coinType = EventTrackingManager.CoinType.Coins;
                    if (item == ItemId.PVPCurrency)
                        coinType = EventTrackingManager.CoinType.PVP;
                    else if (item == ItemId.HardCurrency)
                        coinType = EventTrackingManager.CoinType.Hard;

                    EventTrackingManager.Instance.LogPlayerCoinsEarnedEvent(source, coinType, amount, ClientMetaGame.MetaPlayer.inventory.GetItemAmount(item));
                    break;
            }

            EventTrackingManager.Instance.LogPlayerItemsEarnedEvent(source, GetItemTypeById(item), (int)item, amount);
        }

        /// <summary>
        /// Returns the first nested pack when any exist, otherwise this bundle itself.
        /// </summary>
        public ItemList GetAsCardPack()
        {
            if (cardPacks.Count > 0)
            {
                return cardPacks[0];
            }
            return this;
        }

        public bool ContainsItem(ItemId item)
        {
            return items.Any(i => i.id == item);
        }

        /// <summary>
        /// Counts piles, not quantities: one pile of 100 coins plus two card piles gives 3.
        /// </summary>
        public int TotalItemsAmount
        {
            get { return items.Count + cards.Count; }
        }

        /// <summary>
        /// True with two or more piles of any kind, such as one coin pile plus one card pile. A
        /// single pile of many cards is not a pack.
        /// </summary>
        public bool IsPackItem()
        {
            return items.Count + cards.Count > 1;
        }

        /// <summary>
        /// Cards take precedence over items, and only the first item pile is classified. An empty
        /// list logs an error and returns Unknown.
        /// </summary>
        public ItemType singleItemType()
        {
            if (cards.Count > 0)
            {
                return ItemType.Card;
            }

            if (items.Count > 0)
            {
                var itemId = items[0].id;
                return GetItemTypeById(itemId);
            }

            Debug.LogError("Empty product without items, cards or cardparts");
            return ItemType.Unknown;
        }

        /// <summary>
        /// The checks run in order, so an id that several tests accept gets the first match. An id
        /// that matches none logs an error and returns Unknown.
        /// </summary>
        public static ItemType GetItemTypeById(ItemId id)
        {
            if (CardConfigs.IsCard(id))
            {
                return ItemType.Card;
            }
            if (HeroEquippableItemConfigs.IsGear(id))
            {
                return ItemType.Gear;
            }
            if (HeroEquippableItemConfigs.IsAvatarPiece(id))
            {
                return ItemType.AvatarPiece;
            }
            if (id.IsSticker())
            {
                return ItemType.Sticker;
            }
            if (id == ItemId.SoftCurrency)
            {
                return ItemType.SoftCurrency;
            }
            if (id == ItemId.HardCurrency)
            {
                return ItemType.HardCurrency;
            }
            if (id == ItemId.PVPCurrency)
            {
                return ItemType.PVPCurrency;
            }
            if (id == ItemId.PlayerXP)
            {
                return ItemType.HeroExperience;
            }
            if (id == ItemId.RandomCardPack)
            {
                return ItemType.RandomCardPack;
            }

            Debug.LogError("Unknown ItemId: " + id);
            return ItemType.Unknown;
        }

        public string GetItemLocalization()
        {
            // Any bundle with more than one pile is named as a card pack, whatever it contains.
            if (IsPackItem())
            {
                return LocalizationManager.Instance.GetText("DF_CARDPACK", forceMasterLanguage: false);
            }

            ItemType itemType = singleItemType();

            // Card and equippable names come from the first pile. For gear and avatar pieces the
            // text key is the config's nameKey with a DF_NAME_ prefix.
            if (itemType == ItemType.Card && cards.Count > 0)
            {
                return LocalizationManager.Instance.GetCardNameText(CardConfigs.GetCardById(cards[0].cardId));
            }
            else if (itemType == ItemType.Gear && items.Count > 0)
            {
                return LocalizationManager.Instance.GetText("DF_NAME_" + HeroEquippableItemConfigs.GetEquippableItemConfig(items[0].id).nameKey, forceMasterLanguage: false);
            }
            else if (itemType == ItemType.AvatarPiece && items.Count > 0)
            {
                return LocalizationManager.Instance.GetText("DF_NAME_" + HeroEquippableItemConfigs.GetEquippableItemConfig(items[0].id).nameKey, forceMasterLanguage: false);
            }
            else if (itemType == ItemType.Sticker)
            {
                return LocalizationManager.Instance.GetText("DF_STICKER", forceMasterLanguage: false);
            }
            else if (itemType == ItemType.SoftCurrency)
            {
                return LocalizationManager.Instance.GetText("DF_COIN", forceMasterLanguage: false);
            }
            else if (itemType == ItemType.Color)
            {
                return LocalizationManager.Instance.GetText("DF_COLOR", forceMasterLanguage: false);
            }
            else if (itemType == ItemType.HardCurrency)
            {
                return LocalizationManager.Instance.GetText("DF_CASH", forceMasterLanguage: false);
            }
            else if (itemType == ItemType.PVPCurrency)
            {
                return LocalizationManager.Instance.GetText("DF_PVPCOIN", forceMasterLanguage: false);
            }
            else
            {
                // Types with no branch here, such as HeroExperience and RandomCardPack, get an
                // empty name.
                return string.Empty;
            }
        }

        /// <summary>
        /// A lazy sequence: first the cards as boxed CardPile values, then each item as its gear or
        /// avatar config when the id is one, otherwise the ItemPile itself. FirstOrDefault yields
        /// null when no config has the id.
        /// </summary>
        public IEnumerable<object> getItems()
        {
            foreach (var card in cards)
            {
                yield return card;
            }

            foreach (var item in items)
            {
                if (HeroEquippableItemConfigs.IsGear(item.id))
                {
                    yield return HeroEquippableItemConfigs.Gear.FirstOrDefault(i => i.itemId == item.id);
                }
                else if (HeroEquippableItemConfigs.IsAvatarPiece(item.id))
                {
                    yield return HeroEquippableItemConfigs.AvatarParts.FirstOrDefault(i => i.itemId == item.id);
                }
                else
                {
                    yield return item;
                }
            }
        }

        public string[] GetRequiredAssets()
        {
            // A set, so an asset name needed by several entries is returned once.
            HashSet<string> names = new HashSet<string>();

            foreach (object o in getItems())
            {
                // Branches on the runtime type of each yielded object. An object that matches no
                // branch, including null, adds nothing.
                if (o is GearConfig)
                {
                    GearConfig gear = (o as GearConfig);
                    names.Add(CardItemUtil.GetOutfitCardName(gear.AssetId, gear.slot));
                }
                else if (o is CardConfig)
                {
                    CardConfig card = (o as CardConfig);
                    names.Add(card.CardUIId);
                    names.Add(card.ImageLowRes);
                }
                else if (o is CardPile)
                {
                    var card = (CardPile)o;
                    var cardConfig = CardConfigs.GetCardById(card.cardId);
                    names.Add(cardConfig.CardUIId);
                    names.Add(cardConfig.ImageLowRes);
                }
                else if (o is ItemPile)
                {
                    var tier = StoreConstants.ProductTierOverride.ColorNone;
                    // Only a StoreProduct changes the tier. Any other list uses ColorNone for the
                    // coin, cash and pack card names.
                    if (this is StoreProduct)
                    {
                        tier = ((StoreProduct)this).GetOverrideTier();
                    }
                    // Every item pile needs the shared CardItemUI asset in addition to its
                    // type-specific card.
                    names.Add("CardItemUI");
                    var item = (ItemPile)o;

                    if (item.id.IsSticker())
                    {
                        var stickerImage = StickerUtils.GetStickerCardImageName(item.id.StickerLevel(), item.id.StickerTheme(), true);
                        names.Add(stickerImage);
                    }
                    else if (item.id.IsColor())
                    {
                        names.Add(CardItemUtil.GetColorCardName());
                    }
                    else if (item.id == ItemId.SoftCurrency)
                    {
                        // The coin and cash card names also depend on the pile amount.
                        names.Add(CardItemUtil.GetCoinCardName(item.amount, true, tier));
                    }
                    else if (item.id == ItemId.PVPCurrency)
                    {
                        names.Add(CardItemUtil.GetPVPCoinCardName());
                    }
                    else if (item.id == ItemId.HardCurrency)
                    {
                        names.Add(CardItemUtil.GetHardCurrencyCardName(item.amount, true, tier));
                    }
                    else if (item.id == ItemId.RandomCardPack)
                    {
                        names.Add(CardItemUtil.GetCardPackName(tier));
                    }
                }
            }

            return names.ToArray();
        }

        /// <summary>
        /// Returns the productTierOverride field for a StoreProduct and ColorNone for any other
        /// list.
        /// </summary>
        public StoreConstants.ProductTierOverride GetOverrideTier()
        {
            if (this is StoreProduct)
            {
                return ((StoreProduct)this).productTierOverride;
            }

            return StoreConstants.ProductTierOverride.ColorNone;
        }

        /// <summary>
        /// Writes items and cards as lists of id and quantity objects under "items" and "cards".
        /// Both keys are present even when a list is empty, and cardPacks are not written. Item ids
        /// go out as their numeric enum values.
        /// </summary>
        public string ToJSON()
        {
            FullSerializer.fsData root = FullSerializer.fsData.CreateDictionary();
            FullSerializer.fsData itemList = FullSerializer.fsData.CreateList();
            foreach (ItemPile item in items)
            {
                FullSerializer.fsData itemData = FullSerializer.fsData.CreateDictionary();
                itemData.AsDictionary.Add("id", new FullSerializer.fsData((long)item.id));
                itemData.AsDictionary.Add("quantity", new FullSerializer.fsData((long)item.amount));
                itemList.AsList.Add(itemData);
            }
            root.AsDictionary.Add("items", itemList);
            FullSerializer.fsData cardList = FullSerializer.fsData.CreateList();
            foreach (CardPile card in cards)
            {
                FullSerializer.fsData cardData = FullSerializer.fsData.CreateDictionary();
                cardData.AsDictionary.Add("id", new FullSerializer.fsData((long)card.cardId));
                cardData.AsDictionary.Add("quantity", new FullSerializer.fsData((long)card.amount));
                cardList.AsList.Add(cardData);
            }
            root.AsDictionary.Add("cards", cardList);
            return FullSerializer.fsJsonPrinter.CompressedJson(root);
        }

        public void FromJSON(string data)
        {
            FullSerializer.fsData json = FullSerializer.fsJsonParser.Parse(data);
            this.FromJSON(json);
        }

        /// <summary>
        /// Appends to the existing lists without clearing them, and ignores a missing or null
        /// "items" or "cards" key. Entries with a missing or negative id are skipped, and a missing
        /// quantity means 1, so {"items":[{"id":5}]} adds one pile of item 5 with amount 1.
        /// </summary>
        public void FromJSON(FullSerializer.fsData json)
        {
            Dictionary<string, FullSerializer.fsData> dictionary = json.AsDictionary;
            if (JSONUtils.ContainsNotNull("items", dictionary))
            {
                foreach (FullSerializer.fsData itemData in dictionary["items"].AsList)
                {
                    int id = JSONUtils.ParseInt("id", itemData.AsDictionary, -1);
                    if (id >= 0)
                    {
                        int amount = JSONUtils.ParseInt("quantity", itemData.AsDictionary, 1);
                        this.items.Add(new ItemPile((ItemId)id, amount));
                    }
                }
            }
            if (JSONUtils.ContainsNotNull("cards", dictionary))
            {
                foreach (FullSerializer.fsData cardData in dictionary["cards"].AsList)
                {
                    int cardId = JSONUtils.ParseInt("id", cardData.AsDictionary, -1);
                    if (cardId >= 0)
                    {
                        int amount = JSONUtils.ParseInt("quantity", cardData.AsDictionary, 1);
                        this.cards.Add(new CardPile(cardId, amount));
                    }
                }
            }
        }
    }
}
