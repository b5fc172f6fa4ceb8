using System;
using System.Collections;
using System.Collections.Generic;
using FullSerializer;
using UnityEngine;

namespace PrivoTro.DragonFire
{
	/// <summary>
	/// Loads the game's configs, and the settings of a level, as single documents from the meta
	/// server. Its address is the one a developer chose on the loading screen, else the asset server's
	/// path of the current bundles.
	/// </summary>
	public class MetaServer : OnDemandSingletonMonoBehaviour<MetaServer>
	{
		private const string ConfigsFile = "configs.json";
		private const string LevelsFolder = "levels";

		private static string serverURL = string.Empty;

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
		/// Broadcasts "GameSettingsLoaded" with the level's settings. Only a meta server chosen on the
		/// loading screen holds level settings; otherwise the game's own settings stay in use.
		/// </summary>
		public void LoadLevel(string levelName)
		{
			if (!string.IsNullOrEmpty(serverURL))
			{
				StartCoroutine(LoadGameSettings(levelName));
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
		/// "AvatarParts" and "Levels" map ids to entries.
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
		}

		private IEnumerator LoadGameSettings(string levelName)
		{
			WWW www = new WWW(serverURL + "/" + LevelsFolder + "/" + WWW.EscapeURL(levelName) + ".json");
			yield return www;
			if (!string.IsNullOrEmpty(www.error))
			{
				Debug.LogWarning("No settings for level " + levelName + " on the meta server: " + www.error);
				yield break;
			}
			GameSettings settings = new GameSettings();
			settings.FromJSON(www.text);
			Messenger<GameSettings>.Broadcast("GameSettingsLoaded", settings);
		}
	}
}
