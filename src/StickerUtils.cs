/*
 * Maps sticker star levels and theme indexes to item ids and to the names of sprite assets. Each
 * theme has a block of four consecutive ids, one per star level, and sprite names are built from
 * the theme name at that index in ThemeUtil.GetThemes().
 */
using UnityEngine;

namespace PrivoTro.DragonFire
{
    public static class StickerUtils
    {
        public static ItemId GetItemId(int startLevel, int themeIndex)
        {
            // The id is 215 + level + 4 × themeIndex; for example, level 3 of theme 2 gives 218 +
            // 8 = 226. Any level outside 0 to 3 falls back to level 0.
            switch (startLevel)
            {
                case 0:
                    return (ItemId)(215 + (themeIndex * 4));
                case 1:
                    return (ItemId)(216 + (themeIndex * 4));
                case 2:
                    return (ItemId)(217 + (themeIndex * 4));
                case 3:
                    return (ItemId)(218 + (themeIndex * 4));
                default:
                    return (ItemId)(215 + (themeIndex * 4));
            }
        }

        public static Sprite StickerSprite(ItemId sticker)
        {
            return StickerSprite(sticker.StickerLevel(), sticker.StickerTheme());
        }
        public static Sprite StickerSprite(int starLevel, int themeIndex)
        {
            // For a theme named T and level n the asset name is "BtnT" + n + "Star".
            return ThemeUtil.GetSpriteAsset("Btn" + ThemeUtil.GetThemes()[themeIndex] + starLevel + "Star");
        }

        public static Sprite StickerCardSprite(ItemId sticker, bool lowRes = false)
        {
            return StickerCardSprite(sticker.StickerLevel(), sticker.StickerTheme(), lowRes);
        }

        public static Sprite StickerCardSprite(int starLevel, int themeIndex, bool lowRes)
        {
            return ThemeUtil.GetSpriteAsset(GetStickerCardImageName(starLevel, themeIndex, lowRes));
        }

        public static string GetStickerCardImageName(int starLevel, int themeIndex, bool lowRes = false)
        {
            // The "LowRes" suffix is added only for the low-resolution card art.
            string res = lowRes ? "LowRes" : string.Empty;
            return "Sticker" + ThemeUtil.GetThemes()[themeIndex] + starLevel + "StarCardDetailedFrame" + res;
        }
    }
}
