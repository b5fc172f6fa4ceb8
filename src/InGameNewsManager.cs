using System.Collections.Generic;
using UnityEngine;

namespace PrivoTro.DragonFire
{
	/// <summary>
	/// Holds the current in-game news and opens the news popup over the current menu, at most once
	/// per cool down and only while news are enabled.
	/// </summary>
	public class InGameNewsManager : OnDemandSingletonMonoBehaviour<InGameNewsManager>
	{
		/// <summary>
		/// Switched off during reveals and parts of the tutorial.
		/// </summary>
		public static bool EnableInGameNews = true;

		public List<InGameNewsItem> newsItems = new List<InGameNewsItem>();

		protected override bool DestroyOnLoad
		{
			get { return false; }
		}

		public void ShowInGameNews()
		{
			InGameNewsData newsData = ClientMetaGame.MetaPlayer.inGameNewsData;
			if (!EnableInGameNews || newsItems.Count == 0 || !newsData.canShowInGameNews)
				return;

			MenuState topmost = MenuManager.instance.GetTopmostState();
			if (topmost == null)
				return;

			newsData.newsTimeStamp = TimeUtil.GetEpochTimeStamp();

			InGameNewsConfiguration configuration = new InGameNewsConfiguration();
			configuration.newsItems = newsItems;
			configuration.newsPlacement = topmost.sceneName;
			configuration.enterTime = Time.fixedTime;
			topmost.PushChild("InGameNewsPopup", configuration, true);
		}
	}
}
