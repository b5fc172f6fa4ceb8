using System.Collections;
using System.Collections.Generic;
using FullSerializer;
using UnityEngine;

namespace PrivoTro.DragonFire
{
	/// <summary>
	/// Holds the news to show and shows them in the news popup, at most once per the player's
	/// news cool-down and only while news are enabled (tutorials and transitions switch them off).
	/// The news come from the asset server's InGameNews folder, read the first time they are
	/// asked for; news the player chose not to see again stay away on this device.
	/// </summary>
	public class InGameNewsManager : OnDemandSingletonMonoBehaviour<InGameNewsManager>
	{
		public const string NewsPlacement = "Village";
		private const string DontShowKey = "IGN_DONT_SHOW_";

		public static bool EnableInGameNews = true;

		public List<InGameNewsItem> newsItems = new List<InGameNewsItem>();

		private bool loading;

		protected override bool DestroyOnLoad
		{
			get { return false; }
		}

		/// <summary>
		/// True when the popup was pushed; showing starts the cool-down again. Asked before the
		/// news are read, it reads them and asks again once they are in.
		/// </summary>
		public bool ShowInGameNews()
		{
			InGameNewsData newsData = ClientMetaGame.MetaPlayer.inGameNewsData;
			if (!loading)
			{
				loading = true;
				StartCoroutine(LoadNews());
			}
			List<InGameNewsItem> news = newsItems.FindAll(item => PlayerPrefs.GetInt(DontShowKey + item.newsId, 0) == 0);
			if (!EnableInGameNews || news.Count == 0 || !newsData.canShowInGameNews)
			{
				return false;
			}
			MenuState state = MenuManager.instance != null ? MenuManager.instance.GetTopmostState() : null;
			if (state == null)
			{
				return false;
			}
			InGameNewsConfiguration configuration = new InGameNewsConfiguration();
			configuration.newsItems = news;
			configuration.newsPlacement = NewsPlacement;
			configuration.enterTime = Time.fixedTime;
			newsData.newsTimeStamp = TimeUtil.GetEpochTimeStamp();
			state.PushChild(BuiltInScenes.InGameNewsPopupScene, configuration, true);
			return true;
		}

		/// <summary>
		/// The "don't show again" choice for the news shown: kept on this device by their ids.
		/// </summary>
		public void DontShowAgain(InGameNewsConfiguration shown, bool dontShow)
		{
			foreach (InGameNewsItem item in shown.newsItems)
			{
				PlayerPrefs.SetInt(DontShowKey + item.newsId, dontShow ? 1 : 0);
			}
			PlayerPrefs.Save();
		}

		/// <summary>
		/// Each entry holds its newsId, message and an optional deepLink (ButtonName, Link); a
		/// missing file leaves no news. The map is asked again when the news arrive while it shows.
		/// </summary>
		private IEnumerator LoadNews()
		{
			string url = AssetUtils.GetServerPathRoot() + "/InGameNews/news_" + AssetUtils.GetActivePlatformFolderForAssetBundles() + ".json";
			if (!AutoBuilderVersion.IsDistributionBuild)
			{
				url = url.Replace("TOKEN", AssetUtils.GetToken()).Replace("TIMESTAMP", AssetUtils.GetTimeStamp());
			}
			WWW www = new WWW(url);
			yield return www;
			if (!string.IsNullOrEmpty(www.error))
			{
				yield break;
			}
			foreach (fsData entry in fsJsonParser.Parse(www.text).AsList)
			{
				Dictionary<string, fsData> dict = entry.AsDictionary;
				InGameNewsItem item = new InGameNewsItem();
				item.newsId = JSONUtils.ParseString("newsId", dict, string.Empty);
				item.message = JSONUtils.ParseString("message", dict, string.Empty);
				Dictionary<string, fsData> link = JSONUtils.ParseObject("deepLink", dict);
				if (link != null)
				{
					item.deepLink = new InGameNewsItem.DeepLink();
					item.deepLink.ButtonName = JSONUtils.ParseString("ButtonName", link, string.Empty);
					item.deepLink.Link = JSONUtils.ParseString("Link", link, string.Empty);
				}
				newsItems.Add(item);
			}
			if (SingletonMonoBehaviour<MapManager>.Instance != null)
			{
				ShowInGameNews();
			}
		}
	}
}
