using UnityEngine;

namespace PrivoTro.DragonFire
{
	/// <summary>
	/// Rect helpers for the screen space rects of RectTransformExtensions.
	/// </summary>
	public static class RectExtensions
	{
		/// <summary> The rect turned a quarter about its centre: width and height swap, the centre stays.</summary>
		public static Rect Rotate(this Rect rect)
		{
			Vector2 center = rect.center;
			return new Rect(center.x - rect.height * 0.5f, center.y - rect.width * 0.5f, rect.height, rect.width);
		}

		/// <summary> Bottom-left, top-left, top-right, bottom-right, as RectTransform.GetWorldCorners orders them.</summary>
		public static Vector2[] GetCorners(this Rect rect)
		{
			return new[]
			{
				new Vector2(rect.xMin, rect.yMin),
				new Vector2(rect.xMin, rect.yMax),
				new Vector2(rect.xMax, rect.yMax),
				new Vector2(rect.xMax, rect.yMin),
			};
		}

		/// <summary>
		/// The inverse of InScreenSpaceRect: the local position and scale that make this rect transform cover
		/// the given screen space rect (rotation aside). The size comes from scale only; sizeDelta is kept.
		/// </summary>
		public static void InverseTransformRect(this RectTransform thisRT, Rect screenRect, out Vector3 localPosition, out Vector3 localScale)
		{
			Vector2 currentSize = thisRT.InScreenSpaceSize();
			Vector3 scale = thisRT.localScale;
			localScale = new Vector3(scale.x * screenRect.width / currentSize.x, scale.y * screenRect.height / currentSize.y, scale.z);

			RectTransform canvasRT = thisRT.RootCanvas().transform as RectTransform;
			// Pivot point of the target rect, moved from the canvas's bottom-left corner to its pivot.
			Vector2 pivotPoint = screenRect.position + Vector2.Scale(screenRect.size, thisRT.pivot) - Vector2.Scale(canvasRT.sizeDelta, canvasRT.pivot);
			Vector3 world = canvasRT.TransformPoint(pivotPoint);
			localPosition = thisRT.parent != null ? thisRT.parent.InverseTransformPoint(world) : world;
		}
	}
}
