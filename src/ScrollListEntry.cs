/*
 * Base for list rows; ScrollList instantiates subclasses and hands each its data through Init.
 */
using UnityEngine;

namespace PrivoTro.DragonFire
{
	public abstract class ScrollListEntry : MonoBehaviour
	{
		public abstract void Init(System.Object data = null);
	}
}
