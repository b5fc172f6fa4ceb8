using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace PrivoTro.DragonFire
{
	public static class UIEventExtensions
	{
		/// <summary> The pointer position in the canvas's units (screen pixels over the canvas scale factor).</summary>
		public static Vector2 ScreenPoint(this PointerEventData eventData, Canvas canvas)
		{
			return eventData.position / canvas.scaleFactor;
		}

		/// <summary>
		/// The normalized scroll position that centres the item in the viewport, clamped to 0..1 on each axis.
		/// </summary>
		public static Vector2 GetScrollPositionForItem(this ScrollRect scrollRect, RectTransform item, Canvas canvas)
		{
			RectTransform content = scrollRect.content;
			RectTransform viewport = scrollRect.viewport != null ? scrollRect.viewport : scrollRect.transform as RectTransform;
			Vector2 itemInContent = content.InverseTransformPoint(item.InCanvasTransformPoint(canvas));
			Rect contentRect = content.rect;
			Vector2 viewSize = viewport.rect.size;
			Vector2 fromMin = itemInContent - contentRect.min - viewSize * 0.5f;
			Vector2 scrollable = contentRect.size - viewSize;
			return new Vector2(Mathf.Clamp01(fromMin.x / scrollable.x), Mathf.Clamp01(fromMin.y / scrollable.y));
		}
	}
}
