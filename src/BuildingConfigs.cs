using System.Collections.Generic;
using FullSerializer;

namespace PrivoTro.DragonFire
{
	/// <summary>
	/// A feature building of the village. The id is the building's bit in the BuildingStatusUnlock
	/// game value.
	/// </summary>
	public class BuildingConfig
	{
		public int id { get; private set; }
		public string nameKey { get; private set; }

		public BuildingConfig(fsData json)
		{
			var dict = json.AsDictionary;
			id = JSONUtils.ParseInt("Id", dict, 0);
			nameKey = JSONUtils.ParseString("NameKey", dict, string.Empty);
		}
	}

	public static class BuildingConfigs
	{
		/// <summary>
		/// Keyed by name key; empty until FromCatalog runs.
		/// </summary>
		static Dictionary<string, BuildingConfig> buildings = new Dictionary<string, BuildingConfig>();

		/// <summary>
		/// Every file of "BuildingCatalog" holds one building; a later file with the same name key
		/// replaces the earlier one.
		/// </summary>
		internal static void FromCatalog()
		{
			buildings = new Dictionary<string, BuildingConfig>();
			Catalog.Parse("BuildingCatalog", (file, buildingData, json) => {
				BuildingConfig config = new BuildingConfig(buildingData);
				buildings[config.nameKey] = config;
			});
		}

		public static Dictionary<string, BuildingConfig> GetBuidlingsConfigs()
		{
			return buildings;
		}
	}
}
