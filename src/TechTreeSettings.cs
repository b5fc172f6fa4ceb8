/*
 * Turns the evolve and tier-up JSON into lookup tables keyed by rarity and star level, plus tier
 * for sticker costs and experience. ParseJSON fills the tables and the getters read them. A
 * missing key is logged and answered with a fallback instead of an exception. Entries are written
 * by key, so a repeated key keeps its last value, and nothing is cleared between ParseJSON calls.
 */
using PrivoTro.DragonFire.JSON;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace PrivoTro.DragonFire
{
    /// <summary>
    /// Store and parse the settings for the evolve/Tier up system
    /// </summary>
    public class TechTreeSettings : Singleton<TechTreeSettings>
    {
        /// <summary>
        /// Keys are built fresh for each lookup, so finding an entry relies on Tuple comparing its
        /// values.
        /// </summary>
        private Dictionary<Tuple<int,int,int>, List<ItemPile>> tierCost = new Dictionary<Tuple<int, int, int>, List<ItemPile>>();
        private Dictionary<Tuple<int, int, int>, int> stickerExperience = new Dictionary<Tuple<int, int, int>, int>();
        private Dictionary<Tuple<int, int>, List<ItemPile>> evolveCost = new Dictionary<Tuple<int, int>, List<ItemPile>>();
        private Dictionary<Tuple<int, int>, int> evolveExperience = new Dictionary<Tuple<int, int>, int>();
        private Dictionary<Tuple<int, int>, int> evolveDuplicates = new Dictionary<Tuple<int, int>, int>();
        /// <summary>
        /// Maps a star level to its number of tiers. Rarity is ignored, so the last rarity parsed
        /// with that star level sets the count.
        /// </summary>
        public Dictionary<int, int> tiers = new Dictionary<int, int>();

		public List<ItemPile> StickerCost(int rarity, int starLevel, int tier)
        {
            try
            {
                var tuple = GetTuple(rarity, starLevel, tier);
                // Returns the stored list itself, so a caller that changes it changes the config;
                // a missing key is logged and yields null.
                return tierCost[tuple];
            }
            catch
            { Debug.LogErrorFormat("Missing config for rarity: {0} starLevel: {1} tier: {2}", rarity, starLevel, tier); }
            return null;
        }

        public int StickerExperience(int rarity, int starLevel, int tier = 0)
        {
            try
            {
                var tuple = GetTuple(rarity, starLevel, tier);
                return stickerExperience[tuple];
            }
            catch
            { Debug.LogErrorFormat("Missing config for rarity: {0} starLevel: {1} tier: {2}", rarity, starLevel, tier); }
            return 0;
        }

        public List<ItemPile> EvolveCost(int rarity, int starLevel)
        {
            try
            {
                var tuple = GetTuple2(rarity, starLevel);
                return evolveCost[tuple];
            }
            catch
            { Debug.LogErrorFormat("Missing config for rarity: {0} starLevel: {1} ", rarity, starLevel); }
            // Unlike StickerCost, a missing evolve cost yields a new empty list.
            return new List<ItemPile>();
        }

        public int EvolveExperience(int rarity, int starLevel)
        {
            try
            {
                var tuple = GetTuple2(rarity, starLevel);
                return evolveExperience[tuple];
            }
            catch {
                Debug.LogErrorFormat("Missing config for rarity: {0} starLevel: {1} ", rarity, starLevel); }
            return 0;
        }

        public int EvolveDuplicates(int rarity, int starLevel)
        {
            try
            {
                var tuple = GetTuple2(rarity, starLevel);
                return evolveDuplicates[tuple];
            }
            catch
            {
                Debug.LogErrorFormat("Missing config for rarity: {0} starLevel: {1} ", rarity, starLevel);
                // Logs every known rarity and star-level pair to help locate the missing one.
                foreach(var kv in evolveDuplicates)
                {
                    var res = kv.Key.first;
                    var starlevel = kv.Key.second;
                    Debug.Log("Available rarity: " + res + ", starLevel: " + starlevel);
                }
            }
            return 0;
        }

        private Tuple<int, int, int> GetTuple(int rarity, int starLevel,int tier)
        {
            return Tuple.Create<int, int, int>(rarity, starLevel, tier); 
        }

        private Tuple<int, int> GetTuple2(int rarity, int starLevel)
        {
            return Tuple.Create<int, int>(rarity, starLevel);
        }

        public void ParseJSON(string json)
        {
            TechTreeSettingsJSON settings = JsonUtility.FromJson<TechTreeSettingsJSON>(json);

            foreach (TechTreeSettingsJSON.RaritySetting raritySetting in settings.TechTreeSettings)
            {
                foreach (TechTreeSettingsJSON.LevelSetting levelSetting in raritySetting.Levels)
                {
                    var tuple = GetTuple2(raritySetting.Rarity, levelSetting.StarLevel);
                    // Each cost goes through Resource's explicit conversion, so unsupported item
                    // types show up as piles of 0 soft currency.
                    evolveCost[tuple] = levelSetting.Evolve.Costs.Select(resource => (ItemPile)resource).ToList();
                    evolveExperience[tuple] = levelSetting.Evolve.EvolveExperience;
                    evolveDuplicates[tuple] = levelSetting.Evolve.DuplicatesRequired;

                    tiers[levelSetting.StarLevel] = levelSetting.Tiers.Count;
                    foreach (TechTreeSettingsJSON.TierSetting tierSetting in levelSetting.Tiers)
                    {
                        // For example, rarity 2, star level 1, tier 0 is stored under (2,1,0), and
                        // StickerCost(2, 1, 0) reads it back.
                        var tuple2 = GetTuple(raritySetting.Rarity,levelSetting.StarLevel, tierSetting.Tier);
                        tierCost[tuple2] = tierSetting.Costs.Select(resource => (ItemPile)resource).ToList();
                        stickerExperience[tuple2] = tierSetting.StickeringExperience;
                    }
                }
            }
        }
    }
}
