/*
 * Builds one tech tree slot from JSON: its grid position and an effect object whose class is
 * chosen by the slot's type string.
 */
using FullSerializer;
using System.Collections.Generic;
using UnityEngine;
using PrivoTro.DragonFire.TechTreeSystem;

namespace PrivoTro.DragonFire
{
    public class TechSlotConfig
    {
        public TechTreeConfig tree;
		public TechSlotEffect effect;

		public int x;
        public int y;
        
        public TechSlotConfig(fsData json, TechTreeConfig tree, CardConfig cardConfig)
        {
            this.tree = tree;
            
            var dict = json.AsDictionary;
            // Missing coordinates become -1, which TechTreeConfig treats as out of range.
            x = JSONUtils.ParseInt("x", dict, -1);
            y = JSONUtils.ParseInt("y", dict, -1);

            var typeString = JSONUtils.ParseString("type", dict);
            if(typeString != null)
            {
                // The type name is resolved inside the TechTreeSystem namespace. The class must
                // have a constructor taking this slot, the JSON and the card config.
                var effectType = System.Type.GetType("PrivoTro.DragonFire.TechTreeSystem." + typeString);
                if(effectType == null)
                {
                    Debug.LogError("Card " + cardConfig.Id + " contains an unknown effect: " + typeString);
                    // An unknown type becomes a power value modifier on "Unknown slot" with value
                    // 0, so the slot still gets an effect.
                    effect = new TechSlotPowerValueModifier(this, new fsData(new Dictionary<string, fsData> {
                        {"property", new fsData("Unknown slot") },
                        {"value", new fsData(0) }
                    }), cardConfig);
                }
                else
                    effect = System.Activator.CreateInstance(effectType, this, json, cardConfig) as TechSlotEffect;
            }
        }
    }
}
