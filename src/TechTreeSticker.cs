using UnityEngine;

namespace PrivoTro.DragonFire
{
	/// <summary>
	/// A sticker slot of the tech tree screen, naming the slot of the tree it shows.
	/// </summary>
	public class TechTreeSticker : MonoBehaviour
	{
		public TechSlotConfig config;
	}
}
