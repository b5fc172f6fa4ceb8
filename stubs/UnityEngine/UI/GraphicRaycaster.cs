// Stand-in for the engine's GraphicRaycaster and CanvasScaler: the raycaster hit-tests its canvas's graphics against the pointer; the scaler keeps its settings.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[RequireComponent(typeof(Canvas))]
	public class GraphicRaycaster : BaseRaycaster
	{
		public override Camera eventCamera
		{
			get
			{
				Canvas canvas = GetComponent<Canvas>();
				return canvas == null || canvas.renderMode == RenderMode.ScreenSpaceOverlay ? null : canvas.worldCamera;
			}
		}

		public override int sortOrderPriority
		{
			get
			{
				Canvas canvas = GetComponent<Canvas>();
				return canvas != null && canvas.renderMode == RenderMode.ScreenSpaceOverlay ? canvas.sortingOrder : base.sortOrderPriority;
			}
		}

		public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
		{
			Canvas canvas = GetComponent<Canvas>();
			if (canvas == null || !canvas.isActiveAndEnabled)
			{
				return;
			}
			Camera cam = eventCamera;
			Graphic[] graphics = canvas.GetComponentsInChildren<Graphic>();
			// Depth here is hierarchy order and results stay unsorted, unlike Unity, which uses
			// drawn depth and lists the topmost graphic first.
			for (int depth = 0; depth < graphics.Length; depth++)
			{
				Graphic g = graphics[depth];
				if (!g.raycastTarget || !g.isActiveAndEnabled || g.canvas != canvas || !BlocksRaycasts(g.transform)
					|| !RectTransformUtility.RectangleContainsScreenPoint(g.rectTransform, eventData.position, cam))
				{
					continue;
				}
				resultAppendList.Add(new RaycastResult
				{
					gameObject = g.gameObject,
					module = this,
					index = resultAppendList.Count,
					depth = depth,
					sortingOrder = canvas.sortingOrder,
					screenPosition = eventData.position
				});
			}
		}

		private static bool BlocksRaycasts(Transform t)
		{
			for (; t != null; t = t.parent)
			{
				foreach (CanvasGroup group in t.GetComponents<CanvasGroup>())
				{
					if (group.enabled && !group.blocksRaycasts)
					{
						return false;
					}
				}
			}
			return true;
		}
	}

	[RequireComponent(typeof(Canvas))]
	public class CanvasScaler : UIBehaviour
	{
		public enum ScaleMode { ConstantPixelSize, ScaleWithScreenSize, ConstantPhysicalSize }

		public enum ScreenMatchMode { MatchWidthOrHeight, Expand, Shrink }

		[field: SerializeField]
		public ScaleMode uiScaleMode { get; set; }

		[field: SerializeField]
		public ScreenMatchMode screenMatchMode { get; set; }

		[field: SerializeField]
		public float matchWidthOrHeight { get; set; }

		[field: SerializeField]
		public float referencePixelsPerUnit { get; set; } = 100f;

		[field: SerializeField]
		public Vector2 referenceResolution { get; set; } = new Vector2(800f, 600f);
	}
}
