/*
 * Lets an object take part in swipes by forwarding begin-drag, drag and end-drag events to its
 * SwipeController. When the controller has a container, it also turns the object into a
 * world-space canvas that uses the given event camera.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace PrivoTro.DragonFire
{
    public class WorldSpaceSwipeElement : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        private SwipeController swipeController;

        public void Init(SwipeController swipeController, Camera eventCamera)
        {
            this.swipeController = swipeController;
            if (swipeController.container != null)
            {
                Canvas canvas = this.GetOrAddComponent<Canvas>();
                canvas.renderMode = RenderMode.WorldSpace;
                // The camera is assigned one frame after the canvas is set up, rather than
                // immediately.
                StartCoroutine(delaySettingEventCamera(eventCamera));
            }
        }

        private IEnumerator delaySettingEventCamera(Camera eventCamera)
        {
            yield return null;
            Canvas canvas = this.GetOrAddComponent<Canvas>();
            canvas.worldCamera = eventCamera;
        }

        #region IBeginDragHandler

        /// <summary>
        /// Init must run first, because each forwarded call uses the stored controller.
        /// </summary>
        public void OnBeginDrag(PointerEventData eventData)
        {
            ((IBeginDragHandler)swipeController).OnBeginDrag(eventData);
        }

        #endregion

        #region IDragHandler

        public void OnDrag(PointerEventData eventData)
        {
            ((IDragHandler)swipeController).OnDrag(eventData);
        }

        #endregion

        #region IEndDragHandler

        public void OnEndDrag(PointerEventData eventData)
        {
            ((IEndDragHandler)swipeController).OnEndDrag(eventData);
        }

        #endregion
    }
}
