using System;

namespace PrivoTro.DragonFire
{
	/// <summary>
	/// One level step of a card placed in a level: the stickers it is grown with.
	/// </summary>
	[Serializable]
	public class CardLevel
	{
		public int stickers;
	}
}
