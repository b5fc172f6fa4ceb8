using UnityEngine;

namespace PrivoTro.DragonFire
{
	public static class DelayedDestroy
	{
		/// <summary>
		/// Hides the object at once and destroys it at the end of the frame, so it can be called while
		/// iterating its parent's children and nothing of it shows or is found in the meantime.
		/// </summary>
		public static void DelayDestroy(GameObject gameObject)
		{
			gameObject.SetActive(false);
			Object.Destroy(gameObject);
		}
	}
}
