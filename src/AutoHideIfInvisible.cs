using UnityEngine;

namespace PrivoTro.DragonFire
{
	/// <summary>
	/// Automatically hides the arrow if it is outside of the visible screen space.
	/// </summary>
	public class AutoHideIfInvisible : MonoBehaviour
	{
		public bool vertical = true;

		public bool horizontal;

		protected RectTransform rt;

		/// <summary>
		/// Contains the root canvas.
		/// Used with stacked canvases and resolutions to determine the drawable safe area.
		/// </summary>
		protected Canvas root;

		protected CanvasGroup canvasGroup;

		protected virtual void Start() {
			rt = GetComponent<RectTransform>();
			canvasGroup = GetComponent<CanvasGroup>();
			root = rt.RootCanvas();
		}

		protected bool IsOutOfScreen() {
			// Before Start has found the RectTransform, this returns false.
			if (rt == null) {
				return false;
			}

			if (root == null) {
				root = rt.RootCanvas();
			}

			var inScreenSpace = rt.InScreenSpacePosition(root);

			// Dividing by scaleFactor turns pixels into canvas units, to match rect sizes.
			var screenHeight = root.pixelRect.height / root.scaleFactor;
			var screenWidth = root.pixelRect.width / root.scaleFactor;
			var finalVisibility = true;
			if(vertical) {
				// Up to half the element may pass an edge. With height 100 on an 800 tall area, y
				// from -50 up to under 850 passes.
				finalVisibility = inScreenSpace.y >= -rt.rect.height/2 && inScreenSpace.y < (screenHeight+rt.rect.height/2);
			}
			if (horizontal) {
				// Combined with the vertical result. With both flags off, the result is always
				// true.
				finalVisibility = finalVisibility && inScreenSpace.x >= -rt.rect.width/2 && inScreenSpace.x < (screenWidth + rt.rect.width/2);
			}
			return finalVisibility;
		}

		protected virtual void Update()
		{
			canvasGroup.alpha = (IsOutOfScreen() ? 1 : 0);
		}
	}
}
