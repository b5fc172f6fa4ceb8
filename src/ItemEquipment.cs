/*
 * Parses priced item configs from a JSON object mapping ids to entries and serves them from a
 * static table keyed by id.
 */
using FullSerializer;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

namespace PrivoTro.DragonFire {
		public class ItemConfig {
				public ItemConfig(string id, fsData json) {
						Id = id;
						// Price is required, so a missing key throws KeyNotFoundException.
						Price = new Price(json.AsDictionary["Price"]);
				}

				public string Id { get; private set; }
				public Price Price { get; private set; }
    }

		public static class ItemConfigs {
				public static Dictionary<string, ItemConfig> Items { get; private set; }

				public static void ClearConfigs() {
						// Clears only an existing table, so GetItemConfig still throws
						// NullReferenceException until FromJSON has run.
						if (Items != null)
								Items.Clear();
				}

				public static void FromJSON(string json) { FromJSON(fsJsonParser.Parse(json)); }
				public static void FromJSON(fsData json) {
						var jsonDict = json.AsDictionary;
						Items = jsonDict.Select((entry) => new ItemConfig(entry.Key, entry.Value)).ToDictionary(e => e.Id);
				}

				public static ItemConfig GetItemConfig(string id) { return !Items.ContainsKey(id) ? null : Items[id]; }
    }
}
