/*
 * Rebuilds a card's stored tech tree in its JSON object. When a TechTree entry exists, a new
 * object is written under TechTree2 with two lists: Slots, laid out on a grid by the card's
 * sticker offsets and widths, and Evolve, with six star levels of two slots each. Both lists reuse
 * the old slots in round-robin order, and the old TechTree entry is left in place.
 */
using FullSerializer;
using System.Collections.Generic;
using UnityEngine;

namespace PrivoTro.DragonFire
{
	public static class CardConfigsMigration
	{
		public static void GenerateNewTechTree(CardConfig cardConfig, Dictionary<string, fsData> dict) {
			if (dict.ContainsKey("TechTree")) {
				var oldTechTree = dict["TechTree"].AsDictionary;
				var newTechTree = new Dictionary<string, fsData>();
				// Throws if TechTree has no Slots entry. An empty Slots list skips both loops, so
				// TechTree2 gets empty Slots and Evolve lists.
				var oldSlots = oldTechTree["Slots"].AsList;
				var slots = new List<fsData>();
				var evolveSlots = new List<fsData>();

				// Abilities
				if (oldSlots.Count > 0) {
	                int pos = 0;
	                int currentColumn = 0;
	                // Each of the six stages fills columns from StickerOffset up to offset plus
	                // StickerWidth, all on row 0. For example, offset 2 and width 3 give x = 2, 3,
	                // 4.
	                for (int stage = 0; stage < 6; stage++) {
	                    currentColumn = TechTreeConfig.StickerOffset(cardConfig, stage);
	                    int maxRow = currentColumn + TechTreeConfig.StickerWidth(cardConfig, stage);
	                    for (int currentRow = 0; currentRow < 1; currentRow++) {
	                        for (int column = currentColumn; column < maxRow; ++column) {
	                            // pos runs across all stages, so with 3 old slots the copies use
	                            // slots 0, 1, 2, 0, 1 and so on. Copying the dictionary keeps the
	                            // new x and y off the old slot.
	                            int counter = pos++ % oldSlots.Count;
								var slot = new Dictionary<string, fsData>(oldSlots[counter].AsDictionary);
								slot["x"] = new fsData(column);
								slot["y"] = new fsData(currentRow);
								slots.Add(new fsData(slot));
	                        }
	                    }
	                }

	                // Evolve
					pos = 0;
	                // pos restarts at 0, so the evolve slots repeat the same round-robin order
	                // from the first old slot. x and y are removed because these slots carry no
	                // grid position.
	                for (int stage = 0; stage < 6; ++stage) {
						var starSlot = new Dictionary<string, fsData>();
						var starSlotFS = new fsData(starSlot);
						var starSlotSlots = new List<fsData>();
						var starSlotSlotsFS = new fsData(starSlotSlots);
						starSlot["StarLevel"] = new fsData(stage);
						starSlot["Slots"] = starSlotSlotsFS;
						evolveSlots.Add(starSlotFS);

						for (int i = 0; i < 2; i++) {
	                        int counter = pos++ % oldSlots.Count;
							var slot = new Dictionary<string, fsData>(oldSlots[counter].AsDictionary);
							slot.Remove("x");
							slot.Remove("y");
							starSlotSlots.Add(new fsData(slot));
						}
					}
				}

                dict["TechTree2"] = new fsData(newTechTree);
				newTechTree["Slots"] = new fsData(slots);
				newTechTree["Evolve"] = new fsData(evolveSlots);
			}
		}
	}
}
