using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;

namespace DragonFireHost
{
	/// <summary>
	/// A player's touch on the active object of a given name: pointer down, up and click, as the
	/// event system delivers them.
	/// </summary>
	public static class Touch
	{
		public static GameObject FindButton(string name)
		{
			foreach (GameObject go in Object.FindObjectsOfType<GameObject>().Reverse())
			{
				if (go.name == name && go.activeInHierarchy && go.GetComponentInParent<IPointerClickHandler>() != null)
				{
					return go;
				}
			}
			return null;
		}

		public static bool Press(string name)
		{
			GameObject go = FindButton(name);
			if (go == null)
			{
				return false;
			}
			PointerEventData data = new PointerEventData(EventSystem.current) { pointerPress = go };
			ExecuteEvents.ExecuteHierarchy(go, data, ExecuteEvents.pointerDownHandler);
			ExecuteEvents.ExecuteHierarchy(go, data, ExecuteEvents.pointerUpHandler);
			ExecuteEvents.ExecuteHierarchy(go, data, ExecuteEvents.pointerClickHandler);
			return true;
		}
	}
}
