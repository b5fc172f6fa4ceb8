using UnityEngine;

namespace PrivoTro.DragonFire
{
	/// <summary>
	/// The artwork found for a card: a material or, when there is none, a sprite, plus the power
	/// token of character cards.
	/// </summary>
	public struct CardAsset
	{
		public Material Material;
		public Sprite Sprite;
		public Sprite PowerToken;
	}
}
