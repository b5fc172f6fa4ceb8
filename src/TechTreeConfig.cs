/*
 * Reads a card's tech tree from its config dictionary into grids of TechSlotConfig. The legacy
 * TechTree fills a fixed 8 by 5 map. TechTree2 fills a one-row map whose width is the sum of the
 * per-star-level sticker widths, and each of its Evolve entries becomes a list of off-grid slots
 * indexed by star level. Static helpers turn a column index into its star level and its tier
 * within that level, using the same width table.
 */
using FullSerializer;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System;


namespace PrivoTro.DragonFire
{
    public class TechTreeConfig
    {
        private const int OldTechTreeWidth = 8;
        private const int OldTechTreeHeight = 5;
        public const int TechTrees = 6;
        public const int TechTreeHeight = 1;

        public TechSlotConfig[,] slotMap0;
        public TechSlotConfig[,] slotMap;
        public List<List<TechSlotConfig>> specialSlots;

        public HashSet<string> effects;

        public TechTreeConfig(Dictionary<string, fsData> dict, CardConfig cardConfig)
        {
            slotMap0 = new TechSlotConfig[OldTechTreeWidth, OldTechTreeHeight];
            specialSlots = new List<List<TechSlotConfig>>();
            effects = new HashSet<string>();
            try
            {
                var techtree0 = dict.GetValueOrDefault("TechTree");
                if (techtree0 != null)
                {
                    var techTreeDict = techtree0.AsDictionary;
                    foreach (fsData slotData in techTreeDict["Slots"].AsList)
                    {
                        TechSlotConfig slot = null;
                        slot = new TechSlotConfig(slotData, this, cardConfig);
                        // Out-of-range slots, including those with missing coordinates (-1), are
                        // logged and left out of the map.
                        if (slot.x < 0 || slot.x >= OldTechTreeWidth || slot.y < 0 || slot.y >= OldTechTreeHeight)
                        {
                            Debug.LogFormat("Invalid slot in card: {0} x: {1} y: {2}", cardConfig.Id, slot.x, slot.y);
                            continue;
                        }                        
                        slotMap0[slot.x, slot.y] = slot;
                        effects.Add(slot.effect.effectName);
                    }
                }
                var techtree = dict.GetValueOrDefault("TechTree2");
                // A card that has only the legacy tree gets a new one from the migration helper,
                // and TechTree2 is then read again.
                if(techtree0!=null && techtree == null)
                {
                    Debug.LogWarningFormat("The techtree of the card {0} was generated randomly from the old techtree", cardConfig.Id);
                    CardConfigsMigration.GenerateNewTechTree(cardConfig, dict);
                    techtree = dict.GetValueOrDefault("TechTree2");
                }
                if (techtree != null)
                {
                    // For a Character card this is 4+10+10+15+15+15 = 69 columns. For any other
                    // card type every width is 0, so every slot fails the bounds check.
                    var width0 = StickerOffset(cardConfig, TechTrees);
                    slotMap = new TechSlotConfig[width0, TechTreeHeight];
                    var techTreeDict = techtree.AsDictionary;
                    foreach (fsData slotData in techTreeDict["Slots"].AsList)
                    {
                        var slot = new TechSlotConfig(slotData, this, cardConfig);
                        if (slot.x < 0 || slot.x >= width0 || slot.y < 0 || slot.y >= TechTreeHeight)
                        {
                            Debug.LogErrorFormat("Invalid slot in card: {0} x: {1} y: {2}", cardConfig.Id, slot.x, slot.y);
                            continue;
                        }
                        slotMap[slot.x, slot.y] = slot;
                        effects.Add(slot.effect.effectName);
                    }

                    foreach (fsData evolveData in techTreeDict["Evolve"].AsList)
                    {
                        var evolveDict = evolveData.AsDictionary;
                        int starLevel = (int)(evolveDict["StarLevel"].AsInt64);
                        List<TechSlotConfig> slots = new List<TechSlotConfig>();
                        foreach (fsData slotData in evolveDict["Slots"].AsList)
                        {
                            var slot = new TechSlotConfig(slotData, this, cardConfig);
                            // Evolve slots sit outside the grid, so they are marked with -1
                            // coordinates.
                            slot.x = -1;
                            slot.y = -1;
                            effects.Add(slot.effect.effectName);
                            slots.Add(slot);
                        }
                        // Insert requires starLevel to be no larger than the current count, so
                        // Evolve entries must come in star-level order starting at 0. Otherwise it
                        // throws and the catch below stops parsing.
                        specialSlots.Insert(starLevel, slots);
                    }
                }
            }
            catch(Exception e)
            {
                // Any parse error is logged, and the config keeps whatever was filled in before
                // the failure.
                Debug.LogError("Error parsing the techtree of the card " + cardConfig.Id);
                Debug.LogException(e);
            }
        }
        
        /// <summary>
        /// Column count of each star level from 0 to 5; any other level has width 0.
        /// </summary>
        public static int StickerWidth(int level)
        {
            switch (level)
            {                
                case 0: return 4;
                case 1: return 10;
                case 2: return 10;
                case 3: return 15;
                case 4: return 15;
                case 5: return 15;
            }
            return 0;                
        }

        /// <summary>
        /// Sums the widths of all levels below the given one; for example, level 3 gives 4+10+10 =
        /// 24.
        /// </summary>
        private static int StickerOffset(int level)
        {
            int offset = 0;
            for (var i = 0; i < level; ++i)
                offset += StickerWidth(i);
            return offset;
        }

        public static int TechTreeWidth(CardConfig cardConfig)
        {
            return StickerOffset(cardConfig, TechTrees);           
        }

        public static int StickerWidth(CardConfig cardConfig, int level)
        {
            if(cardConfig.Type == CardType.Character)
                return StickerWidth(level);
            return 0;
        }

        public static int StickerOffset(CardConfig cardConfig, int level)
        {
            int offset = 0;
            for (var i = 0; i < level; ++i)
                offset += StickerWidth(cardConfig, i);
            return offset;
        }

        /// <summary>
        /// Returns the highest level i, from 6 down to 1, whose offset is at most x. For a
        /// Character card with x=30, offset(3)=24 is at most 30 and offset(4)=39 is not, so the
        /// result is 3; columns below 4 give 0. For other cards every offset is 0, so any x of 0 or
        /// more gives 6.
        /// </summary>
        public static int StickerLevel(CardConfig cardConfig, int x)
        {
            for (int i = TechTrees; i > 0; i--)
            {
                if (x >= StickerOffset(cardConfig, i))
                    return i;
            }
            return 0;
        }

        /// <summary>
        /// Runs the same search as StickerLevel but returns x minus that level's offset. For
        /// example, x=30 gives 30-24 = 6, and any x below 4 is returned unchanged.
        /// </summary>
        public static int StickerTier(CardConfig cardConfig, int x)
        {
            for (int i = TechTrees; i > 0; i--)
            {
                var offset = StickerOffset(cardConfig, i);
                if (x >= offset)
                    return x - offset;
            }
            return x;
        }
    }
}
