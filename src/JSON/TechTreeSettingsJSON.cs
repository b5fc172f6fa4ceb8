/*
 * Describes the shape of the evolve and tier-up settings JSON read by JsonUtility. For each rarity
 * and star level it holds one evolve step and a list of tiers, each with costs given as Resource
 * entries. Resource converts explicitly to an ItemPile, which TechTreeSettings uses when it builds
 * its lookup tables.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

namespace PrivoTro.DragonFire.JSON
{
    [System.Serializable]
    public class TechTreeSettingsJSON
    {
        public List<RaritySetting> TechTreeSettings = new List<RaritySetting>();

        [System.Serializable]
        public class RaritySetting
        {
            public int Rarity;
            public List<LevelSetting> Levels = new List<LevelSetting>();
        }

        [System.Serializable]
        public class LevelSetting
        {
            public int StarLevel;
            public EvolveSetting Evolve;
            public List<TierSetting> Tiers = new List<TierSetting>();
        }

        [System.Serializable]
        public class TierSetting
        {
            public int Tier;
            public int StickeringExperience;
            public List<Resource> Costs = new List<Resource>();
        }

        [System.Serializable]
        public class EvolveSetting
        {
            public int EvolveExperience;
            public int DuplicatesRequired;
            public List<Resource> Costs = new List<Resource>();
        }

        [System.Serializable]
        public class Resource
        {
            public string ItemType;
            public string Theme;
            public int StarLevel;
            public int Amount;

            public static explicit operator ItemPile(Resource resource)
            {
                // Resolution order is SoftCurrency, then Sticker, then any exact ItemId name.
                // Anything else is logged and still yields a pile of 0 soft currency.
                if (resource.ItemType == "SoftCurrency")
                    return new ItemPile(ItemId.SoftCurrency, resource.Amount);
                else if (resource.ItemType == "Sticker")
                {
                    // A negative theme index is raised to 0, so the sticker falls back to theme 0.
                    var theme = Mathf.Max(0, ThemeUtil.GetThemeIndexFromTag(resource.Theme));
                    var itemId = StickerUtils.GetItemId(resource.StarLevel, theme);
                    return new ItemPile(itemId, resource.Amount);
                }
                else if (System.Enum.GetNames(typeof(ItemId)).Contains(resource.ItemType))
                {
                    var itemId = (ItemId)System.Enum.Parse(typeof(ItemId), resource.ItemType, true);
                    var amount = resource.Amount;
                    return new ItemPile(itemId, amount);
                }
                else
                {
                    Debug.Log("Not supported ItemType " + resource.ItemType);
                }
                return new ItemPile(ItemId.SoftCurrency, 0);
            }
        }
    }
}
