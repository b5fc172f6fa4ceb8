using System;
using System.Collections;
using System.Collections.Generic;
using FullSerializer;
using UnityEngine;

namespace PrivoTro.DragonFire
{
	/// <summary>
	/// Loads the game's configs, with the settings of the levels that have their own, as one document
	/// from the meta server. Its address is the one a developer chose on the loading screen, else the asset server's
	/// path of the current bundles.
	/// </summary>
	public class MetaServer : OnDemandSingletonMonoBehaviour<MetaServer>
	{
		private const string ConfigsFile = "configs.json";

		private static string serverURL = string.Empty;
		private static Dictionary<string, fsData> levelSettings = new Dictionary<string, fsData>();

		protected override bool DestroyOnLoad { get { return false; } }

		public static void SetURL(string url)
		{
			serverURL = url;
		}

		private static string GetURL()
		{
			return string.IsNullOrEmpty(serverURL) ? AssetUtils.GetServerPath() : serverURL;
		}

		/// <summary>
		/// Ends with "ConfigsLoaded", or "ConfigError" when the document could not be loaded or read.
		/// </summary>
		public void LoadJSON()
		{
			StartCoroutine(LoadConfigs());
		}

		/// <summary>
		/// Broadcasts "GameSettingsLoaded" at once with the settings the configs hold for the level,
		/// since its scene goes on to load BattleScene with them; a level without its own settings
		/// keeps the game's.
		/// </summary>
		public void LoadLevel(string levelName)
		{
			fsData data;
			if (levelSettings.TryGetValue(levelName, out data))
			{
				GameSettings settings = new GameSettings();
				settings.FromJSON(data);
				Messenger<GameSettings>.Broadcast("GameSettingsLoaded", settings);
			}
		}

		private IEnumerator LoadConfigs()
		{
			WWW www = new WWW(GetURL() + "/" + ConfigsFile);
			yield return www;
			if (!string.IsNullOrEmpty(www.error))
			{
				Debug.LogWarning("Failed to load configs from the meta server: " + www.error);
				Messenger.Broadcast("ConfigError");
				yield break;
			}
			try
			{
				ParseConfigs(fsJsonParser.Parse(www.text).AsDictionary);
			}
			catch (Exception e)
			{
				Debug.LogException(e);
				Messenger.Broadcast("ConfigError");
				yield break;
			}
			OnDemandSingletonMonoBehaviour<GameManagers>.Instance.ConfigsLoaded = true;
			Messenger.Broadcast("ConfigsLoaded");
		}

		/// <summary>
		/// Each part is read by the parser of its config, in the order the player and level parts
		/// need; parts the document lacks keep what they held. "Cards", "Colors", "Gear",
		/// "AvatarParts" and "Levels" map ids to entries, "GameSettings" level names to their settings.
		/// </summary>
		private static void ParseConfigs(Dictionary<string, fsData> configs)
		{
			fsData part;
			if (configs.TryGetValue("Assets", out part))
			{
				OnDemandSingletonMonoBehaviour<GameManagers>.Instance.AssetConfigs.FromJSON(part);
			}
			PlayerConfig.BasicFromCatalog();
			if (configs.TryGetValue("Cards", out part))
			{
				CardConfigs.FromJSON(part);
			}
			if (configs.TryGetValue("Colors", out part))
			{
				ColorConfigs.FromJSON(part);
			}
			if (configs.TryGetValue("Items", out part))
			{
				ItemConfigs.FromJSON(part);
			}
			HeroEquippableItemConfigs.ClearConfigs();
			if (configs.TryGetValue("Gear", out part))
			{
				GearConfig.FromJSON(part);
			}
			if (configs.TryGetValue("AvatarParts", out part))
			{
				AvatarPieceConfig.FromJSON(part);
			}
			if (configs.TryGetValue("Player", out part))
			{
				PlayerConfig.FromJSON(part);
			}
			if (configs.TryGetValue("Metagame", out part))
			{
				ClientMetaGame.FromJSON(part);
			}
			if (configs.TryGetValue("Levels", out part))
			{
				LevelConfigs.FromJSON(part);
			}
			if (configs.TryGetValue("GameSettings", out part))
			{
				levelSettings = part.AsDictionary;
			}
		}
	}
}
