/*
 * Keeps the color choices in one static dictionary keyed by item id. The dictionary is filled
 * either from the ColorCatalog or from a JSON object whose keys are numeric ids, and each entry
 * becomes a ColorConfig with alpha forced to 1. GetColorConfig reads that dictionary, so one of
 * the loaders must run first.
 */
using System.Collections.Generic;

namespace PrivoTro.DragonFire
{
public class ColorConfig
{
	public ColorConfig(int _id, FullSerializer.fsData json)
	{
		var dict = json.AsDictionary;
		// The id passed in is only the fallback used when the entry has no Id field.
		itemId = (ItemId)JSONUtils.ParseInt("Id", dict, _id);
		nameKey  = JSONUtils.ParseString("NameKey", dict, null);
		sortOrder = JSONUtils.ParseInt("SortOrder", dict, 0);
		var colorValues = JSONUtils.ParseColor("Color", dict);
		UnityEngine.Color parsedColor = new UnityEngine.Color(colorValues.r, colorValues.g, colorValues.b, 1f);
		color = parsedColor;
	}
	
	public ColorConfig(UnityEngine.Color _color, string _name, int _sortOrder, ItemId _itemId)
	{
		nameKey = _name;
		sortOrder = _sortOrder;
		itemId = _itemId;
		UnityEngine.Color colorAlpha = new UnityEngine.Color(_color.r, _color.g, _color.b, 1f);
		color = colorAlpha;
		color = colorAlpha;
	}
	
	public ItemId itemId { get; private set; }
	public string nameKey { get; private set; }
	public int sortOrder { get; private set; }
	public UnityEngine.Color color { get; private set; }

	/// <summary>
	/// Item id 0 is never locked. Any other color is locked while the player's inventory holds none
	/// of that item.
	/// </summary>
	public bool locked {
		get {
			return itemId != 0 && ClientMetaGame.MetaPlayer.inventory.GetItemAmount(itemId) == 0;
		}
	}
}

public class ColorConfigs
{
	static Dictionary<ItemId, ColorConfig> _colorConfigs;
	public static Dictionary<ItemId, ColorConfig> colors {
		get { return _colorConfigs; }
		private set { _colorConfigs = value; }
	}

	public static void ClearConfigs()
	{
		if (_colorConfigs != null)
		{
			_colorConfigs.Clear();
		}
	}
	
	internal static void FromCatalog() {
		_colorConfigs = new Dictionary<ItemId, ColorConfig>();
		Catalog.Parse("ColorCatalog", (file, colorData, json) => {
			var dict = colorData.AsDictionary;
			var id = JSONUtils.ParseInt("Id", dict);
			ColorConfig colorConfig = new ColorConfig(id, colorData);
			// Entries that share an item id overwrite earlier ones, so the last one parsed wins.
			_colorConfigs[colorConfig.itemId] = colorConfig;
		});
	}
	
	public static void FromJSON(string json) {
		FromJSON(FullSerializer.fsJsonParser.Parse(json));
	}
	
	public static void FromJSON(FullSerializer.fsData json) {
		_colorConfigs = new Dictionary<ItemId, ColorConfig>();
		FullSerializer.fsData list = json;
		var dict = list.AsDictionary;
		foreach (var kvp in dict) {
			// A non-numeric key makes int.Parse throw, which stops the load with the dictionary
			// only partly filled.
			int zoneId = int.Parse(kvp.Key);
			ColorConfig zoneConfig = new ColorConfig(zoneId, kvp.Value);
			_colorConfigs[zoneConfig.itemId] = zoneConfig;
		}
	}
	
	public static ColorConfig GetColorConfig(ItemId id)
	{
		// Returns null for an id that was not loaded.
		if(_colorConfigs.ContainsKey(id))
		{
			return _colorConfigs[id];
		}
		
		return null;
	}
}
}
