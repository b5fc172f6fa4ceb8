/*
 * Lays out at most the first two children, each at its preferred size, placed at the group's
 * alignment start offset plus a serialized offset vector. The layout passes cache the measured
 * sizes in childSize. When an animation changes offset, OnDidApplyAnimationProperties uses that
 * cache to reposition the children through SetChildrenSize without a full layout rebuild.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace PrivoTro.DragonFire
{
	[ExecuteInEditMode]
	public class OffsetLayoutGroup : UnityEngine.UI.HorizontalOrVerticalLayoutGroup
	{
		[System.Serializable]
		public class Padding
		{
			public float left;
			public float right;
			public float top;
			public float bottom;
		}

		/// <summary>
		/// Written by the layout passes: x during the horizontal pass and y during the vertical
		/// pass. With two children it ends up holding the second child's size, which
		/// SetChildrenSize then applies to both.
		/// </summary>
		private Vector2 childSize = new Vector2 ();
		public Vector2 offset;

		private Vector2 previousOffset;

		protected override void OnDidApplyAnimationProperties ()
		{
			// The children are repositioned directly only when offset itself changed; any other
			// animated property falls back to the base behaviour.
			if (offset != previousOffset) {
				previousOffset = offset;
				SetChildrenSize ();
			}
			else
				base.OnDidApplyAnimationProperties ();
		}

		public override void CalculateLayoutInputHorizontal()
		{
			// The base call gathers rectChildren before this group's sizes are measured.
			base.CalculateLayoutInputHorizontal();
			// Both axes call CalcAlongAxis with isVertical false, so the group's own minimum and
			// preferred sizes are computed as for a horizontal group.
			base.CalcAlongAxis(0, false);
		}

		public override void CalculateLayoutInputVertical()
		{
			base.CalcAlongAxis(1, false);
		}

		public override void SetLayoutHorizontal()
		{
			SetChildrenAlongAxis2(0);
		}

		public override void SetLayoutVertical()
		{
			SetChildrenAlongAxis2(1);
		}

		protected void SetChildrenSize()
		{
			float spacing = 0f;
			float offset = 0f;
			for (int i = 0; i < this.rectChildren.Count && i < 2; ++i)
			{
				RectTransform child = this.rectChildren[i];

				spacing = childSize.x;
				offset = GetStartOffset(0, spacing) + this.offset.x;
				SetChildAlongAxis(child, 0, offset, spacing);

				spacing = childSize.y;
				offset = GetStartOffset(1, spacing) + this.offset.y;
				SetChildAlongAxis(child, 1, offset, spacing);
			}
		}

		protected void SetChildrenAlongAxis2(int axis)
		{
			bool usingXaxis = (axis == 0);
			if (usingXaxis)
			{
				for (int i = 0; i < this.rectChildren.Count && i < 2; ++i)
				{
					RectTransform child = this.rectChildren[i];					
					
					float childX = childSize.x = LayoutUtility.GetPreferredSize(child, axis);
					
					// GetStartOffset places the child inside the padding according to
					// childAlignment, and offset.x is added on top, so an offset.x of 20 shifts
					// the child 20 units along the axis.
					float offset = GetStartOffset(axis, childX) + this.offset.x;
					SetChildAlongAxis(child, axis, offset, childX);
				}
			}
			else
			{
				for (int i = 0; i < this.rectChildren.Count && i < 2; ++i)
				{
					RectTransform child = this.rectChildren[i];

					float childY = childSize.y = LayoutUtility.GetPreferredSize(child, axis);

					float offset = GetStartOffset(axis, childY) + this.offset.y;
					SetChildAlongAxis(child, axis, offset, childY);
				}
			}
		}
	}
}
