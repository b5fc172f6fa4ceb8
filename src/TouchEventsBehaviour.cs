/*
 * Turns Unity pointer events into simple virtual hooks. A press records its start in scaled time,
 * and a release within 0.5 seconds of that start counts as a click, firing OnClicked before
 * OnPointerUp.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace PrivoTro.DragonFire
{
    public class TouchEventsBehaviour : MonoBehaviour, IDragHandler, IPointerUpHandler, IPointerDownHandler
    {
        protected float touchBeganTime;
        protected float maxDurationForClickConsideration = 0.5f;

        public virtual void OnClicked() {}
        public virtual void OnPointerDown() {}
        public virtual void OnPointerUp() {}

        public virtual void OnDrag(PointerEventData eventData) {}

        public virtual void OnPointerUp(PointerEventData eventData)
        {
            // Movement is not checked, so a quick drag also counts as a click.
            if(Time.time <= touchBeganTime + maxDurationForClickConsideration)
            {
                OnClicked();
            }
            OnPointerUp();
        }
        public virtual void OnPointerDown(PointerEventData eventData)
        {
            touchBeganTime = Time.time;
            OnPointerDown();
        }
    }
}
