using System.Linq;
using PrivoTro.DragonFire;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace DragonFireHost
{
	/// <summary>
	/// A player's touch on the active object of a given name: pointer down, up and click, as the
	/// event system delivers them.
	/// </summary>
	public static class Touch
	{
		/// <summary>
		/// The newest active object of that name, where a finger reaches it, that takes a click
		/// itself, through a parent, or through the button a game widget builds under it, or a map
		/// object that takes a tap.
		/// </summary>
		public static GameObject FindButton(string name)
		{
			foreach (GameObject go in Object.FindObjectsOfType<GameObject>().Reverse())
			{
				Graphic graphic = go.GetComponent<Graphic>();
				if (go.name == name && go.activeInHierarchy && (graphic == null || graphic.enabled) && Reachable(go))
				{
					Component handler = (go.GetComponentInParent<IPointerClickHandler>() ?? go.GetComponentInChildren<IPointerClickHandler>()) as Component ?? go.GetComponent<TouchEventsBehaviour>();
					if (handler != null)
					{
						return handler.gameObject;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Whether a finger reaches the object: no canvas above it is off, and its nearest canvas,
		/// if it has one, takes raycasts through a raycaster of its own that is on.
		/// </summary>
		public static bool Reachable(GameObject go)
		{
			Canvas canvas = go.GetComponentInParent<Canvas>();
			GraphicRaycaster raycaster = canvas == null ? null : canvas.GetComponent<GraphicRaycaster>();
			return canvas == null || raycaster != null && raycaster.enabled && go.GetComponentsInParent<Canvas>().All(c => c.enabled);
		}

		public static bool Press(string name)
		{
			return Press(FindButton(name));
		}

		public static bool Press(GameObject go)
		{
			if (go == null)
			{
				return false;
			}
			PointerEventData data = new PointerEventData(EventSystem.current) { pointerPress = go, pointerPressRaycast = new RaycastResult { gameObject = go } };
			ExecuteEvents.ExecuteHierarchy(go, data, ExecuteEvents.pointerDownHandler);
			ExecuteEvents.ExecuteHierarchy(go, data, ExecuteEvents.pointerUpHandler);
			ExecuteEvents.ExecuteHierarchy(go, data, ExecuteEvents.pointerClickHandler);
			return true;
		}

		/// <summary>
		/// A finger put down on the object, moved over some frames to a point of the screen and
		/// lifted there, dragging what it was put on. The object's place on the screen is its position on an overlay canvas.
		/// </summary>
		public static void Drag(GameObject go, Vector2 to, int frames = 10)
		{
			Vector2 from = go.transform.position;
			Input.mousePosition = from;
			PointerEventData data = new PointerEventData(EventSystem.current) { pointerPress = go, position = from };
			ExecuteEvents.ExecuteHierarchy(go, data, ExecuteEvents.pointerDownHandler);
			ExecuteEvents.ExecuteHierarchy(go, data, ExecuteEvents.beginDragHandler);
			for (int frame = 1; frame <= frames; frame++)
			{
				EngineHost.RunFrame();
				Input.mousePosition = from + (to - from) * ((float)frame / frames);
				ExecuteEvents.ExecuteHierarchy(go, data, ExecuteEvents.dragHandler);
			}
			EngineHost.RunFrame();
			data.position = to;
			ExecuteEvents.ExecuteHierarchy(go, data, ExecuteEvents.pointerUpHandler);
			ExecuteEvents.ExecuteHierarchy(go, data, ExecuteEvents.endDragHandler);
		}
	}
}
