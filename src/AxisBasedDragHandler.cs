using UnityEngine;
using UnityEngine.EventSystems;
using System;

namespace PrivoTro.DragonFire
{
	/// <summary>
	/// Helper class to avoid conflicts between swiping and dragging using UGUI.
	/// </summary>
	public abstract class AxisBasedDragHandler<T> : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerUpHandler, IPointerDownHandler where T : MonoBehaviour
	{
		public static T objBeingDragged; //stop swipe if another obj (uitooltip) is being dragged
		public static int dragPointerId;

		public Transform origParent { get; protected set; } //drag obj will be parented to canvas for rendering above all ui; store origParent to know where to put it back

		public bool objBeingPressed { get; private set; }
		public float pressTime { get; private set; }
		bool forwardToParent;
		int pressPointerId;
		Vector2 origClickPosition;

		/// <summary>
		/// Weight given to horizontal movement. With 3, moving 10 px sideways and 25 px vertically
		/// gives 10*3/25 = 1.2, which is handled here. Moving 10 and 40 gives 0.75, which goes to
		/// the parents.
		/// </summary>
		protected virtual float axisXpriority { get { return 3; } }

		protected virtual bool fordwardOnYAxis { get { return true; } }

		protected abstract void OnBeginDragImp(PointerEventData eventData, bool forwardToParent);

		protected abstract void OnDragImpl(PointerEventData eventData);

		protected abstract void OnEndDragImpl(PointerEventData eventData);

		protected abstract void OnPointerDownImpl(PointerEventData eventData);

		protected abstract void OnStopPressImpl(PointerEventData eventData);

		/// <summary>
		/// Iterates through all parents in search for a component that implements the specified event interface.
		/// </summary>
		/// <param name="action">To be run action on event. For example OnDrag or OnEndDrag.</param>
		void DoForParents<U>(Action<U> action) where U : IEventSystemHandler {
			// Starts at the parent, so this object's own handlers are not called again. Inactive
			// components are included. Requires a parent transform.
			foreach (U parent in transform.parent.GetComponentsInParent<U>(true)) {
				action(parent);
			}
		}
		
		public void OnBeginDrag(PointerEventData eventData)
		{
			// A new drag is refused while another object is recorded as dragged.
			if (objBeingDragged != null) {
				Debug.Log(string.Format("Discard double drag {0}", UnityEngine.Random.value));
				return;
			}

			var dragProgress = 1f;

			// Measures all movement since pointer down, not only the last step.
			var origPressToDiff = origClickPosition - eventData.position;

			// Purely horizontal movement keeps progress at 1, which also avoids dividing by zero.
			if (origPressToDiff.y != 0) {
				dragProgress = Mathf.Abs(origPressToDiff.x) * axisXpriority / Mathf.Abs(origPressToDiff.y);
			}

			// When this handler keeps the drag, the press ends and this pointer becomes the only
			// one whose drag events are accepted.
			if (!fordwardOnYAxis || dragProgress >= 1) {
				OnStopPressImpl(eventData);

				dragPointerId = eventData.pointerId;
				forwardToParent = false;
			} else
			{
				forwardToParent = true;
				DoForParents<IBeginDragHandler>(parent => parent.OnBeginDrag(eventData));
			}
			
			OnBeginDragImp(eventData, forwardToParent);
		}

		public void OnDrag(PointerEventData eventData)
		{
			// The choice made in OnBeginDrag routes the rest of the gesture.
			if (forwardToParent)
			{
				DoForParents<IDragHandler>(parent => parent.OnDrag(eventData));
			}
			else if (eventData.pointerId == dragPointerId)
			{
				OnDragImpl(eventData);
			}
		}

		public void OnEndDrag(PointerEventData eventData)
		{
			if (forwardToParent)
			{
				DoForParents<IEndDragHandler>(parent => parent.OnEndDrag(eventData));
			}
			else if(eventData.pointerId == dragPointerId)
			{
				OnEndDragImpl(eventData);
			}

			// Cleared at the end of every drag, whichever way it was routed.
			objBeingDragged = null;
		}

		public void OnPointerDown(PointerEventData eventData)
		{
			forwardToParent = false;

			// Presses are ignored while another object is being dragged.
			if (objBeingDragged != null)
				return;

			// Records Time.fixedTime rather than Time.time.
			pressTime = Time.fixedTime;
			objBeingPressed = true;

			pressPointerId = eventData.pointerId;
			origClickPosition = eventData.position;
			
			OnPointerDownImpl(eventData);
		}

		public void OnPointerUp(PointerEventData eventData)
		{
			if(forwardToParent)
			{
				DoForParents<IPointerUpHandler>(parent => parent.OnPointerUp(eventData));
			}
			else if (objBeingPressed && eventData.pointerId == pressPointerId)
			{
				OnStopPressImpl(eventData);
			}

			// Also cleared on pointer up, so a press that never began a drag leaves nothing
			// blocked.
			objBeingDragged = null;
		}
	}
}
