// Stand-in for the engine's Canvas and CanvasGroup: sorting, render mode and group settings are kept; nothing is drawn.
namespace UnityEngine
{
	public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }

	[RequireComponent(typeof(RectTransform))]
	public sealed class Canvas : Behaviour
	{
		[field: SerializeField]
		public RenderMode renderMode { get; set; }

		[field: SerializeField]
		public Camera worldCamera { get; set; }

		[field: SerializeField]
		public float planeDistance { get; set; } = 100f;

		[field: SerializeField]
		public float scaleFactor { get; set; } = 1f;

		[field: SerializeField]
		public float referencePixelsPerUnit { get; set; } = 100f;

		[field: SerializeField]
		public bool overrideSorting { get; set; }

		[field: SerializeField]
		public int sortingOrder { get; set; }

		[field: SerializeField]
		public string sortingLayerName { get; set; } = "Default";

		public bool isRootCanvas { get { return transform.parent == null || transform.parent.GetComponentInParent<Canvas>() == null; } }

		public Canvas rootCanvas
		{
			get
			{
				Canvas root = this;
				for (Transform t = transform.parent; t != null; t = t.parent)
				{
					Canvas c = t.GetComponent<Canvas>();
					if (c != null)
					{
						root = c;
					}
				}
				return root;
			}
		}

		public Rect pixelRect
		{
			get
			{
				Rect r = ((RectTransform)transform).rect;
				return new Rect(0f, 0f, r.width * scaleFactor, r.height * scaleFactor);
			}
		}

		public static void ForceUpdateCanvases()
		{
			UI.LayoutRebuilder.RebuildPending();
		}
	}

	public sealed class CanvasGroup : Behaviour
	{
		[field: SerializeField]
		public float alpha { get; set; } = 1f;

		[field: SerializeField]
		public bool interactable { get; set; } = true;

		[field: SerializeField]
		public bool blocksRaycasts { get; set; } = true;
	}

	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
}
