/*
 * Builds sprite asset names for card slots, outfit cards, currency cards and card packs, and loads
 * them through ThemeUtil. It also maps rarity levels and amounts to display strings. Currency card
 * names embed a level that comes either from an explicit tier override (the tier's value plus one)
 * or from where the amount falls among the configured thresholds. Each sprite getter only passes
 * on the name built by its matching name getter.
 */
using System;
using UnityEngine;

namespace PrivoTro.DragonFire
{

    public static class CardItemUtil
    {
        /// <summary>
        /// Indexed by the GearType value, so slot values 0 to 2 map to Head, Body and Weapon in
        /// that order.
        /// </summary>
        private static string[] gearSlotNameMapping = new string[3] { "Head", "Body", "Weapon" };
        public static Sprite GetCardSlot(string theme, GearType slot)
        {
            // Any theme other than "Gen" gives a per-slot name; for example, slot value 2 with
            // theme "Foo" gives "CardSlotWeaponFoo". "Gen" uses one shared name for every slot.
            string assetName = theme != "Gen" ? "CardSlot" + gearSlotNameMapping[(int)slot] + theme : "CardSlotGen";
            return ThemeUtil.GetSpriteAsset(assetName);
        }

        public static Sprite GetCoinCardSprite(int amount, bool lowRes = false, StoreConstants.ProductTierOverride overrideTier = StoreConstants.ProductTierOverride.ColorNone)
        {
            return ThemeUtil.GetSpriteAsset(GetCoinCardName(amount, lowRes, overrideTier));
        }

        public static Sprite GetPVPCoinCardSprite(bool lowRes = false)
        {
            return ThemeUtil.GetSpriteAsset(GetPVPCoinCardName(lowRes));
        }

        public static Sprite GetHardCurrencyCardSprite(int amount, bool lowRes = false, StoreConstants.ProductTierOverride overrideTier = StoreConstants.ProductTierOverride.ColorNone)
        {
            return ThemeUtil.GetSpriteAsset(GetHardCurrencyCardName(amount, lowRes, overrideTier));
        }

        public static Sprite GetOutfitCard(string assetId, GearType slot, bool lowRes = false)
        {
            return ThemeUtil.GetSpriteAsset(GetOutfitCardName(assetId, slot, lowRes));
        }

        public static Sprite GetCardPackGraphic(StoreConstants.ProductTierOverride color)
        {
            return ThemeUtil.GetSpriteAsset(GetCardPackName(color));
        }

        public static string GetOutfitCardName(string assetId, GearType slot, bool lowRes = false)
        {
            string resString = (!lowRes) ? string.Empty : "LowRes";
            string gearNameEnd = slot.ToString() + "GearUI";
            // Cuts off as many trailing characters as the slot name plus "GearUI" contains,
            // without checking that they match. So assetId must end with that suffix: a slot named
            // Head with "KnightHeadGearUI" gives "Knight", then "KnightOutfitCard". A shorter
            // assetId makes Remove throw.
            string assetIdBase = assetId.Remove(assetId.Length - gearNameEnd.Length);
            return assetIdBase + "OutfitCard" + resString;
        }

        public static string GetPVPCoinCardName(bool lowRes = false)
        {
            string resString = (!lowRes) ? string.Empty : "LowRes";
            return "PvpCoinsCardDetailedFrame" + resString;
        }

        public static string GetHardCurrencyCardName(int amount, bool lowRes = false, StoreConstants.ProductTierOverride overrideTier = StoreConstants.ProductTierOverride.ColorNone)
        {
            // An override tier takes precedence over the amount: a tier with value n gives level n
            // + 1.
            int level = (overrideTier == StoreConstants.ProductTierOverride.ColorNone)
                ? HardCurrencyCardLevel(amount)
                : (int)overrideTier + 1;

            string resString = (!lowRes) ? string.Empty : "LowRes";
            // For example, level 2 in low resolution gives "DollarsLvl2CardDetailedFrameLowRes".
            return "DollarsLvl" + level + "CardDetailedFrame" + resString;
        }

        public static string GetCoinCardName(int amount, bool lowRes = false, StoreConstants.ProductTierOverride overrideTier = StoreConstants.ProductTierOverride.ColorNone)
        {
            int level = (overrideTier == StoreConstants.ProductTierOverride.ColorNone)
                ? CoinCardLevel(amount)
                : (int)overrideTier + 1;

            string resString = (!lowRes) ? string.Empty : "LowRes";
            return "CoinsLvl" + level + "CardDetailedFrame" + resString;
        }

        public static string GetCardPackName(StoreConstants.ProductTierOverride color = StoreConstants.ProductTierOverride.ColorNone)
        {
            // ColorNone falls back to Color1, and the name ends in the enum's numeric value.
            StoreConstants.ProductTierOverride packColor = color == StoreConstants.ProductTierOverride.ColorNone ? StoreConstants.ProductTierOverride.Color1 : color;
            return "CardPackImage" + (int)packColor;
        }

        /// <summary>
        /// Level is the position of the first threshold above the amount, plus one. Example with
        /// thresholds {100, 500}: 50 gives 1, 300 gives 2. Amounts at or above every threshold give
        /// the top level, the number of thresholds.
        /// </summary>
        public static int HardCurrencyCardLevel(int amount)
        {
            // An empty threshold list gives level 0. The last band and the overflow share the top
            // level, so with {100, 500} both 300 and 800 give 2.
            int level = PlayerConfig.HardCurrencyLevels.Length; 
            for (int i = 0; i < PlayerConfig.HardCurrencyLevels.Length; ++i)
            {
                if (amount < PlayerConfig.HardCurrencyLevels[i])
                {
                    level = i + 1;
                    break;
                }
            }
            return level;
        }

        public static int CoinCardLevel(int amount)
        {
            // Same banding as HardCurrencyCardLevel, applied to the coin thresholds.
            int level = PlayerConfig.CoinLevels.Length;
            for (int i = 0; i < PlayerConfig.CoinLevels.Length; ++i)
            {
                if (amount < PlayerConfig.CoinLevels[i])
                {
                    level = i + 1;
                    break;
                }
            }
            return level;
        }

        public static string GetColorCardName(bool lowRes = false)
        {
            string _resString = (!lowRes) ? string.Empty : "LowRes";
            return "ColorCardDetailedFrame" + _resString;
        }

        public static string GetRarityNameText(string rarityName)
        {
            // Builds the localization key from the upper-cased name, so "Rare" gives
            // "DF_RARITY_RARE".
            return LocalizationManager.Instance.GetText("DF_RARITY_" + rarityName.ToUpper());
        }

        public static string GetRarity(int rarityLevel)
        {
            switch (rarityLevel)
            {
                case 0:
                    return "Common";
                case 1:
                    return "Uncommon";
                case 2:
                    return "Rare";
                case 3:
                    return "Epic";
                default:
                    // Levels outside 0 to 3 give an empty name.
                    return string.Empty;
            }
        }

        public static string AmountString(float amount)
        {
            // Prefixes a smaller rich-text "x", so 5 gives "<size=80%>x</size>5".
            return "<size=80%>x</size>" + amount;
        }
    }
}
