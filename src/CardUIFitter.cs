/*
 * A layout group that scales and offsets card content so that one region of the card fits inside
 * or covers the parent. The region is the outer frame, the inner art, or the inner art together
 * with the level bar. All the work happens in SetLayoutHorizontal, and the vertical passes do
 * nothing. Region sizes come from the shared CardUISize asset.
 */
using UnityEngine;
using UnityEngine.UI;

namespace PrivoTro.DragonFire
{
	public class CardUIFitter : LayoutGroup
	{
		public enum FitMode
		{
			FitInParent,
			CoverParent,
			FitInHeight,
			FitInWidth
		}

		public FitMode fitMode = FitMode.FitInParent;
		public bool outerCard = false;
		public bool levelBar = false;
		public CardUISize _cardSize;

		float scale;
		Vector3 position;

		protected RectTransform parentRectTransform { get { return rectTransform.parent as RectTransform; } }
		protected RectTransform rt { get { return rectTransform.parent as RectTransform; } }
		/// <summary>
		/// Falls back to the singleton asset when none is assigned, and caches it.
		/// </summary>
		protected CardUISize cardSize { get { return _cardSize ?? (_cardSize = SingletonScriptableObject<CardUISize>.Instance); } }

		public override void CalculateLayoutInputVertical()
		{	}

		public override void SetLayoutHorizontal()
		{
			CalculateScale();
		}

		public override void SetLayoutVertical()
		{ }

		/// <summary>
		/// The own rect is first forced to the outerRect size, so the content-to-outer ratio is
		/// normally 1 and the scale becomes parent size divided by region size. Example: a 300x450
		/// parent with innerRect 600x837.43 gives 0.5 and about 0.537; FitInParent picks 0.5 and
		/// CoverParent picks about 0.537.
		/// </summary>
		private void CalculateScale()
		{
			rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, cardSize.outerRect.size.x);
			rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, cardSize.outerRect.size.y);

			Rect cardContentRect = rectTransform.rect;
			Rect parentRect = parentRectTransform.rect;

			Rect fitRect = cardContentRect;
			if (outerCard)
				fitRect = cardSize.outerRect;
			else if (levelBar)
			{
				// CardUISize rects store their centers in position, so setting center from
				// position gives the real corners. The union is then converted back to that
				// convention. Inner y spans -474.3 to 363.1 and the level bar spans -572.5 to
				// -477.5, so the union is 600x935.6 centered at (0, -104.7).
				Rect r = cardSize.innerRect;
				Rect lb = cardSize.levelBarRect;
				r.center = r.position;
				lb.center = lb.position;
				float minX = Mathf.Min(r.xMin, lb.xMin);
				float minY = Mathf.Min(r.yMin, lb.yMin);
				float maxX = Mathf.Max(r.xMax, lb.xMax);
				float maxY = Mathf.Max(r.yMax, lb.yMax);

				fitRect = new Rect(new Vector2(minX, minY), new Vector2(maxX - minX, maxY - minY));
				fitRect.position = fitRect.center;
			}
			else
				fitRect = cardSize.innerRect;

			Vector2 scale = new Vector2(parentRect.width / fitRect.width * cardContentRect.width / cardSize.outerRect.width,
			                               parentRect.height / fitRect.height * cardContentRect.height / cardSize.outerRect.height);

			switch (fitMode)
			{
				case FitMode.CoverParent:
					scale = Mathf.Max(scale.x, scale.y) * Vector2.one;
					break;
				case FitMode.FitInParent:
					scale = Mathf.Min(scale.x, scale.y) * Vector2.one;
					break;
				case FitMode.FitInHeight:
					scale = scale.y * Vector2.one;
					break;
				case FitMode.FitInWidth:
					scale = scale.x * Vector2.one;
					break;
			}

			this.scale = scale.x;
			// Moves the region's center onto the parent origin. For example, the inner region at
			// scale 0.5 gives (0, 27.8).
			position = fitRect.position * -1f * this.scale;

			// Values are written only when they change, so a pass that produces the same result
			// does not queue another rebuild.
			if (this.scale != transform.localScale.x)
			{
				transform.localScale = this.scale * Vector3.one;
				LayoutRebuilder.MarkLayoutForRebuild(rectTransform);
			}
			if (position != transform.localPosition)
			{
				transform.localPosition = position;
			}
		}

		/// <summary>
		/// Draws three wire outlines in the Scene view: the own rect, the inner region and the
		/// level bar region. The region offsets are scaled by the ratio of the own size to
		/// outerRect.
		/// </summary>
		void OnDrawGizmosSelected()
		{
			Gizmos.color = new Color(1, 1, 0, 0.75F);
			RectTransform myTransform = transform as RectTransform;

			Rect rt = myTransform.rect;
			Vector3 scale = transform.lossyScale;

			Vector2 parentScale = new Vector2(rt.size.x / cardSize.outerRect.size.x, rt.size.y / cardSize.outerRect.size.y);

			Mesh mesh = new Mesh();
			using (VertexHelper vh = new VertexHelper())
			{
				Vector2 min = Vector2.Scale(rt.min, scale);
				Vector2 max = Vector2.Scale(rt.max, scale);
				vh.AddQuad(min, max, Color.black, Vector2.zero, Vector2.one);
				vh.FillMesh(mesh);
				Gizmos.DrawWireMesh(mesh, -1, transform.position, transform.rotation);
			}

			mesh = new Mesh();
			using (VertexHelper vh = new VertexHelper())
			{
				Rect cardContentRect = rt;
				cardContentRect.size = cardSize.innerRect.size;
				cardContentRect.center = rt.center + Vector2.Scale(cardSize.innerRect.position, parentScale);
				Vector2 min = Vector2.Scale(cardContentRect.min, scale);
				Vector2 max = Vector2.Scale(cardContentRect.max, scale);
				vh.AddQuad(min, max, Color.black, Vector2.zero, Vector2.one);
				vh.FillMesh(mesh);
				Gizmos.DrawWireMesh(mesh, -1, transform.position, transform.rotation);
			}

			mesh = new Mesh();
			using (VertexHelper vh = new VertexHelper())
			{
				Rect cardContentRect = rt;
				cardContentRect.size = cardSize.levelBarRect.size;
				cardContentRect.center = rt.center + Vector2.Scale(cardSize.levelBarRect.position, parentScale);
				Vector2 min = Vector2.Scale(cardContentRect.min, scale);
				Vector2 max = Vector2.Scale(cardContentRect.max, scale);
				vh.AddQuad(min, max, Color.black, Vector2.zero, Vector2.one);
				vh.FillMesh(mesh);
				Gizmos.DrawWireMesh(mesh, -1, transform.position, transform.rotation);
			}
		}
	}
}
