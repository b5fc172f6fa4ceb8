/*
 * Holds player-wide settings as static properties and sends catalog settings files to their
 * parsers. FromJSON reads the general settings: deck and hand sizes, unit tuning, nested mana and
 * experience configs, and currency level tables. BasicFromCatalog and FromCatalog each walk the
 * "SettingsCatalog" entries and route each file by a substring of its name. FromCatalog handles
 * the general and metagame files, BasicFromCatalog handles the stats, tech tree, PvP, devices,
 * team and local PvP opponent files, and files that match none of their checks are ignored.
 */
using FullSerializer;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using PrivoTro.DragonFire.JSON;

namespace PrivoTro.DragonFire
{
    public static class PlayerConfig
    {
        public static int DeckSize { get; private set; }
        public static int HandSize { get; private set; }
        public static ManaConfig ManaConfig { get; private set; }
        public static ExperienceConfig experienceConfig { get; private set; }
        public static float AgroHeroThreshold { get; private set; }
        public static float FlyingUnitAltitude { get; private set; }
		public static float UnitColliderInRangeScale { get; private set; }
        public static int[] CoinLevels { get; private set; }
        public static int[] HardCurrencyLevels { get; private set; }

        public static float GlobalChargingRateMultiplierForFirstUse { get; private set; }


        public static void FromJSON(string json)
        {
            FromJSON(fsJsonParser.Parse(json));
        }

        public static void FromJSON(fsData json)
        {
            Dictionary<string, fsData> dict = json.AsDictionary;

            DeckSize = JSONUtils.ParseInt("DeckSize", dict, 12);
            HandSize = JSONUtils.ParseInt("HandSize", dict, 5);
            AgroHeroThreshold = JSONUtils.ParseFloat("AgroHeroThreshold", dict, 1f);
            FlyingUnitAltitude = JSONUtils.ParseFloat("FlyingUnitAltitude", dict, 1f);
            UnitColliderInRangeScale = JSONUtils.ParseFloat("UnitColliderInRangeScale", dict, 1f);
            // "Mana" and "Experience" are required; a missing key throws KeyNotFoundException.
            ManaConfig = new ManaConfig(dict["Mana"]);
            experienceConfig = new ExperienceConfig(dict["Experience"]);
            // The JSON key spelling "GlobalChargingRateMultiplayer" differs from the property
            // name; the default is 2.
            GlobalChargingRateMultiplierForFirstUse = JSONUtils.ParseFloat("GlobalChargingRateMultiplayer", dict, 2f);
            CoinLevels = JSONUtils.ParseArray("CoinLevels", dict).Select(x => (int)x.AsInt64).ToArray();
            // An empty table is replaced by a fixed four-entry one, so past this point CoinLevels
            // has at least one entry.
            if (CoinLevels.Length < 1)
            {
                CoinLevels = new int[] { 100000, 100001, 100002, 100003 };
            }
            HardCurrencyLevels = JSONUtils.ParseArray("HardCurrencyLevels", dict).Select(x => (int)x.AsInt64).ToArray();
            // An empty table gets the same four-entry fallback as CoinLevels.
            if (HardCurrencyLevels.Length < 1)
            {
                HardCurrencyLevels = new int[] { 100000, 100001, 100002, 100003 };
            }
        }

        public static void BasicFromCatalog()
        {
            Catalog.Parse("SettingsCatalog", delegate (string file, fsData data, string json)
            {
                // The checks are substring tests taken in order, so a file name matching several
                // checks is handled only by the first.
                if (file.Contains("stats_settings"))
                {
                    // The stats and tech tree parsers, and the local PvP opponent reader, receive
                    // the raw JSON text; the other handlers get the already parsed fsData.
                    Singleton<StatsSettings>.Instance.ParseJSON(json);
                }
                else if (file.Contains("techtree_settings"))
                {
                    Singleton<TechTreeSettings>.Instance.ParseJSON(json);
                }
                else if (file.Contains("pvp_settings"))
                {
                    PVPConfigs.FromJSON(data);
                }
                else if (file.Contains("devices"))
                {
                    DevicesConfig.FromJSON(data);
                }
                else if (file.Contains("team_settings"))
                {
                    TeamConfigs.FromJSON(data);
                }
                else if (file.Contains("localpvp_opponent"))
                {
                    LocalPvpBattleHandler.ReadOpponentMetaplayer(json);
                }
            });
        }

        internal static void FromCatalog()
        {
            Catalog.Parse("SettingsCatalog", delegate (string file, fsData data, string json)
            {
                if (file.Contains("general_settings"))
                {
                    FromJSON(data);
                }
                else if (file.Contains("metagame"))
                {
                    ClientMetaGame.FromJSON(data);
                }
            });
        }
    }
}
