/*
 * Extends the meta player with a league rank, a score and a numeric id, and generates opponents
 * with a random name, score, gear and deck. Gear selection groups every gear config by slot,
 * narrows each slot with a predicate, orders the candidates by theme bonus and takes the first. As
 * a result, each slot present in the configs yields exactly one item. Setting a deck also stores
 * the card list with the hero card appended.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

namespace PrivoTro.DragonFire
{
    public class AsyncPVPPlayer : MetaPlayer
    {
        public int rank;
        public uint uid;
        public int score;
        public static List<string> names = new List<string> { "Juhani", "Johannes", "Tapani", "Matti", "Kalevi", "Anneli", "Kaarina", "Liisa", "Hannele", "Helena" };
        /// <summary>
        /// Static counter given out as uid by CreateMockUser and incremented each time, so ids
        /// start at 0 and rise by one per generated player.
        /// </summary>
        private static uint msUid = 0;

        public void SetDeck(List<Card> deck)
        {
            SetDeck(0, deck);
            // Cards gets its own list copy, so appending the hero below leaves the caller's deck
            // list unchanged.
            Cards = deck.ToList();
            Cards.Add(ClientMetaGame.MetaPlayer.FindCardByNameKey("Hero"));
        }

        public void SetGear(List<GearConfig> gear)
        {
            ActiveGear = gear;
        }

        public static AsyncPVPPlayer CreateMockUser()
        {
            // Unity's integer Random.Range excludes the upper bound, so every name index is valid
            // and the score lands in 0..9999.
            string name = names[Random.Range(0, names.Count)];
            int score = Random.Range(0, 10000);
            List<GearConfig> gear = RandomGear(ThemeUtil.GetGenericTheme(), RandomFilter);
            // Passes a list holding DeckSize null entries to the deck generator.
            List<Card> deck = DeckBuilder.GenerateRandomDeck(new List<Card>(new Card[PlayerConfig.DeckSize]));

            AsyncPVPPlayer player = new AsyncPVPPlayer()
            {
                name = name,
                rank = 0,
                uid = msUid++,
                score = score,
                ActiveGear = gear
            };
            player.SetDeck(deck);

            return player;
        }


        public static bool RandomFilter(HeroEquippableItemConfig config)
        {
            // Keeps an item when a uniform draw in 0..1 exceeds 0.25, so about three in four items
            // pass.
            return Random.Range(0, 1f) > 0.25f;
        }

        public static bool InventoryFilter(GearConfig config)
        {
            ItemId gearId = config.itemId;

            // Passes only gear that the current client player holds at least one of.
            return ClientMetaGame.MetaPlayer.inventory.GetItemAmount(gearId) > 0;
        }

        public static List<GearConfig> RandomGear(string theme, System.Func<GearConfig, bool> filter = null)
        {
            List<GearConfig> outfit = new List<GearConfig>();

            // Without a predicate, only owned gear is considered.
            if (filter == null)
                filter = InventoryFilter;

            Dictionary<GearType, List<GearConfig>> gearSlots = new Dictionary<GearType, List<GearConfig>>();

            List<GearConfig> slot;
            foreach (GearConfig gearConfig in HeroEquippableItemConfigs.Gear)
            {
                GearConfig config = gearConfig;
                if (!gearSlots.TryGetValue(config.slot, out slot))
                {
                    slot = new List<GearConfig>();
                    gearSlots[config.slot] = slot;
                }
                slot.Add(config);
            }

            foreach (KeyValuePair<GearType, List<GearConfig>> item in gearSlots)
            {
                List<GearConfig> possibilities = item.Value.Filter(filter).ToList();
                if (string.IsNullOrEmpty(theme) || ThemeUtil.GetGenericTheme().Equals(theme))
                {
                    // Generic or empty theme: candidates are sorted ascending by the total of all
                    // their theme bonuses. For totals 3, 0 and 5, the item with total 0 comes
                    // first and is picked.
                    possibilities.Sort((e1, e2) => (e1.themeBonus.Values.Sum() - e2.themeBonus.Values.Sum()));
                }
                else
                {
                    // Specific theme: items with no bonus for this theme sort before items that
                    // have one, and bonused items sort by that bonus ascending. So the first pick
                    // is an item without a bonus whenever the slot has one.
                    possibilities.Sort(
                    (e1, e2) =>
                    {
                        bool e1HasTags = e1.themeBonus.ContainsKey(theme);
                        bool e2HasTags = e2.themeBonus.ContainsKey(theme);

                        if (e1HasTags && e2HasTags)
                            return e1.themeBonus[theme].CompareTo(e2.themeBonus[theme]);

                        if (e1HasTags)
                            return 1;

                        if (e2HasTags)
                            return -1;

                        return 0;
                    }
                );
                }

                // If the predicate left nothing in a slot, the slot's first unfiltered config is
                // used instead.
                if (possibilities.Count > 0)
                    outfit.Add(possibilities[0]);
                else if (item.Value.Count > 0)
                    outfit.Add(item.Value[0]);
            }

            return outfit;
        }
    }
}
