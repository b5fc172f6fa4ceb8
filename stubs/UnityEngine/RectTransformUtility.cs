// Stand-in for the engine's RectTransformUtility: tests a screen point against a rectangle's corners as seen through a camera (a camera's own canvas maps its pixels to the screen's).
namespace UnityEngine
{
	public static class RectTransformUtility
	{
		public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
		{
			Vector3[] corners = new Vector3[4];
			rect.GetWorldCorners(corners);
			Canvas canvas = rect.GetComponentInParent<Canvas>();
			canvas = canvas == null ? null : canvas.rootCanvas;
			// The engine sizes a camera's canvas to the screen and sets it in front of the camera, so
			// the canvas's pixels are the screen's; here it stays where it was built.
			RectTransform root = cam != null && canvas != null && canvas.renderMode == RenderMode.ScreenSpaceCamera && canvas.worldCamera == cam ? (RectTransform)canvas.transform : null;
			Vector2[] s = new Vector2[4];
			for (int i = 0; i < 4; i++)
			{
				if (root != null)
				{
					Vector3 local = root.InverseTransformPoint(corners[i]);
					s[i] = new Vector2(local.x - root.rect.xMin, local.y - root.rect.yMin) * canvas.scaleFactor;
				}
				else
				{
					s[i] = cam == null ? (Vector2)corners[i] : (Vector2)cam.WorldToScreenPoint(corners[i]);
				}
			}
			if (Cross(s[0], s[1], s[2]) == 0f)
			{
				return false;
			}
			return InTriangle(screenPoint, s[0], s[1], s[2]) || InTriangle(screenPoint, s[0], s[2], s[3]);
		}

		private static bool InTriangle(Vector2 p, Vector2 a, Vector2 b, Vector2 c)
		{
			float d1 = Cross(p, a, b), d2 = Cross(p, b, c), d3 = Cross(p, c, a);
			bool negative = d1 < 0f || d2 < 0f || d3 < 0f;
			bool positive = d1 > 0f || d2 > 0f || d3 > 0f;
			return !(negative && positive);
		}

		private static float Cross(Vector2 p, Vector2 a, Vector2 b)
		{
			return (p.x - b.x) * (a.y - b.y) - (a.x - b.x) * (p.y - b.y);
		}
	}
}
