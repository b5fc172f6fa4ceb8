/*
 * Uniformly scales this object so its rect fits inside its parent's rect while keeping its aspect
 * ratio. The scale is recalculated on the horizontal layout pass and whenever SetSize changes
 * sizeDelta.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace PrivoTro.DragonFire
{
	public class ScaleFitter : LayoutGroup
	{
		public override void CalculateLayoutInputVertical ()
		{

		}

		public override void SetLayoutHorizontal ()
		{
			CalculateScale ();
		}

		public override void SetLayoutVertical ()
		{

		}


		public void SetSize (float width, float height)
		{
			rectTransform.sizeDelta = new Vector2 (width, height);
			
			CalculateScale ();
		}

		public void SetSize(Vector2 sizeDelta)
		{
			rectTransform.sizeDelta = sizeDelta;
			
			CalculateScale ();
		}

		private RectTransform parentRectTransform{
			get{ 
				return rectTransform.parent as RectTransform;
			}
		}

		void CalculateScale ()
		{
			var sizeDelta = rectTransform.rect;
			Rect parentSize =parentRectTransform.rect;

			// The smaller ratio wins: a 400x400 rect in an 800x600 parent gets min(2, 1.5) = 1.5.
			float scale = Mathf.Min (parentSize.width / sizeDelta.width, parentSize.height / sizeDelta.height);
			// Only x is compared because the scale is always uniform, and a rebuild is requested
			// only when the scale actually changed.
			if (scale != transform.localScale.x) {
				transform.localScale = Vector3.one * scale;

				LayoutRebuilder.MarkLayoutForRebuild (rectTransform);
			}
		}
	}
}
