/*
 * Shared layout rects in card units, where each position holds the rect's center relative to the
 * card center. innerCardScale gives the outer-to-inner size ratio, here 1 by about 1.075 (900 /
 * 837.43).
 */
using UnityEngine;

namespace PrivoTro.DragonFire
{
	[CreateAssetMenu(menuName = "DragonFire/CardUISize", fileName = "CardUISize")]
	public class CardUISize : SingletonScriptableObject<CardUISize>
	{
		public Vector3 innerCardScale
		{
			get
			{
				Vector2 s = outerRect.size;
				return new Vector3(s.x / innerRect.size.x, outerRect.size.y / innerRect.size.y, 1f);
			}
		}

		public Rect outerRect = new Rect(new Vector2(0, 0), new Vector2(600, 900));
		public Rect innerRect = new Rect(new Vector2(0, -55.6f), new Vector2(600, 837.43f));
		public Rect levelBarRect = new Rect(new Vector2(45, -525), new Vector2(495, 95));
	}
}
