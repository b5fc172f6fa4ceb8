/*
 * Handles pointer events on a map element and also forwards each drag, press and release to the
 * map camera's touch register, so dragging over the element still moves the camera. A press
 * records the start position, and a drag notes whether it reached the camera. On release, the code
 * decides whether the gesture counts as a click before handing the release on.
 */
namespace PrivoTro.DragonFire
{
    using System;
    using UnityEngine;
    using UnityEngine.EventSystems;
    using PrivoTro.TelnoRio;

    public class PassEventsBehaviour : TouchEventsBehaviour, IDragHandler, IPointerUpHandler, IPointerDownHandler, IEventSystemHandler
    {
        /// <summary>
        /// Set on each drag to whether the camera register takes drag events, and cleared at the
        /// end of every release.
        /// </summary>
        private bool eventPassedToParent;
        private Vector2 startPos;
        /// <summary>
        /// Reset on press and set after OnClicked runs, so subclasses can tell whether the last
        /// release was a click.
        /// </summary>
        protected bool clicked;

        public override void OnDrag(PointerEventData eventData)
        {
            base.OnDrag(eventData);
            this.eventPassedToParent = this.PassEventToCameraController<IDragHandler>(delegate (IDragHandler parent) {
                parent.OnDrag(eventData);
            });
        }

        public override void OnPointerDown(PointerEventData eventData)
        {
            this.clicked = false;
            this.startPos = eventData.position;
            base.OnPointerDown(eventData);
            this.PassEventToCameraController<IPointerDownHandler>(delegate (IPointerDownHandler parent) {
                parent.OnPointerDown(eventData);
            });
        }

        public override void OnPointerUp(PointerEventData eventData)
        {
            bool isSmallMovement = false;
            Vector2 releasePos = eventData.position;
            // Both axes moving under 10 units counts as a tap, so a straight horizontal or
            // vertical drag does not click.
            if ((Mathf.Abs(releasePos.x - this.startPos.x) < 10f) && (Mathf.Abs(eventData.position.y - this.startPos.y) < 10f))
            {
                isSmallMovement = true;
            }
            // A release clicks if it came quickly with no drag forwarded to the camera, or if the
            // pointer barely moved; a 5-unit drag after the camera took drag events still clicks.
            if ((!this.eventPassedToParent && (Time.time <= (base.touchBeganTime + base.maxDurationForClickConsideration))) || isSmallMovement)
            {
                OnClicked();
                this.clicked = true;
            }
            base.OnPointerUp();
            this.PassEventToCameraController<IPointerUpHandler>(delegate (IPointerUpHandler parent) {
                parent.OnPointerUp(eventData);
            });
            this.eventPassedToParent = false;
        }

        /// <summary>
        /// Returns whether the camera register implements T; the cast goes through object because
        /// the register's class type cannot be converted straight to the type parameter.
        /// </summary>
        private bool PassEventToCameraController<T>(Action<T> action) where T: IEventSystemHandler
        {
            bool passed = false;
            TouchEventsRegister cameraEvents = SingletonMonoBehaviour<MapCameraController>.Instance.cameraEvents;
            if (cameraEvents is T)
            {
                action((T)(object) cameraEvents);
                passed = true;
            }
            return passed;
        }
    }
}
