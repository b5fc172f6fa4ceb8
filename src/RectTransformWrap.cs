/*
 * Sets one inset at a time on this object's RectTransform, each given as a positive distance from
 * the anchored edge, in a form a UnityEvent with a float argument can call.
 */
using UnityEngine;

public class RectTransformWrap : MonoBehaviour
{
	RectTransform rectTransform {
		get {
			return transform as RectTransform;
		}
	}

	public void Top (float top)
	{
		// offsetMax points up and right, so the top and right insets are negated; Top(10) gives
		// offsetMax.y = -10.
		rectTransform.offsetMax = new Vector2 (rectTransform.offsetMax.x, -top);
	}

	public void Left (float left)
	{
		rectTransform.offsetMin = new Vector2 (left, rectTransform.offsetMin.y);
	}

	public void Rigth (float right)
	{
		rectTransform.offsetMax = new Vector2 (-right, rectTransform.offsetMax.y);
	}

	public void Bottom (float bottom)
	{
		rectTransform.offsetMin = new Vector2 (rectTransform.offsetMin.x, bottom);
	}
}
