using UnityEngine;

namespace PrivoTro.DragonFire
{
	/// <summary>
	/// One news entry: an optional image, a message and an optional button whose link is a web
	/// address or one of the scenes InGameNews accepts.
	/// </summary>
	public class InGameNewsItem
	{
		public class DeepLink
		{
			public string ButtonName;
			public string Link;
		}

		public string newsId;
		public Texture2D mediaImage;
		public string message;
		public DeepLink deepLink;
	}
}
