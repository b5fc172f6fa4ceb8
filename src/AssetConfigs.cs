/*
 * Parses a JSON document whose top-level "Assets" list holds one object per asset and keys each
 * entry by its "Id" lowercased. Lookups lowercase the requested id as well, so matching ignores
 * case. Each FromJSON call replaces everything loaded before.
 */
using System.Collections.Generic;
using FullSerializer;
using System.Linq;
using UnityEngine;
using PrivoTro.DragonFire;

namespace PrivoTro.DragonFire
{
    public class AssetConfigs
    {
        readonly Dictionary<string, AssetConfig> configs = new Dictionary<string, AssetConfig>();
        public void FromJSON(string json)
        {
            FromJSON(fsJsonParser.Parse(json));
        }

        public void FromJSON(fsData json)
        {
            // Clearing first makes every call a full reload rather than a merge with earlier data.
            configs.Clear();

            var elements = json.AsDictionary["Assets"].AsList;
            foreach (var element in elements)
            {
                var dict = element.AsDictionary;
                var id = dict["Id"].AsString.ToLower();
                // Ids that differ only in case, such as "Sword" and "sword", collide here; the
                // first one seen is kept and later ones are logged and skipped.
                if (configs.ContainsKey(id))
                {
                    Debug.LogError("Duplicate asset ID: " + id);
                    continue;
                }

                configs[id] = new AssetConfig(element);
            }
        }

        public AssetConfig[] Assets
        {
            get
            {
                return configs.Select(config => config.Value).ToArray();
            }
        }

        public AssetConfig FindAssetConfig(string id)
        {
            AssetConfig found;
            // An unknown id returns null rather than throwing.
            if (configs.TryGetValue(id.ToLower(), out found))
                return found;
            return null;
        }
    }
}
