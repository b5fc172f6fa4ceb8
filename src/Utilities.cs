/*
 * Gathers static helpers: numeric remapping, a line intersection test, a bounds check, query
 * string parsing, dictionary merging, deck mana averaging, an Android Wi-Fi MAC lookup and
 * analytics lookups. The analytics helpers classify a store purchase by which named scenes are
 * loaded and by the product's categories and item type, returning EventTrackingManager enum
 * values. In each chain of checks the first match wins, so the order of the checks decides the
 * result. The only shared state is the cached Android Wi-Fi service.
 */
using System;
using UnityEngine;
using System.Linq;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Collections.Specialized;

namespace PrivoTro.DragonFire
{
    public static class Utilities
    {
        /// <summary>
        /// Maps value linearly from [from1, to1] onto [from2, to2] without clamping; for example 5
        /// in [0, 10] to [100, 200] gives 0.5 * 100 + 100 = 150. Values outside the first range
        /// extrapolate, and from1 equal to to1 divides by zero, giving infinity or NaN.
        /// </summary>
        public static float ReMapValueInRange(this float value, float from1, float to1, float from2, float to2)
        {
            return (value - from1) / (to1 - from1) * (to2 - from2) + from2;
        }

        /// <summary>
        /// Android WifiManager system service, looked up once through JNI and reused by later
        /// calls.
        /// </summary>
        static AndroidJavaObject mWiFiManager;
        public static string GetMacAddress()
        {
            string macAddr = null;

            if (mWiFiManager == null)
            {
                // The using block releases the activity reference as soon as the service has been
                // fetched.
                using (AndroidJavaObject jo = new AndroidJavaClass("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity"))
                {
                    mWiFiManager = jo.Call<AndroidJavaObject>("getSystemService", "wifi");
                }
            }

            // Calls WifiInfo.getMacAddress on the current connection info; this relies on the
            // Android Java classes, so it only works in an Android player.
            macAddr = mWiFiManager.Call<AndroidJavaObject>("getConnectionInfo").Call<string>("getMacAddress");

            return macAddr;
        }

        /// <summary>
        /// Merges collection into source without overwriting: keys already in source keep their
        /// values. If either dictionary is null, a warning is logged and nothing changes.
        /// </summary>
        public static void AddRange<T, S>(this Dictionary<T, S> source, Dictionary<T, S> collection)
        {
            if (source == null)
            {
                Debug.LogWarning("Source Dictionary is null");
                return;
            }
            if (collection == null)
            {
                Debug.LogWarning("Collection Dictionary is null");
                return;
            }

            foreach (var item in collection)
            {
                if (!source.ContainsKey(item.Key))
                {
                    source.Add(item.Key, item.Value);
                }
            }
        }

        /// <summary>
        /// Splits a query string into pairs with no URL decoding; everything up to and including
        /// the first '?' is dropped first. For example "page?a=1&amp;b" gives a="1" and b="".
        /// Repeated keys are appended by NameValueCollection rather than replaced.
        /// </summary>
        public static NameValueCollection ParseQueryString(string s)
        {
            NameValueCollection nvc = new NameValueCollection();

            // remove anything other than query string from url
            if (s.Contains("?"))
            {
                s = s.Substring(s.IndexOf('?') + 1);
            }


            // "&" has no special meaning in a regex, so this splits on the literal character;
            // empty input yields one piece, which becomes an empty key with an empty value.
            foreach (string vp in Regex.Split(s, "&"))
            {
                string[] singlePair = Regex.Split(vp, "=");
                // Only a piece with exactly one '=' keeps its value; "a=b=c" becomes key "a" with
                // an empty value.
                if (singlePair.Length == 2)
                {
                    nvc.Add(singlePair[0], singlePair[1]);
                }
                else
                {
                    // only one key with no value specified in query string
                    nvc.Add(singlePair[0], string.Empty);
                }
            }

            return nvc;
        }

        /// <summary>
        /// Averages ManaCost over the non-null cards only; for mana costs 2, 4 and 6 the result is
        /// 12 / 3 = 4.
        /// </summary>
        public static float GetDeckAverageMana(List<Card> deck)
        {
            float deckManaTotal = 0.0f;
            int deckCardCount = 0;

            foreach (Card card in deck)
            {
                if (card != null)
                {
                    deckManaTotal += card.config.ManaCost;
                    deckCardCount++;
                }
            }

            // -1 marks an empty deck, or one holding only nulls, and avoids dividing by zero.
            if (deckCardCount == 0)
                return -1.0f;
            else
                return deckManaTotal / deckCardCount;
        }

        /// <summary>
        /// Turns Unity's reachability value into a label; "NA" is returned only for values outside
        /// the three listed.
        /// </summary>
        public static string GetConnectionType()
        {
            switch (Application.internetReachability)
            {
                case NetworkReachability.NotReachable:
                    return "Not Reachable";
                case NetworkReachability.ReachableViaCarrierDataNetwork:
                    return "Carrier Data";
                case NetworkReachability.ReachableViaLocalAreaNetwork:
                    return "Wifi";
                default:
                    return "NA";

            }
        }

        /// <summary>
        /// Intersects two infinite 3D lines given as point plus direction. It returns false, with a
        /// zero point, when the lines are parallel or do not share a plane.
        /// </summary>
        public static bool GetLineIntersectionPoint(out Vector3 intersectionPoint, Vector3 lineStartPoint1, Vector3 lineDirection1, Vector3 lineStartPoint2, Vector3 lineDirection2)
        {
            Vector3 V = lineStartPoint2 - lineStartPoint1;
            Vector3 NL1XL2 = Vector3.Cross(lineDirection1, lineDirection2);
            Vector3 VXL2 = Vector3.Cross(V, lineDirection2);

            // The first test requires V to lie in the plane spanned by both directions (coplanar
            // lines). The second rejects near-parallel directions, whose cross product is near
            // zero. Both tolerances are absolute, so they depend on the scale of the inputs.
            if (Mathf.Abs(Vector3.Dot(V, NL1XL2)) < 0.0001f && NL1XL2.sqrMagnitude > 0.0001f)
            {
                // Solves p1 + d1 * t for the crossing. With p1 (0,0,0), d1 (1,0,0), p2 (2,-1,0)
                // and d2 (0,1,0): V is (2,-1,0), d1×d2 is (0,0,1) and V×d2 is (0,0,2), so t = 2
                // and the point is (2,0,0). t may be negative, since the lines are not segments.
                float lineScaleFactor = (Vector3.Dot(VXL2, NL1XL2) / NL1XL2.sqrMagnitude);
                intersectionPoint = lineStartPoint1 + lineDirection1 * lineScaleFactor;
                return true;
            }
            else
            {
                intersectionPoint = Vector3.zero;
                return false;
            }
        }

        /**
        Convert color value to a RGB hex (e.g. "#ffffff")
    */
        public static string ToRGBHex(Color c)
        {
            // The casts truncate and alpha is dropped; Color(1, 0.5, 0) gives 255, 127, 0, which
            // formats as "#FF7F00" in uppercase hex. Components outside 0..1 fall outside the
            // two-digit range.
            return string.Format("#{0:X2}{1:X2}{2:X2}", (int)(c.r * 255), (int)(c.g * 255), (int)(c.b * 255));
        }

        /// <summary>
        /// Tests only the XZ plane, with inclusive edges; y is ignored. It needs left &lt;= right
        /// and front &lt;= back, otherwise the result is always false.
        /// </summary>
        public static bool IsInsideBounds(Vector3 pos, float left, float right, float front, float back)
        {
            // Rounding every value to four decimals lets a point that differs from an edge only by
            // tiny float error count as on the edge.
            var posx = System.Math.Round(pos.x, 4);
            var posz = System.Math.Round(pos.z, 4);

            var leftR = System.Math.Round(left, 4);
            var rightR = System.Math.Round(right, 4);

            var frontR = System.Math.Round(front, 4);
            var backR = System.Math.Round(back, 4);

            var x = posx >= leftR && posx <= rightR;
            var z = posz >= frontR && posz <= backR;

            return x && z;
        }

        /// <summary>
        /// Checks only scenes currently loaded, including additively loaded ones, by exact name.
        /// </summary>
        public static bool isSceneLoaded(string sceneName)
        {
            for (int i = 0; i < UnityEngine.SceneManagement.SceneManager.sceneCount; i++)
            {
                var scene = UnityEngine.SceneManagement.SceneManager.GetSceneAt(i);
                if (scene.name == sceneName) return true;
            }
            return false;
        }

        /// <summary>
        /// When both scenes are loaded, DeckBuilder is checked first and wins.
        /// </summary>
        public static EventTrackingManager.CoinsSpentTarget getCardUpgradeLocation()
        {
            if (isSceneLoaded("DeckBuilder"))
                return EventTrackingManager.CoinsSpentTarget.DeckEditor;
            else if (isSceneLoaded("LootScene"))
                return EventTrackingManager.CoinsSpentTarget.PostBattleScreen;

            return EventTrackingManager.CoinsSpentTarget.Unknown;
        }

        /// <summary>
        /// The order of the checks sets the priority when several shop scenes are loaded at once.
        /// </summary>
        public static EventTrackingManager.CoinsSpentTarget getBuyCardLocation()
        {
            if (isSceneLoaded("CardPackStoreScene"))
                return EventTrackingManager.CoinsSpentTarget.MainShop;
            else if (isSceneLoaded("OfferPopup"))
                return EventTrackingManager.CoinsSpentTarget.SpecialOffer;
            else if (isSceneLoaded("DailyShopScene"))
                return EventTrackingManager.CoinsSpentTarget.DailyShop;
            else if (isSceneLoaded("BoardGameStoreScene"))
                return EventTrackingManager.CoinsSpentTarget.PvPShop;

            return EventTrackingManager.CoinsSpentTarget.Unknown;
        }

        /// <summary>
        /// Uses the same scene priority as getBuyCardLocation, extended with the avatar editor and
        /// the loot screen.
        /// </summary>
        public static EventTrackingManager.CoinsSpentTarget getProductLocation(StoreProduct product)
        {
            if (isSceneLoaded("CardPackStoreScene"))
                return EventTrackingManager.CoinsSpentTarget.MainShop;
            else if (isSceneLoaded("OfferPopup"))
                return EventTrackingManager.CoinsSpentTarget.SpecialOffer;
            else if (isSceneLoaded("DailyShopScene"))
                return EventTrackingManager.CoinsSpentTarget.DailyShop;
            else if (isSceneLoaded("BoardGameStoreScene"))
                return EventTrackingManager.CoinsSpentTarget.PvPShop;
            else if (isSceneLoaded("AvatarMakerScene"))
                return EventTrackingManager.CoinsSpentTarget.AvatarEditor;
            else if (isSceneLoaded("LootScene"))
            {
                // The loot screen is reported as PvP or PvE according to the current game mode.
                if (LevelLoader.gameSettings.Mode == GameMode.MultiPlayer)
                    return EventTrackingManager.CoinsSpentTarget.LootPvP;
                else
                    return EventTrackingManager.CoinsSpentTarget.LootPvE;
            }

            return EventTrackingManager.CoinsSpentTarget.Unknown;
        }

        /// <summary>
        /// Product categories are checked first, in a fixed order, so a product in both Offers and
        /// CardPacks counts as SpecialOffer. Only a product that matches no category and is not a
        /// pack falls back to its single item type. Item types not listed, and packs, stay
        /// OtherItems.
        /// </summary>
        public static EventTrackingManager.CoinSinkType GetProductSinkType(StoreProduct product)
        {
            var output = EventTrackingManager.CoinSinkType.OtherItems;

            if (product.IsInCategory(StoreConstants.Category.Offers))
            {
                output = EventTrackingManager.CoinSinkType.SpecialOffer;
            }
            else if (product.IsInCategory(StoreConstants.Category.CardPacks))
            {
                output = EventTrackingManager.CoinSinkType.CardPacks;
            }
            else if (product.IsInCategory(StoreConstants.Category.SoftCurrency))
            {
                output = EventTrackingManager.CoinSinkType.Coins;
            }
            else if (product.IsInCategory(StoreConstants.Category.HardCurrency))
            {
                output = EventTrackingManager.CoinSinkType.HardCurrency;
            }
            else if (product.IsInCategory(StoreConstants.Category.Avatar))
            {
                output = EventTrackingManager.CoinSinkType.AvatarItem;
            }
            else if (product.IsInCategory(StoreConstants.Category.Expense))
            {
                output = EventTrackingManager.CoinSinkType.Expense;
            }
            else if (!product.IsPackItem())
            {
                switch (product.singleItemType())
                {
                    case ItemType.Color:
                    case ItemType.AvatarPiece:
                        output = EventTrackingManager.CoinSinkType.AvatarItem;
                        break;
                    case ItemType.Card:
                        output = EventTrackingManager.CoinSinkType.BuyCard;
                        break;
                    case ItemType.Gear:
                        output = EventTrackingManager.CoinSinkType.Outfit;
                        break;
                    case ItemType.HardCurrency:
                        output = EventTrackingManager.CoinSinkType.HardCurrency;
                        break;
                    case ItemType.PVPCurrency:
                        output = EventTrackingManager.CoinSinkType.PvPCoins;
                        break;
                    case ItemType.SoftCurrency:
                        output = EventTrackingManager.CoinSinkType.Coins;
                        break;
                    case ItemType.Sticker:
                        output = EventTrackingManager.CoinSinkType.Stickers;
                        break;
                    case ItemType.RandomCardPack:
                        output = EventTrackingManager.CoinSinkType.CardPacks;
                        break;
                }
            }

            return output;
        }

        /// <summary>
        /// Maps a currency item id to its analytics coin type; any non-currency id gives Unknown.
        /// </summary>
        public static EventTrackingManager.CoinType getCurrencyType(ItemId itemId)
        {
            switch (itemId)
            {
                case ItemId.SoftCurrency:
                    return EventTrackingManager.CoinType.Coins;
                case ItemId.HardCurrency:
                    return EventTrackingManager.CoinType.Hard;
                case ItemId.PVPCurrency:
                    return EventTrackingManager.CoinType.PVP;
                case ItemId.USDCentCurrency:
                    return EventTrackingManager.CoinType.Real;
                default:
                    return EventTrackingManager.CoinType.Unknown;
            }
        }

        /// <summary>
        /// In-app purchases take priority over every other check and are split by whether the
        /// product is a pack. Next come offer and tutorial categories, then the loaded shop scenes,
        /// then the PvP and daily shop categories. A product in the PVPShop category bought while
        /// CardPackStoreScene is loaded counts as a main shop purchase.
        /// </summary>
        public static EventTrackingManager.InventorySource GetProductSource(StoreProduct product)
        {
            var source = EventTrackingManager.InventorySource.Unknown;

            if (product.IsInAppPurchse())
            {
                if (product.IsPackItem())
                {
                    source = EventTrackingManager.InventorySource.IAPCardPack;
                }
                else
                {
                    source = EventTrackingManager.InventorySource.IAP;
                }
            }
            else if (product.IsInCategory(StoreConstants.Category.Offers))
            {
                source = EventTrackingManager.InventorySource.SpecialOffer;
            }
            else if (product.IsInCategory(StoreConstants.Category.Tutorial))
            {
                source = EventTrackingManager.InventorySource.TutorialPack;
            }
            else if (isSceneLoaded("CardPackStoreScene"))
            {
                // Inside the main shop, either a pack item or the CardPacks category counts as a
                // card pack purchase.
                if (product.IsPackItem() || product.IsInCategory(StoreConstants.Category.CardPacks))
                {
                    source = EventTrackingManager.InventorySource.CardPackMainShop;
                }
                else
                {
                    source = EventTrackingManager.InventorySource.MainShop;
                }
            }
            else if (isSceneLoaded("AvatarMakerScene"))
            {
                source = EventTrackingManager.InventorySource.AvatarEditor;
            }
            else if (product.IsInCategory(StoreConstants.Category.PVPShop))
            {
                source = EventTrackingManager.InventorySource.BuyitempvpShop;
            }
            else if (product.IsInCategory(StoreConstants.Category.DailyShop))
            {
                source = EventTrackingManager.InventorySource.BuyitemdailyShop;
            }

      
                return source;
        }

        /// <summary>
        /// Returns a one-character glyph string for currencies and stickers; the table covers
        /// sticker themes 0 to 4 and levels 0 to 2.
        /// </summary>
        public static string GetItemUnicode(ItemId item)
        {
            switch (item)
            {
                case ItemId.SoftCurrency:
                    return "\ue022";
                case ItemId.HardCurrency:
                    return "\ue021";
                case ItemId.PVPCurrency:
                    return "\ue020";    
                default:
                    if (item.IsSticker())
                    {
                        var theme = item.StickerTheme();
                        var level = item.StickerLevel();

                        // Each break leaves only the theme switch, so a theme or level outside the
                        // table, or an item that is not a sticker, ends at the error log below.
                        switch (theme)
                        {
                            case 0:
                                switch (level)
                                {
                                    case 0:
                                        return "\ue012";
                                    case 1:
                                        return "\ue013";
                                    case 2:
                                        return "\ue014";
                                }
                                break;
                            case 1:
                                switch (level)
                                {
                                    case 0:
                                        return "\ue002";
                                    case 1:
                                        return "\ue001";
                                    case 2:
                                        return "\ue000";
                                }
                                break;
                            case 2:
                                switch (level)
                                {
                                    case 0:
                                        return "\ue006";
                                    case 1:
                                        return "\ue007";
                                    case 2:
                                        return "\ue008";
                                }
                                break;
                            case 3:
                                switch (level)
                                {
                                    case 0:
                                        return "\ue009";
                                    case 1:
                                        return "\ue010";
                                    case 2:
                                        return "\ue011";
                                }
                                break;
                            case 4:
                                switch (level)
                                {
                                    case 0:
                                        return "\ue003";
                                    case 1:
                                        return "\ue004";
                                    case 2:
                                        return "\ue005";
                                }
                                break;
                        }
                    }


                    // An unmapped item returns an empty string rather than throwing, so callers
                    // get blank text.
                    Debug.LogError("Unicode char for item: " + item + " is not defined!");
                    return String.Empty;
            }
        }
    }
}
