using System.Collections.Generic;
using UnityEngine;

namespace PrivoTro.DragonFire
{
	/// <summary>
	/// Holds the news to show and shows them in the news popup, at most once per the player's
	/// news cool-down and only while news are enabled (tutorials and transitions switch them off).
	/// </summary>
	public class InGameNewsManager : OnDemandSingletonMonoBehaviour<InGameNewsManager>
	{
		public const string NewsPlacement = "Village";

		public static bool EnableInGameNews = true;

		public List<InGameNewsItem> newsItems = new List<InGameNewsItem>();

		protected override bool DestroyOnLoad
		{
			get { return false; }
		}

		/// <summary>
		/// True when the popup was pushed; showing starts the cool-down again.
		/// </summary>
		public bool ShowInGameNews()
		{
			InGameNewsData newsData = ClientMetaGame.MetaPlayer.inGameNewsData;
			if (!EnableInGameNews || newsItems.Count == 0 || !newsData.canShowInGameNews)
			{
				return false;
			}
			MenuState state = MenuManager.instance != null ? MenuManager.instance.GetTopmostState() : null;
			if (state == null)
			{
				return false;
			}
			InGameNewsConfiguration configuration = new InGameNewsConfiguration();
			configuration.newsItems = newsItems;
			configuration.newsPlacement = NewsPlacement;
			configuration.enterTime = Time.fixedTime;
			newsData.newsTimeStamp = TimeUtil.GetEpochTimeStamp();
			state.PushChild(BuiltInScenes.InGameNewsPopupScene, configuration, true);
			return true;
		}
	}
}
