using UnityEngine;

namespace PrivoTro.DragonFire
{
	/// <summary>
	/// Editor gizmos for the colliders of level objects.
	/// </summary>
	public static class GizmoUtility
	{
		/// <summary> A filled box over the world bounds of the object's collider.</summary>
		public static void drawColliderCube(Transform target, Color color)
		{
			Bounds bounds = target.GetComponent<Collider>().bounds;
			Gizmos.color = color;
			Gizmos.DrawCube(bounds.center, bounds.size);
		}

		/// <summary> The outline of the world bounds of the object's collider.</summary>
		public static void drawColliderWire(Transform target, Color color)
		{
			Bounds bounds = target.GetComponent<Collider>().bounds;
			Gizmos.color = color;
			Gizmos.DrawWireCube(bounds.center, bounds.size);
		}
	}
}
