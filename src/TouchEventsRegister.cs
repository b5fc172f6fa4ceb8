/*
 * Tracks active pointers by pointer id and republishes down, move and up events through static
 * callbacks, with a static count of held pointers. Each handler updates the current-position map
 * before its callback and the last-position map after it, so inside a callback the current map
 * holds the new position and the last map the previous one. Losing focus with pointers held sends
 * a synthetic up event for each one and resets all state.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;

namespace PrivoTro.DragonFire
{
    public class TouchEventsRegister : MonoBehaviour, IDragHandler, IPointerUpHandler, IPointerDownHandler
    {
        public delegate void TouchDelegate(PointerEventData eventData);

        public static int touchCount { get; private set; }

        // Callbacks for touches
        public static TouchDelegate OnPointerDownCallback = delegate { };
        public static TouchDelegate OnPointerUpCallback = delegate { };
        public static TouchDelegate OnPointerMoveCallback = delegate { };

        // Track touch positions individually based on given id, so that we can also provide delta
        private Dictionary<int, Vector2> currentPosition = new Dictionary<int, Vector2>();
        private Dictionary<int, Vector2> lastPosition = new Dictionary<int, Vector2>();

        public void OnDrag(PointerEventData eventData)
        {
            // Drags are ignored while no pointer is recorded as down, such as after focus loss has
            // cleared the maps.
            if(touchCount > 0)
            {
                currentPosition[eventData.pointerId] = eventData.position;
                OnPointerMoveCallback(eventData);
                lastPosition[eventData.pointerId] = eventData.position;
            }
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            currentPosition[eventData.pointerId] = eventData.position;
            // touchCount is static but set from this instance's map, so with several registers it
            // reflects whichever one updated last.
            touchCount = currentPosition.Count;

            OnPointerDownCallback(eventData);
            lastPosition[eventData.pointerId] = eventData.position;
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            currentPosition.Remove(eventData.pointerId);
            touchCount = currentPosition.Count;

            OnPointerUpCallback(eventData);
            lastPosition.Remove(eventData.pointerId);
        }

        private void OnApplicationFocus(bool focusStatus)
        {
            if(touchCount > 0 && !focusStatus)
            {
                Clear();
            }
        }

        private void Clear()
        {
            foreach (var kvp in currentPosition)
            {
                PointerEventData eventData = new PointerEventData(EventSystem.current);
                eventData.pointerId = kvp.Key;
                // Synthetic releases carry a zero position rather than the pointer's last
                // position.
                eventData.position = Vector2.zero;
                OnPointerUpCallback(eventData);
            }

            // touchCount is reset along with the maps.
            currentPosition.Clear();
            lastPosition.Clear();
            touchCount = 0;
        }

        public Vector2 GetCurrentTouchPosition(int index)
        {
            // index is an enumeration position, not a pointer id; past the end it yields
            // Vector2.zero.
            return currentPosition.ElementAtOrDefault(index).Value;
        }
        

        public Vector2 GetLastTouchPosition(int index)
        {
            return lastPosition.ElementAtOrDefault(index).Value;
        }

    }
}
