/*
 * Describes one reward: its item type, amount, theme, item ids and star level, or a whole
 * card-pack ItemList. A reward can be built from JSON or from inventory types such as ItemPile,
 * ItemList, ItemId and CardPile. The static factories choose a constructor from the item type:
 * pack lists keep their ItemList, while other lists are reduced to their first item or to all of
 * their cards. IsEqual decides whether two rewards match.
 */
using UnityEngine;
using FullSerializer;
using System.Collections.Generic;
using System.Linq;

namespace PrivoTro.DragonFire
{
	public class LootConfig
	{
		public ItemType type { get; private set; }
		public int amount { get; private set; }
		public int themeIndex { get; private set; }
		public int[] itemList { get; private set; }
		public int starLevel { get; private set; }
		public ItemList packItems;

		/// <summary>
		/// -1 means no special slot. IsEqual treats two configs with the same specialIndex other
		/// than -1 as equal; plain configs that keep -1 are compared by their fields.
		/// </summary>
		public int specialIndex = -1;

		public LootConfig(fsData data)
		{
			Dictionary<string, fsData> dict = data.AsDictionary;

			type = JSONUtils.ParseEnum<ItemType>("ItemType", dict, ItemType.SoftCurrency);
			amount = JSONUtils.ParseInt("Amount", dict);
			
			string themeTag = JSONUtils.ParseString("Theme", dict);
			// When "Theme" is absent, themeIndex stays 0.
			if (themeTag != null)
			{
				themeIndex = ThemeUtil.GetThemeIndexFromTag(themeTag);
			}

			// A missing "Items" key yields an empty array rather than null.
			itemList = JSONUtils.ParseArray("Items", dict, new List<fsData>()).Select(x => (int)x.AsInt64).ToArray();

			starLevel = JSONUtils.ParseInt("StarLevel", dict);
		}

		public LootConfig(ItemType type, int amount, int themeIndex, int[] itemList, int starLevel)
		{
			this.type = type;
			this.amount = amount;
			this.themeIndex = themeIndex;
			this.itemList = itemList;
			this.starLevel = starLevel;
		}

		public LootConfig(ItemType type, ItemPile itemPile)
		{
			this.type = type;
			this.amount = itemPile.amount;
			this.themeIndex = 0;
			this.itemList = new[] { (int)itemPile.id };
			this.starLevel = 0;
		}

		public LootConfig(ItemList itemList, int amount = 0)
		{
			this.type = ItemType.RandomCardPack;
			this.amount = amount;
			this.themeIndex = 0;
			this.packItems = itemList;
			this.itemList = new int[0];
			this.starLevel = 0;
		}

		public LootConfig(ItemId item, int quantity)
		{
			this.type = ItemList.GetItemTypeById(item);
			this.amount = quantity;
			this.packItems = null;

			this.itemList = new[] { (int)item };

			// For items that are not stickers, starLevel and themeIndex remain 0.
			if (this.type == ItemType.Sticker)
			{
				this.starLevel = item.StickerLevel();
				this.themeIndex = item.StickerTheme();
			}
		}

		public bool IsEqual(LootConfig loot)
		{
			if (loot == null)
				return false;
			// itemList is compared by array reference, so equal ids held in separately built
			// arrays do not match, except for RandomCardPack, which skips that check. packItems is
			// never compared.
			return (type == loot.type &&
				(type == ItemType.RandomCardPack ||
				itemList == loot.itemList) &&
				starLevel == loot.starLevel &&
				themeIndex == loot.themeIndex &&
				amount == loot.amount) ||
				(specialIndex != -1 && specialIndex == loot.specialIndex);
		}

		public static LootConfig GetSimpleLootConfig(ItemList itemList)
		{
			// Items take precedence over cards, and only the first item is used. Cards keep every
			// id but take the amount of the first card: cards {7 x2, 9 x5} give itemList [7, 9]
			// and amount 2. An empty list logs an error and returns null.
			if (itemList.items.Count > 0)
			{
				return GetSimpleLootConfig(itemList.items[0]); 
			}
			if (itemList.cards.Count > 0)
			{
				int[] cardArray = new int[itemList.cards.Count]; 
				for (int i = 0; i < itemList.cards.Count; i++)
				{
					cardArray[i] = itemList.cards[i].cardId;
				}
				return new LootConfig(ItemType.Card, itemList.cards[0].amount, 0, cardArray, 0);
			}
			Debug.LogError("Not supported reward type");
			return null;
		}

		public static LootConfig GetSimpleLootConfig(ItemPile item)
		{
			ItemId id = item.id;
			ItemType type = Inventory.GetItemTypeFromId(id);

			// Currency rewards store no item ids. Gear and Color keep the item id, and stickers
			// store their theme and level with an empty list. RandomCardPack gets amount 0.
			switch (type)
			{
				case ItemType.SoftCurrency:
					return new LootConfig(ItemType.SoftCurrency, item.amount, 0, new int[0], 0);
				case ItemType.PVPCurrency:
					return new LootConfig(ItemType.PVPCurrency, item.amount, 0, new int[0], 0);
				case ItemType.HardCurrency:
					return new LootConfig(ItemType.HardCurrency, item.amount, 0, new int[0], 0);
				case ItemType.Gear:
				case ItemType.Color:
					return new LootConfig(type, item);
				case ItemType.Sticker:
					return new LootConfig(ItemType.Sticker, item.amount, id.StickerTheme(), new int[0], id.StickerLevel());
				case ItemType.RandomCardPack:
					return new LootConfig(ItemType.RandomCardPack, 0, 0, new int[0], 0);
			}

			Debug.LogError("Not supported reward for this item type " + id);
			// An unsupported type logs an error but still returns a non-null fallback of 10 soft
			// currency.
			return new LootConfig(ItemType.SoftCurrency, 10, 0, new int[0], 0);
		}

		public static LootConfig GetSimpleLootConfig(ItemList.CardPile cardPile)
		{
			return new LootConfig(ItemType.Card, cardPile.amount, 0, new int[] { cardPile.cardId }, 0);
		}

		public static LootConfig GetLootConfig(ItemList itemList)
		{
			// Pack lists keep the whole ItemList and use amount 0.
			if (itemList.IsPackItem())
			{
				return new LootConfig(itemList, 0);
			}
			return GetSimpleLootConfig(itemList);
		}
	}
}
