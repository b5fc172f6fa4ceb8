/*
 * Static helpers over lists of GearConfig: they find or remove the first part in a given slot,
 * merge the themeBonus dictionaries of the gear, and decide which cards of a deck go into which
 * card slots. GetCardSlotAcceptedThemes builds the per-slot accepted-theme sets that
 * AssignCardsToSlots takes as slotData, and both it and GetAcceptedThemes always include the Gen
 * theme. AssignCardsToSlots places cards greedily in deck order. When a card fits no free slot, it
 * tries a one- or two-step move of placed cards to free a matching slot.
 */
using System.Collections.Generic;
using UnityEngine;

namespace PrivoTro.DragonFire
{
    public static class GearTool
    {
        /// <summary>
        /// Removes and returns only the first part whose slot equals type; returns null and leaves
        /// the list unchanged when none matches.
        /// </summary>
        public static GearConfig RemovePartOfType(List<GearConfig> gearList, GearType type)
        {
            GearConfig removed = null;
            for (int i = 0; i < gearList.Count; ++i)
            {
                if (gearList[i].slot == type)
                {
                    removed = gearList[i];
                    gearList.RemoveAt(i);
                    // Breaking right after RemoveAt matters: the items behind i shift down, so
                    // going on would skip one and could remove a second part.
                    break;
                }
            }
            return removed;
        }

        /// <summary>
        /// Returns the first part in list order whose slot equals type, or null when none does; the
        /// list is not modified.
        /// </summary>
        public static GearConfig GetPartOfType(List<GearConfig> gearList, GearType type)
        {
            GearConfig foundPart = null;
            foreach (GearConfig part in gearList)
            {
                if (part.slot == type)
                {
                    foundPart = part;
                    break;
                }
            }
            return foundPart;
        }

        /// <summary>
        /// Sums bonus values per theme key across every gear's themeBonus, for example {Fire:2} and
        /// {Fire:3, Ice:1} give {Fire:5, Ice:1}; an empty list gives an empty dictionary.
        /// </summary>
        public static Dictionary<string, int> GetCombinedThemeBonuses(List<GearConfig> gearList)
        {
            var bonuses = new Dictionary<string, int>();

            foreach (var gear in gearList)
            {
                foreach (var bonus in gear.themeBonus)
                {
                    if (!bonuses.ContainsKey(bonus.Key))
                    {
                        bonuses.Add(bonus.Key, bonus.Value);
                    }
                    else
                    {
                        bonuses[bonus.Key] += bonus.Value;
                    }
                }
            }

            return bonuses;
        }

        /// <summary>
        /// Returns a map from each placed card's config.NameKey to its slot index. assignments[j]
        /// holds the deck index of the card in slot j, or -1 while the slot is empty; cards that
        /// cannot be placed are absent from the result.
        /// </summary>
        public static Dictionary<string, int> AssignCardsToSlots(List<Card> deck, Pair<HashSet<string>, GearType>[] slotData)
        {
            var cardPositions = new Dictionary<string, int>();

            int[] assignments = new int[slotData.Length];
            for(int i = 0; i < assignments.Length; i++)
            {
                assignments[i] = -1;
            }

            for (int i = 0; i < deck.Count; i++)
            {
                Card card = deck[i];

                string theme = card.config.theme;
                int slot = -1;
                int bestMatch = 0;
                for (int j = 0; j < assignments.Length; j++)
                {
                    if (assignments[j] == -1)
                    {
                        bool themeMatch = slotData[j].first.Contains(theme);
                        // Among free slots that accept the theme, the one with the fewest accepted
                        // themes wins, so broad slots stay open for later cards. Example: slot 0
                        // accepts {Gen, Fire, Ice}, slot 1 accepts {Gen, Fire}; a Fire card scores
                        // MaxValue-3 against MaxValue-2 and goes to slot 1. The strict comparison
                        // keeps the lower index on ties.
                        int score = int.MaxValue - slotData[j].first.Count;
                        if (themeMatch && (score > bestMatch))
                        {
                            bestMatch = score;
                            slot = j;
                        }
                    }
                }


                // No free slot takes this theme, so look for an occupied slot u that does and try
                // to move its card out, to an empty slot directly or through one more occupied
                // slot; the search stops at the first u that can be freed.
                if (slot < 0)
                {
                    List<int> emptySlots = new List<int>();
                    for (int j = 0; j < assignments.Length; j++)
                    {
                        if (assignments[j] == -1)
                        {
                            emptySlots.Add(j);
                        }
                    }

                    Debug.Log("Try to rearrange...");
                    for (int u = 0; u < assignments.Length; u++)
                    {
                        if (assignments[u] != -1 && slotData[u].first.Contains(theme))
                        {
                            Card alternative = deck[assignments[u]];
                            Debug.Log("We could put the card to slot " + (u + 1) + " where current card theme is " + alternative.config.theme);
                            foreach (int candidate in emptySlots)
                            {
                                if (slotData[candidate].first.Contains(alternative.config.theme))
                                {
                                    Debug.Log("We fix the problem by moving the existing card to slot " + (candidate + 1));
                                    // One-step move: the card in slot u goes to the empty
                                    // candidate, which frees u for the current card.
                                    assignments[candidate] = assignments[u];
                                    assignments[u] = -1;
                                    slot = u;
                                    break;
                                }
                            }
                            if (slot >= 0)
                            {
                                break;
                            }
                            Debug.Log("But the current card in the slot can not be put to the empty slots. So we have to shuffle a bit more...");
                            // Two-step move: another occupied slot v must accept the card from u,
                            // and an empty slot must accept the card in v; then the card in v
                            // moves to the empty slot, the card from u moves to v, and u is freed.
                            for (int v = 0; v < slotData.Length; v++)
                            {
                                if (v != u && slotData[v].first.Contains(alternative.config.theme) && assignments[v] != -1)
                                {
                                    foreach (int candidate in emptySlots)
                                    {
                                        if (slotData[candidate].first.Contains(deck[assignments[v]].config.theme))
                                        {
                                            assignments[candidate] = assignments[v];
                                            assignments[v] = -1;
                                            assignments[v] = assignments[u];
                                            slot = u;
                                            assignments[u] = -1;
                                            break;
                                        }
                                    }
                                }
                                if (slot >= 0)
                                {
                                    break;
                                }
                            }
                        }
                        if (slot >= 0)
                        {
                            break;
                        }
                    }
                }

                if (slot != -1)
                {
                    assignments[slot] = i;
                }
            }

            for (int i = 0; i < assignments.Length; i++)
            {
                if (assignments[i] != -1)
                {
                    // Dictionary.Add throws ArgumentException if two placed cards share the same
                    // NameKey.
                    cardPositions.Add(deck[assignments[i]].config.NameKey, i);
                }
            }

            return cardPositions;
        }

        /// <summary>
        /// Returns Gen plus every theme key found in the gear's themeBonus dictionaries; with no
        /// gear it holds only Gen.
        /// </summary>
        public static HashSet<string> GetAcceptedThemes(List<GearConfig> activeGear)
        {
            //Gen theme is always valid
            var themes = new HashSet<string>();
            themes.Add("Gen");

            foreach (var gear in activeGear)
            {
                foreach (var bonus in gear.themeBonus)
                {
                    string t = bonus.Key;
                    if (!themes.Contains(t))
                    {
                        themes.Add(t);
                    }
                }
            }

            return themes;
        }

        /// <summary>
        /// Each of the slotCount entries gets its own copy of the theme set, with duplicate keys
        /// collapsed by the HashSet, and its slot type set to GearType.Body.
        /// </summary>
        public static Pair<HashSet<string>, GearType>[] GetCardSlotAcceptedThemes(List<GearConfig> activeGear, int slotCount)
        {
            Pair<HashSet<string>, GearType>[] result = new Pair<HashSet<string>, GearType>[slotCount];

            //All cards in all slots will have the same theme set
            //since we are not yet assigning slot types
            List<string> baseThemes = new List<string>();
            baseThemes.Add("Gen");
            foreach (var gear in activeGear)
            {
                foreach (var bonus in gear.themeBonus)
                {
                    baseThemes.Add(bonus.Key);
                }
            }
            for (int i = 0; i < slotCount; i++)
            {
                result[i] = new Pair<HashSet<string>, GearType>();
                result[i].first = new HashSet<string>(baseThemes);
                result[i].second = GearType.Body;
            }

            return result;
        }
    }
}
