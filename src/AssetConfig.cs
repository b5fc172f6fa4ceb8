using System.Collections.Generic;
using FullSerializer;

namespace PrivoTro.DragonFire
{
    /// <summary>
    /// One entry of the asset list: the bundle that holds the asset and its name in that bundle.
    /// ParentAsset names the asset it is a part of (a sprite of an atlas), or is null.
    /// </summary>
    public class AssetConfig
    {
        public string Bundle { get; private set; }
        public string Name { get; private set; }
        public string ParentAsset { get; private set; }

        public AssetConfig(fsData json)
        {
            var dict = json.AsDictionary;
            Bundle = GetString(dict, "Bundle");
            Name = GetString(dict, "Name");
            ParentAsset = GetString(dict, "ParentAsset");
        }

        private static string GetString(Dictionary<string, fsData> dict, string key)
        {
            fsData value;
            if (dict.TryGetValue(key, out value) && value.IsString && value.AsString.Length > 0)
                return value.AsString;
            return null;
        }
    }
}
