/*
 * Loads JSON config files through the asset cache. A catalog text asset, found by name in the
 * asset configs, lists file paths under FileList, and Parse hands each listed file to a
 * caller-supplied processor. The string constants hold catalog and settings names.
 */
using System;
using FullSerializer;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace PrivoTro.DragonFire
{
	public static class Catalog {
		public const string ColorCatalog = "ColorCatalog";
		public const string AvatarPartsCatalog = "AvatarPartsCatalog";
		public const string GearCatalog = "GearCatalog";
		public const string LevelsCatalog = "LevelsCatalog";
		public const string SettingsCatalog = "SettingsCatalog";
		public const string StoriesCatalog = "StoriesCatalog";

		public const string general_settings = "general_settings";
		public const string metagame = "metagame";
		/// <summary>
		/// The value is "devices", not the constant's own name.
		/// </summary>
		public const string device_settings = "devices";
		public const string pvp_settings = "pvp_settings";
		public const string team_settings = "team_settings";
		public const string stats_settings = "stats_settings";
		public const string techtree_settings = "techtree_settings";
		public const string localpvp_opponent = "localpvp_opponent";

		/// <summary>
		/// processor receives the path without .json, the parsed JSON and the raw text. For
		/// example, "levels/one.json" arrives as "levels/one".
		/// </summary>
		public static void Parse(string catalogName, Action<string, fsData, string> processor)
		{
			var assetConfig = OnDemandSingletonMonoBehaviour<GameManagers>.Instance.AssetConfigs.FindAssetConfig(catalogName);
			var cache = OnDemandSingletonMonoBehaviour<AssetManagement>.Instance.AssetCache;
			var catalog = cache.GetAsset<TextAsset>(assetConfig.Bundle, assetConfig.Name);
			var catalogText = catalog.text;
			var json = fsJsonParser.Parse(catalogText);
			var catalogFile = json.AsDictionary;
			var fileList = JSONUtils.ToArray("FileList", catalogFile);
			foreach (var filePath in fileList) {
				// A failure in one listed file is logged with its path and the loop moves on.
				// Failures while loading the catalog itself are not caught here.
				try {
					// Replace strips every occurrence of .json, not only a trailing one, to get
					// the asset name the cache is asked for.
					var filePathNew = filePath.Replace(".json", String.Empty);
					var file = cache.GetAsset<TextAsset>(filePathNew);
					var fileText = file.text;
					var fileJSON = fsJsonParser.Parse(fileText);
					processor(filePathNew, fileJSON, fileText);
				}
				catch (Exception e) {
					Debug.LogError("Failed parsing file: " + filePath);
					Debug.LogException(e);
				}
			}
		}

		/// <summary>
		/// Fetches one text asset by name straight from the cache, without going through a catalog.
		/// </summary>
		public static TextAsset GetConfigAsset(string fileConfigAssetName) {
			var asset = OnDemandSingletonMonoBehaviour<AssetManagement>.Instance.AssetCache.GetAsset<TextAsset>(fileConfigAssetName);
			return asset;
		}
	}
}
