/*
 * Maps the theme tags "Gen", "Adv", "Mys", "Sci" and "Fan" to colors, localized names and sprites,
 * and maps episode and level indices to themes. The static constructor fills four color tables
 * keyed by tag, and the themes array, whose order matches the Themes enum so that an enum value
 * cast to int indexes it. Color lookups given a null or empty tag fall back to the "Gen" ribbon
 * color, and unknown tags throw from the dictionary indexer. Sprite lookups go through the asset
 * config list and then the asset cache, and throw when either step finds nothing.
 */
namespace PrivoTro.DragonFire
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;

    public static class ThemeUtil
    {
        /// <summary>
        /// Tags in the same order as the Themes enum, so (int)theme indexes this array, and
        /// GetThemeIndexFromTag returns these positions.
        /// </summary>
        private static string[] themes;
        /// <summary>
        /// Four tables keyed by tag, each holding the same five tags; they are filled once in the
        /// static constructor.
        /// </summary>
        private static Dictionary<string, Color> themeColorMapping;
        private static Dictionary<string, Color> themeTextColorMapping;
        private static Dictionary<string, Color> themeBackgroundColorMapping;
        private static Dictionary<string, Color> themeRibbonColorMapping;

        /// <summary>
        /// One local variable builds each table in turn; each field takes the current dictionary
        /// before a new one is created, so the four fields hold separate dictionaries.
        /// </summary>
        static ThemeUtil()
        {
            Dictionary<string, Color> colors = new Dictionary<string, Color>();
            colors.Add("Gen", ColorTool.ColorFromHex(0xaaaaaaU, true));
            colors.Add("Fan", ColorTool.ColorFromHex(0xd92143U, true));
            colors.Add("Adv", ColorTool.ColorFromHex(0x4f62a4U, true));
            colors.Add("Mys", ColorTool.ColorFromHex(0x51c11dU, true));
            colors.Add("Sci", ColorTool.ColorFromHex(0xfe6215U, true));
            themeColorMapping = colors;
            colors = new Dictionary<string, Color>();
            colors.Add("Gen", ColorTool.ColorFromHex(0xada298U, true));
            colors.Add("Fan", ColorTool.ColorFromHex(0xf37083U, true));
            colors.Add("Adv", ColorTool.ColorFromHex(0x599be4U, true));
            colors.Add("Mys", ColorTool.ColorFromHex(0x65af59U, true));
            colors.Add("Sci", ColorTool.ColorFromHex(0xf87e49U, true));
            themeTextColorMapping = colors;
            colors = new Dictionary<string, Color>();
            colors.Add("Gen", ColorTool.ColorFromHex(0x70675fU, true));
            colors.Add("Fan", ColorTool.ColorFromHex(0x9e2e30U, true));
            colors.Add("Adv", ColorTool.ColorFromHex(0x3b597fU, true));
            colors.Add("Mys", ColorTool.ColorFromHex(0x2e6029U, true));
            colors.Add("Sci", ColorTool.ColorFromHex(0xb3561dU, true));
            themeBackgroundColorMapping = colors;
            colors = new Dictionary<string, Color>();
            colors.Add("Gen", ColorTool.ColorFromHex(0xada094U, true));
            colors.Add("Fan", ColorTool.ColorFromHex(0xda3f5cU, true));
            colors.Add("Adv", ColorTool.ColorFromHex(0x5582c2U, true));
            colors.Add("Mys", ColorTool.ColorFromHex(0x5ca450U, true));
            colors.Add("Sci", ColorTool.ColorFromHex(0xdd6d28U, true));
            themeRibbonColorMapping = colors;
            themes = new string[] { "Gen", "Adv", "Mys", "Sci", "Fan" };
        }

        /// <summary>
        /// Rarities 0 to 3 each get their own color; any other value, negatives included, gets the
        /// same color as 0.
        /// </summary>
        public static Color rarityColor(int rarity)
        {
            switch (rarity)
            {
                case 0:
                    return ColorTool.ColorFromHex(0xf8f3d5U, true);

                case 1:
                    return ColorTool.ColorFromHex(0xc67f58U, true);

                case 2:
                    return ColorTool.ColorFromHex(0xcdd7e0U, true);

                case 3:
                    return ColorTool.ColorFromHex(0xffd051U, true);
            }
            return ColorTool.ColorFromHex(0xf8f3d5U, true);
        }

        /// <summary>
        /// Collects the themes of non-null cards, skipping any theme string that contains "Gen"
        /// anywhere in it; the HashSet drops duplicates before the result is turned into a list.
        /// </summary>
        public static List<string> GetUsedThemes(List<Card> activeDeck)
        {
            HashSet<string> usedThemes = new HashSet<string>();
            foreach (Card card in activeDeck)
            {
                if ((card != null) && !card.config.theme.Contains(GetGenericTheme()))
                {
                    usedThemes.Add(card.config.theme);
                }
            }
            return usedThemes.ToList<string>();
        }

        /// <summary>
        /// Walks episode indices upward from 1 until GetThemeFromEpisodeIndex returns Gen, which
        /// first happens at 13, so only 1 to 12 are checked. Example: Sci gives 3, 4 and 5. Passing
        /// Gen gives an empty sequence, because the loop stops before any comparison.
        /// </summary>
        public static IEnumerable<int> GetEpisodesForTheme(Themes theme)
        {
            List<int> episodes = new List<int>();
            int index = 1;
            Themes themesFromEpisodeIndex = GetThemeFromEpisodeIndex(index);
            while (themesFromEpisodeIndex != Themes.Gen)
            {
                if (themesFromEpisodeIndex == theme)
                {
                    episodes.Add(index);
                }
                themesFromEpisodeIndex = GetThemeFromEpisodeIndex(++index);
            }
            return episodes.AsEnumerable<int>();
        }

        public static string GetGenericTheme()
        {
            return "Gen";
        }

        /// <summary>
        /// Ranges are 2 and below for Adv, 3 to 5 for Sci, 6 to 8 for Mys, 9 to 12 for Fan, and Gen
        /// above 12; zero and negative indices land in Adv. GetEpisodesForTheme uses Gen to find
        /// where the episodes end.
        /// </summary>
        public static Themes GetThemeFromEpisodeIndex(int episodeIndex)
        {
            if (episodeIndex <= 2)
            {
                return Themes.Adv;
            }
            if (episodeIndex <= 5)
            {
                return Themes.Sci;
            }
            if (episodeIndex <= 8)
            {
                return Themes.Mys;
            }
            if (episodeIndex <= 12)
            {
                return Themes.Fan;
            }
            return Themes.Gen;
        }

        /// <summary>
        /// Up to 10 gives Adv, 11 to 25 gives Sci, 26 to 40 gives Mys, and anything higher gives
        /// Fan; this method never returns Gen.
        /// </summary>
        public static Themes GetThemeFromLevelIndex(int levelIndex)
        {
            if (levelIndex <= 10)
            {
                return Themes.Adv;
            }
            if (levelIndex <= 25)
            {
                return Themes.Sci;
            }
            if (levelIndex <= 40)
            {
                return Themes.Mys;
            }
            return Themes.Fan;
        }

        /// <summary>
        /// Returns the tag's position in themes, which equals its Themes enum value; the match is
        /// case-sensitive, and an unknown tag gives -1.
        /// </summary>
        public static int GetThemeIndexFromTag(string themeTag)
        {
            return Array.IndexOf<string>(themes, themeTag);
        }

        /// <summary>
        /// Casts the enum to an array index, so it depends on themes and Themes keeping the same
        /// order.
        /// </summary>
        public static string GetThemeName(Themes theme)
        {
            return GetThemeName(themes[(int)theme]);
        }

        /// <summary>
        /// An index outside 0 to 4 throws IndexOutOfRangeException.
        /// </summary>
        public static string GetThemeName(int theme)
        {
            return GetThemeName(themes[theme]);
        }

        /// <summary>
        /// Builds the localization key from the upper-cased tag, for example "Adv" becomes
        /// "DF_THEME_ADV"; a null tag throws when ToUpper is called.
        /// </summary>
        public static string GetThemeName(string theme)
        {
            return LocalizationManager.Instance.GetText("DF_THEME_" + theme.ToUpper(), false);
        }

        /// <summary>
        /// Enum names are the same as the dictionary keys, so ToString finds the entry.
        /// </summary>
        public static Color GetThemeColor(Themes theme)
        {
            return themeColorMapping[theme.ToString()];
        }

        /// <summary>
        /// A null or empty tag returns the Gen ribbon color, not the Gen theme color; a tag missing
        /// from the table throws KeyNotFoundException.
        /// </summary>
        public static Color GetThemeColor(string theme)
        {
            if (string.IsNullOrEmpty(theme))
            {
                return themeRibbonColorMapping[GetGenericTheme()];
            }
            return themeColorMapping[theme];
        }

        /// <summary>
        /// The asset name is the tag plus "Icon", with "Shadow" added when shadow is true; for
        /// example "Fan" with shadow gives "FanIconShadow".
        /// </summary>
        public static Sprite GetThemeIcon(string theme, bool shadow = false)
        {
            string assetName = theme + "Icon" + (!shadow ? string.Empty : "Shadow");
            return GetSpriteAsset(assetName);
        }

        public static Sprite GetThemeTagIcon(string theme)
        {
            // Puts the tag after "Tag", for example "Mys" becomes "TagMys".
            string assetName = "Tag" + theme;
            return GetSpriteAsset(assetName);
        }

        /// <summary>
        /// Finds the config by name, then loads the sprite from the cache using that config's
        /// bundle, name and parent asset. It throws if either lookup fails, so callers never get
        /// null back.
        /// </summary>
        public static Sprite GetSpriteAsset(string assetName)
        {
            AssetConfig config = OnDemandSingletonMonoBehaviour<GameManagers>.Instance.AssetConfigs.FindAssetConfig(assetName);
            if (config == null)
            {
                throw new Exception("Asset with name " + assetName + " is not found from Asset List");
            }
            Sprite asset = OnDemandSingletonMonoBehaviour<AssetManagement>.Instance.AssetCache.GetAsset<Sprite>(config.Bundle, config.Name, config.ParentAsset);
            if (asset == null)
            {
                throw new Exception("Could not load sprite with name " + assetName);
            }
            return asset;
        }

        /// <summary>
        /// Looks up the config of the parent asset instead, uses only its bundle, and loads
        /// assetName under parentAsset from that bundle.
        /// </summary>
        public static Sprite GetSpriteAsset(string assetName, string parentAsset)
        {
            AssetConfig config = OnDemandSingletonMonoBehaviour<GameManagers>.Instance.AssetConfigs.FindAssetConfig(parentAsset);
            if (config == null)
            {
                throw new Exception("Asset with name " + parentAsset + " is not found from Asset List");
            }
            Sprite asset = OnDemandSingletonMonoBehaviour<AssetManagement>.Instance.AssetCache.GetAsset<Sprite>(config.Bundle, assetName, parentAsset);
            if (asset == null)
            {
                throw new Exception("Could not load sprite with name " + assetName);
            }
            return asset;
        }

        /// <summary>
        /// Null or empty falls back to the Gen ribbon color here as well; unknown tags throw
        /// KeyNotFoundException.
        /// </summary>
        public static Color GetTextThemeColor(string theme)
        {
            if (string.IsNullOrEmpty(theme))
            {
                return themeRibbonColorMapping[GetGenericTheme()];
            }
            return themeTextColorMapping[theme];
        }

        /// <summary>
        /// Uses the same empty-tag fallback as the other color getters, so an untagged background
        /// gets the Gen ribbon color.
        /// </summary>
        public static Color GetBackgroundThemeColor(string theme)
        {
            if (string.IsNullOrEmpty(theme))
            {
                return themeRibbonColorMapping[GetGenericTheme()];
            }
            return themeBackgroundColorMapping[theme];
        }

        public static Color GetRibbonThemeColor(string theme)
        {
            if (string.IsNullOrEmpty(theme))
            {
                return themeRibbonColorMapping[GetGenericTheme()];
            }
            return themeRibbonColorMapping[theme];
        }

        /// <summary>
        /// Returns the shared array itself, in Themes enum order; a write to it changes what every
        /// index-based lookup here returns.
        /// </summary>
        public static string[] GetThemes()
        {
            return themes;
        }

        /// <summary>
        /// Both experience types share the LootXP sprite, and any type not listed falls back to
        /// LootCoins.
        /// </summary>
        public static Sprite GetItemTypeSprite(ItemType type)
        {
            switch (type)
            {
                case ItemType.SoftCurrency:
                    return GetSpriteAsset("LootCoins");

                case ItemType.HeroExperience:
                    return GetSpriteAsset("LootXP");

                case ItemType.ExperiencePotion:
                    return GetSpriteAsset("LootXP");

                case ItemType.GenericItem:
                    return GetSpriteAsset("LootColor");
            }
            return GetSpriteAsset("LootCoins");
        }

        /// <summary>
        /// The order must match the themes array, because values are cast to indices into it, and
        /// the names must match the color table keys used by the ToString lookup.
        /// </summary>
        public enum Themes
        {
            Gen,
            Adv,
            Mys,
            Sci,
            Fan
        }
    }
}
