// Stand-in for the engine's auto layout: layout elements, layout groups that place their children, and the rebuilder that runs them at the end of the frame.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public interface ILayoutElement
	{
		float minWidth { get; }
		float preferredWidth { get; }
		float flexibleWidth { get; }
		float minHeight { get; }
		float preferredHeight { get; }
		float flexibleHeight { get; }
		int layoutPriority { get; }

		void CalculateLayoutInputHorizontal();

		void CalculateLayoutInputVertical();
	}

	public interface ILayoutController
	{
		void SetLayoutHorizontal();

		void SetLayoutVertical();
	}

	public interface ILayoutGroup : ILayoutController
	{
	}

	public interface ILayoutIgnorer
	{
		bool ignoreLayout { get; }
	}

	public static class LayoutUtility
	{
		public static float GetMinSize(RectTransform rect, int axis)
		{
			return GetProperty(rect, e => axis == 0 ? e.minWidth : e.minHeight);
		}

		public static float GetPreferredSize(RectTransform rect, int axis)
		{
			return Mathf.Max(GetMinSize(rect, axis), GetProperty(rect, e => axis == 0 ? e.preferredWidth : e.preferredHeight));
		}

		private static float GetProperty(RectTransform rect, System.Func<ILayoutElement, float> property)
		{
			float result = 0f;
			int priority = int.MinValue;
			foreach (ILayoutElement e in rect.GetComponents<ILayoutElement>())
			{
				Behaviour b = e as Behaviour;
				float value = property(e);
				if ((b != null && !b.isActiveAndEnabled) || value < 0f || e.layoutPriority < priority)
				{
					continue;
				}
				result = e.layoutPriority > priority ? value : Mathf.Max(result, value);
				priority = e.layoutPriority;
			}
			return result;
		}
	}

	public static class LayoutRebuilder
	{
		private static readonly List<RectTransform> pending = new List<RectTransform>();

		private static bool Active<T>(Component c) where T : class
		{
			foreach (T item in c.GetComponents<T>())
			{
				Behaviour b = item as Behaviour;
				if (b == null || b.isActiveAndEnabled)
				{
					return true;
				}
			}
			return false;
		}

		public static void MarkLayoutForRebuild(RectTransform rect)
		{
			if (rect == null || !rect.gameObject.activeInHierarchy)
			{
				return;
			}
			RectTransform root = rect;
			for (RectTransform parent = root.parent as RectTransform; parent != null && Active<ILayoutGroup>(parent); parent = parent.parent as RectTransform)
			{
				root = parent;
			}
			if ((root == rect && !Active<ILayoutController>(rect)) || pending.Contains(root))
			{
				return;
			}
			// Queued roots run once at end of frame in this stub; Unity rebuilds them in the
			// canvas layout update before rendering.
			pending.Add(root);
			PlayerLoop.endOfFrame -= RebuildPending;
			PlayerLoop.endOfFrame += RebuildPending;
		}

		internal static void RebuildPending()
		{
			PlayerLoop.endOfFrame -= RebuildPending;
			RectTransform[] roots = pending.ToArray();
			pending.Clear();
			foreach (RectTransform rect in roots)
			{
				if (rect != null && rect.gameObject.activeInHierarchy)
				{
					try
					{
						ForceRebuildLayoutImmediate(rect);
					}
					catch (System.Exception e)
					{
						Debug.LogException(e);
					}
				}
			}
		}

		public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
		{
			Calculate(layoutRoot, e => e.CalculateLayoutInputHorizontal());
			Control(layoutRoot, c => c.SetLayoutHorizontal());
			Calculate(layoutRoot, e => e.CalculateLayoutInputVertical());
			Control(layoutRoot, c => c.SetLayoutVertical());
		}

		private static List<T> Enabled<T>(RectTransform rect)
		{
			List<T> result = new List<T>();
			foreach (T item in rect.GetComponents<T>())
			{
				Behaviour b = item as Behaviour;
				if (b == null || b.isActiveAndEnabled)
				{
					result.Add(item);
				}
			}
			return result;
		}

		private static void Calculate(RectTransform rect, System.Action<ILayoutElement> action)
		{
			if (rect == null || !rect.gameObject.activeInHierarchy)
			{
				return;
			}
			List<ILayoutElement> elements = Enabled<ILayoutElement>(rect);
			if (elements.Exists(e => e is ILayoutGroup))
			{
				for (int i = 0; i < rect.childCount; i++)
				{
					Calculate(rect.GetChild(i) as RectTransform, action);
				}
			}
			elements.ForEach(action);
		}

		private static void Control(RectTransform rect, System.Action<ILayoutController> action)
		{
			if (rect == null || !rect.gameObject.activeInHierarchy)
			{
				return;
			}
			List<ILayoutController> controllers = Enabled<ILayoutController>(rect);
			if (controllers.Count > 0)
			{
				controllers.ForEach(action);
				for (int i = 0; i < rect.childCount; i++)
				{
					Control(rect.GetChild(i) as RectTransform, action);
				}
			}
		}
	}

	public class LayoutElement : UIBehaviour, ILayoutElement, ILayoutIgnorer
	{
		[SerializeField]
		private bool m_IgnoreLayout;
		[SerializeField]
		private float m_MinWidth = -1f;
		[SerializeField]
		private float m_MinHeight = -1f;
		[SerializeField]
		private float m_PreferredWidth = -1f;
		[SerializeField]
		private float m_PreferredHeight = -1f;
		[SerializeField]
		private float m_FlexibleWidth = -1f;
		[SerializeField]
		private float m_FlexibleHeight = -1f;

		public bool ignoreLayout { get { return m_IgnoreLayout; } set { m_IgnoreLayout = value; SetDirty(); } }

		public float minWidth { get { return m_MinWidth; } set { m_MinWidth = value; SetDirty(); } }

		public float minHeight { get { return m_MinHeight; } set { m_MinHeight = value; SetDirty(); } }

		public float preferredWidth { get { return m_PreferredWidth; } set { m_PreferredWidth = value; SetDirty(); } }

		public float preferredHeight { get { return m_PreferredHeight; } set { m_PreferredHeight = value; SetDirty(); } }

		public float flexibleWidth { get { return m_FlexibleWidth; } set { m_FlexibleWidth = value; SetDirty(); } }

		public float flexibleHeight { get { return m_FlexibleHeight; } set { m_FlexibleHeight = value; SetDirty(); } }

		/// <summary>
		/// Fixed at 1 in this stub; Unity's LayoutElement has a settable layoutPriority whose
		/// default is 1.
		/// </summary>
		public int layoutPriority { get { return 1; } }

		public virtual void CalculateLayoutInputHorizontal()
		{
		}

		public virtual void CalculateLayoutInputVertical()
		{
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			SetDirty();
		}

		protected override void OnDisable()
		{
			SetDirty();
			base.OnDisable();
		}

		private void SetDirty()
		{
			LayoutRebuilder.MarkLayoutForRebuild(transform as RectTransform);
		}
	}

	[RequireComponent(typeof(RectTransform))]
	public abstract class LayoutGroup : UIBehaviour, ILayoutElement, ILayoutGroup
	{
		private readonly List<RectTransform> children = new List<RectTransform>();
		private Vector2 totalMinSize;
		private Vector2 totalPreferredSize;
		private Vector2 totalFlexibleSize;

		[field: SerializeField]
		public TextAnchor childAlignment { get; set; }

		protected RectTransform rectTransform { get { return transform as RectTransform; } }

		protected List<RectTransform> rectChildren { get { return children; } }

		public virtual float minWidth { get { return totalMinSize.x; } }

		public virtual float preferredWidth { get { return totalPreferredSize.x; } }

		public virtual float flexibleWidth { get { return totalFlexibleSize.x; } }

		public virtual float minHeight { get { return totalMinSize.y; } }

		public virtual float preferredHeight { get { return totalPreferredSize.y; } }

		public virtual float flexibleHeight { get { return totalFlexibleSize.y; } }

		public virtual int layoutPriority { get { return 0; } }

		public virtual void CalculateLayoutInputHorizontal()
		{
			children.Clear();
			foreach (Transform child in transform)
			{
				RectTransform rect = child as RectTransform;
				if (rect == null || !child.gameObject.activeInHierarchy)
				{
					continue;
				}
				bool ignored = false;
				foreach (ILayoutIgnorer ignorer in child.GetComponents<ILayoutIgnorer>())
				{
					Behaviour b = ignorer as Behaviour;
					ignored |= ignorer.ignoreLayout && (b == null || b.isActiveAndEnabled);
				}
				if (!ignored)
				{
					children.Add(rect);
				}
			}
		}

		public abstract void CalculateLayoutInputVertical();

		public abstract void SetLayoutHorizontal();

		public abstract void SetLayoutVertical();

		protected float GetTotalMinSize(int axis)
		{
			return totalMinSize[axis];
		}

		protected float GetTotalPreferredSize(int axis)
		{
			return totalPreferredSize[axis];
		}

		protected float GetTotalFlexibleSize(int axis)
		{
			return totalFlexibleSize[axis];
		}

		protected float GetAlignmentOnAxis(int axis)
		{
			return axis == 0 ? (int)childAlignment % 3 * 0.5f : (int)childAlignment / 3 * 0.5f;
		}

		/// <summary>
		/// No padding enters here; Unity's LayoutGroup adds its padding to the start offset and to
		/// the sizes it reports.
		/// </summary>
		protected float GetStartOffset(int axis, float requiredSpaceWithoutPadding)
		{
			float surplus = rectTransform.rect.size[axis] - requiredSpaceWithoutPadding;
			return surplus * GetAlignmentOnAxis(axis);
		}

		protected void SetLayoutInputForAxis(float totalMin, float totalPreferred, float totalFlexible, int axis)
		{
			totalMinSize[axis] = totalMin;
			totalPreferredSize[axis] = totalPreferred;
			totalFlexibleSize[axis] = totalFlexible;
		}

		protected void SetChildAlongAxis(RectTransform rect, int axis, float pos)
		{
			SetChildAlongAxis(rect, axis, pos, rect.sizeDelta[axis]);
		}

		protected void SetChildAlongAxis(RectTransform rect, int axis, float pos, float size)
		{
			if (rect == null)
			{
				return;
			}
			Vector2 anchorMin = rect.anchorMin, anchorMax = rect.anchorMax, sizeDelta = rect.sizeDelta;
			float edge = axis == 0 ? 0f : 1f;
			anchorMin[axis] = edge;
			anchorMax[axis] = edge;
			sizeDelta[axis] = size;
			rect.anchorMin = anchorMin;
			rect.anchorMax = anchorMax;
			rect.sizeDelta = sizeDelta;
			Vector2 position = rect.anchoredPosition;
			position[axis] = axis == 0 ? pos + size * rect.pivot.x : -pos - size * (1f - rect.pivot.y);
			rect.anchoredPosition = position;
		}

		protected void SetDirty()
		{
			if (IsActive())
			{
				LayoutRebuilder.MarkLayoutForRebuild(rectTransform);
			}
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			SetDirty();
		}

		protected override void OnDisable()
		{
			LayoutRebuilder.MarkLayoutForRebuild(rectTransform);
			base.OnDisable();
		}

		protected override void OnDidApplyAnimationProperties()
		{
			SetDirty();
		}
	}

	public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
	{
		[field: SerializeField]
		public float spacing { get; set; }

		[field: SerializeField]
		public bool childForceExpandWidth { get; set; } = true;

		[field: SerializeField]
		public bool childForceExpandHeight { get; set; } = true;

		/// <summary>
		/// Preferred is the child's sizeDelta and flexible comes only from force-expand; unlike
		/// Unity, no childControl setting, child layout element or padding is read, and children
		/// are never resized.
		/// </summary>
		private void GetChildSizes(RectTransform child, int axis, out float preferred, out float flexible)
		{
			preferred = child.sizeDelta[axis];
			flexible = (axis == 0 ? childForceExpandWidth : childForceExpandHeight) ? 1f : 0f;
		}

		protected void CalcAlongAxis(int axis, bool isVertical)
		{
			bool alongOtherAxis = isVertical ^ (axis == 1);
			float totalPreferred = 0f, totalFlexible = 0f;
			foreach (RectTransform child in rectChildren)
			{
				GetChildSizes(child, axis, out float preferred, out float flexible);
				if (alongOtherAxis)
				{
					totalPreferred = Mathf.Max(preferred, totalPreferred);
					totalFlexible = Mathf.Max(flexible, totalFlexible);
				}
				else
				{
					totalPreferred += preferred + spacing;
					totalFlexible += flexible;
				}
			}
			if (!alongOtherAxis && rectChildren.Count > 0)
			{
				totalPreferred -= spacing;
			}
			SetLayoutInputForAxis(totalPreferred, totalPreferred, totalFlexible, axis);
		}

		protected void SetChildrenAlongAxis(int axis, bool isVertical)
		{
			float size = rectTransform.rect.size[axis];
			float alignment = GetAlignmentOnAxis(axis);
			if (isVertical ^ (axis == 1))
			{
				foreach (RectTransform child in rectChildren)
				{
					GetChildSizes(child, axis, out float preferred, out float flexible);
					float space = flexible > 0f ? Mathf.Max(size, preferred) : preferred;
					SetChildAlongAxis(child, axis, GetStartOffset(axis, space) + (space - preferred) * alignment);
				}
				return;
			}
			float pos = 0f, extra = 0f;
			float surplus = size - GetTotalPreferredSize(axis);
			if (surplus > 0f)
			{
				if (GetTotalFlexibleSize(axis) == 0f)
				{
					pos = GetStartOffset(axis, GetTotalPreferredSize(axis));
				}
				else
				{
					extra = surplus / GetTotalFlexibleSize(axis);
				}
			}
			foreach (RectTransform child in rectChildren)
			{
				GetChildSizes(child, axis, out float preferred, out float flexible);
				float cell = preferred + flexible * extra;
				SetChildAlongAxis(child, axis, pos + (cell - preferred) * alignment);
				pos += cell + spacing;
			}
		}
	}

	public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup
	{
		public override void CalculateLayoutInputHorizontal()
		{
			base.CalculateLayoutInputHorizontal();
			CalcAlongAxis(0, false);
		}

		public override void CalculateLayoutInputVertical()
		{
			CalcAlongAxis(1, false);
		}

		public override void SetLayoutHorizontal()
		{
			SetChildrenAlongAxis(0, false);
		}

		public override void SetLayoutVertical()
		{
			SetChildrenAlongAxis(1, false);
		}
	}

	public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
	{
		public override void CalculateLayoutInputHorizontal()
		{
			base.CalculateLayoutInputHorizontal();
			CalcAlongAxis(0, true);
		}

		public override void CalculateLayoutInputVertical()
		{
			CalcAlongAxis(1, true);
		}

		public override void SetLayoutHorizontal()
		{
			SetChildrenAlongAxis(0, true);
		}

		public override void SetLayoutVertical()
		{
			SetChildrenAlongAxis(1, true);
		}
	}

	public class GridLayoutGroup : LayoutGroup
	{
		[field: SerializeField]
		public Vector2 cellSize { get; set; } = new Vector2(100f, 100f);

		[field: SerializeField]
		public Vector2 spacing { get; set; }

		/// <summary>
		/// Cells always fill rows from the upper left with as many columns as fit; Unity's
		/// startCorner, startAxis and constraint settings do not exist here.
		/// </summary>
		private int Columns()
		{
			float width = rectTransform.rect.width;
			return Mathf.Max(1, (int)System.Math.Floor((width + spacing.x + 0.001f) / (cellSize.x + spacing.x)));
		}

		public override void CalculateLayoutInputHorizontal()
		{
			base.CalculateLayoutInputHorizontal();
			int columns = Mathf.Min(Columns(), Mathf.Max(1, rectChildren.Count));
			float width = columns * cellSize.x + (columns - 1) * spacing.x;
			SetLayoutInputForAxis(cellSize.x, width, 0f, 0);
		}

		public override void CalculateLayoutInputVertical()
		{
			int rows = Mathf.CeilToInt(rectChildren.Count / (float)Columns());
			float height = rows * cellSize.y + Mathf.Max(0, rows - 1) * spacing.y;
			SetLayoutInputForAxis(height, height, 0f, 1);
		}

		public override void SetLayoutHorizontal()
		{
			SetCells(0);
		}

		public override void SetLayoutVertical()
		{
			SetCells(1);
		}

		private void SetCells(int axis)
		{
			int columns = Columns();
			int count = rectChildren.Count;
			int rows = Mathf.CeilToInt(count / (float)columns);
			int used = Mathf.Min(columns, count);
			float start = axis == 0
				? GetStartOffset(0, used * cellSize.x + (used - 1) * spacing.x)
				: GetStartOffset(1, rows * cellSize.y + (rows - 1) * spacing.y);
			for (int i = 0; i < count; i++)
			{
				int cell = axis == 0 ? i % columns : i / columns;
				SetChildAlongAxis(rectChildren[i], axis, start + cell * (cellSize[axis] + spacing[axis]), cellSize[axis]);
			}
		}
	}
}
