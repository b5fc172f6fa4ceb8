using System.Collections.Generic;
using FullSerializer;

namespace PrivoTro.DragonFire.PowerSystem
{
    /// <summary>
    /// A power entry of type "CompositeEffect" stands for the nodes listed in its "Nodes". Each of
    /// them takes the composite's EffectImpact and EndTriggers unless it has its own, so effects
    /// meant to last together share one ending.
    /// </summary>
    public static class CompositeEffect
    {
        private static readonly string[] sharedKeys = { "EffectImpact", "EndTriggers" };

        public static bool IsCompositeEffect(string type)
        {
            return type == "CompositeEffect";
        }

        public static List<fsData> CreateCompositeEffect(fsData entry)
        {
            Dictionary<string, fsData> composite = entry.AsDictionary;
            List<fsData> nodes = new List<fsData>();

            // Throws KeyNotFoundException when the composite lists no nodes.
            foreach (fsData node in composite["Nodes"].AsList)
            {
                Dictionary<string, fsData> dict = new Dictionary<string, fsData>(node.AsDictionary);
                foreach (string key in sharedKeys)
                {
                    if (!dict.ContainsKey(key) && composite.ContainsKey(key))
                    {
                        dict[key] = composite[key];
                    }
                }
                nodes.Add(new fsData(dict));
            }

            return nodes;
        }
    }
}
