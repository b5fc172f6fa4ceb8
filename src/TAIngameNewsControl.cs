/*
 * Applies up to three independent news changes on activation, each chosen by its own field:
 * writing the enabled flag (None leaves it untouched), zeroing the player's stored news timestamp,
 * and asking the news manager to show news.
 */
namespace PrivoTro.DragonFire
{
	/// <summary>
	/// Enables of disables the in-game news completely
	/// </summary>
	public class TAIngameNewsControl : TABehaviour<TutorialIngameNewsControlDef>
	{

	}

	[System.Serializable]
	public class TutorialIngameNewsControlDef : TutorialDef
	{
		public enum News
		{
			Enable,
			Disable,
			None,
		}

		public News enableNews = News.None;
		public bool resetNews = false;
		public bool showNews = false;

		override protected void ActivateInstantly()
		{
			switch (enableNews) {
				case News.Disable:
					InGameNewsManager.EnableInGameNews = false;
					break;
				case News.Enable:
					InGameNewsManager.EnableInGameNews = true;
					break;
				default:
					break;
			}

			if (resetNews) {
				ClientMetaGame.MetaPlayer.inGameNewsData.newsTimeStamp = 0;
			}

			if (showNews) {
				OnDemandSingletonMonoBehaviour<InGameNewsManager>.Instance.ShowInGameNews ();
			}
		}
	}
}
