using UnityEngine;

namespace PrivoTro.DragonFire
{
	/// <summary>
	/// Holds the game-wide configuration and session state for the whole run. Loaded is true while
	/// the configs are parsed; it turns true when ConfigLoader sets ConfigsLoaded, which broadcasts
	/// "GameManagersLoaded", and false again when the configs are cleared.
	/// </summary>
	public class GameManagers : OnDemandSingletonMonoBehaviour<GameManagers>
	{
		/// <summary>
		/// Play time of the current single player level over its retries.
		/// </summary>
		public class SessionData
		{
			private float earlierAttempts;

			public float singleLevelLatestDuration { get; private set; }

			public float singleLevelTotalDuration { get; private set; }

			/// <summary>
			/// Adds the time of the attempt being abandoned.
			/// </summary>
			public void RetrySingleLevel(float gameTime = 0f)
			{
				earlierAttempts += gameTime;
			}

			/// <summary>
			/// Latest is the final attempt, total adds the retried ones; the next level starts
			/// from zero.
			/// </summary>
			public void FinishSingleLevel(float gameTime)
			{
				singleLevelLatestDuration = gameTime;
				singleLevelTotalDuration = earlierAttempts + gameTime;
				earlierAttempts = 0f;
			}
		}

		private static bool loaded;

		public readonly SessionData sessionData = new SessionData();

		public static bool Loaded
		{
			get { return loaded; }
		}

		/// <summary>
		/// Set when the device reported low memory; AssetBundleLoader frees memory and clears it.
		/// </summary>
		public static bool hasReceivedMemoryWarning { get; private set; }

		private AssetConfigs assetConfigs;

		/// <summary>
		/// Starts from the asset list built into the game (Resources "AssetList", the one
		/// ConfigLoader reads without a server), so that bundles loaded before the configs, such
		/// as the localization, can be found; loading the configs replaces it.
		/// </summary>
		public AssetConfigs AssetConfigs
		{
			get
			{
				if (assetConfigs == null)
				{
					assetConfigs = new AssetConfigs();
					TextAsset builtIn = Resources.Load<TextAsset>("AssetList");
					if (builtIn != null)
					{
						assetConfigs.FromJSON(builtIn.text);
					}
				}
				return assetConfigs;
			}
		}

		public bool ConfigsLoaded
		{
			get { return loaded; }
			set
			{
				bool was = loaded;
				loaded = value;
				if (value && !was)
				{
					Messenger.Broadcast("GameManagersLoaded");
				}
			}
		}

		protected override bool DestroyOnLoad
		{
			get { return false; }
		}

		public static void ClearMemoryWarning()
		{
			hasReceivedMemoryWarning = false;
		}

		/// <summary>
		/// The queues of tooltips and of in-game messages, set by whoever builds their canvases.
		/// </summary>
		public TooltipManager tooltipManager;

		public TooltipManager InGameMessageManager;
	}
}
