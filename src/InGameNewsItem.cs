using UnityEngine;

namespace PrivoTro.DragonFire
{
	/// <summary>
	/// One piece of in-game news: its text, an optional picture and an optional button that opens
	/// a link or a scene.
	/// </summary>
	public class InGameNewsItem
	{
		public class DeepLink
		{
			public string ButtonName;
			/// <summary>
			/// An absolute url, or the name of a scene the news may open.
			/// </summary>
			public string Link;
		}

		public string newsId;
		public string message;
		public Texture2D mediaImage;
		public DeepLink deepLink;
	}
}
