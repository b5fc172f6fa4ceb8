/*
 * Holds static team rules read from the TeamSettings object of a JSON config: size, level, trophy,
 * name and description limits, a default logo, and a map from logo id to asset name. Each numeric
 * limit falls back to a built-in default when its key is missing. The values stay in effect until
 * FromJSON is called again.
 */
using FullSerializer;
using System.Collections.Generic;

namespace PrivoTro.DragonFire
{
    public static class TeamConfigs
    {
        public static int MaxMemberLevel { get; private set; }
        public static int MaxTeamSize { get; private set; }
        public static int MinTeamSize { get; private set; }
        public static int MaxTrophyAmount { get; private set; }
        public static int MinNameLength { get; private set; }
        public static int MaxNameLength { get; private set; }
        public static int MinDesciptionLength { get; private set; }
        public static int MaxDesciptionLength { get; private set; }
        public static int DefaultLogo { get; private set; }
        public static Dictionary<int, string> Logos { get; private set; }

        static TeamConfigs()
        {
            // Logos is created once here and is not cleared by FromJSON, so its entries persist
            // across calls.
            Logos = new Dictionary<int, string>();
        }

        public static void FromJSON(string json)
        {
            FromJSON(fsJsonParser.Parse(json));
        }

        public static void FromJSON(fsData json)
        {
            var root = json.AsDictionary;
            // The Dictionary indexer throws when TeamSettings itself is missing; only the keys
            // inside it have defaults.
            var teamSettings = root["TeamSettings"].AsDictionary;

            MinTeamSize = JSONUtils.ParseInt("MinTeamSize", teamSettings, 1);
            MaxTeamSize = JSONUtils.ParseInt("MaxTeamSize", teamSettings, 50);
            MaxMemberLevel = JSONUtils.ParseInt("MaxMemberLevel", teamSettings, 50);
            MaxTrophyAmount = JSONUtils.ParseInt("MaxTrophyAmount", teamSettings, 50000);
            MinNameLength = JSONUtils.ParseInt("MinNameLength", teamSettings, 3);
            MaxNameLength = JSONUtils.ParseInt("MaxNameLength", teamSettings, 40);
            MinDesciptionLength = JSONUtils.ParseInt("MinDescriptionLength", teamSettings, 3);
            MaxDesciptionLength = JSONUtils.ParseInt("MaxDescriptionLength", teamSettings, 50);
            DefaultLogo = JSONUtils.ParseInt("DefaultLogo", teamSettings, 0);

            var logoList = JSONUtils.ParseArray("AvailableTeamLogos", teamSettings); 
            if (logoList != null)
            {
                var logoId = -1;
                string assetName = null;
                foreach(var el in logoList)
                {
                    var logoSettings = el.AsDictionary;
                    logoId = JSONUtils.ParseInt("LogoId", logoSettings, -1);
                    assetName = JSONUtils.ParseString("AssetName", logoSettings);
                    // Entries without a LogoId (parsed as -1) or with an empty asset name are
                    // skipped.
                    if (logoId != -1 && !string.IsNullOrEmpty(assetName))
                    {
                        // Add throws on a repeated logo id, whether it repeats within one list or
                        // was left by an earlier FromJSON call.
                        Logos.Add(logoId, assetName);
                    }
                }
            }
        }
    }
}
