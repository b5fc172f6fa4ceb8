/*
 * Receives pointer up, down and enter events from Unity's event system and passes each one to
 * whichever handler is assigned for it. Events with no handler are dropped. The handlers are
 * interface-typed fields, which Unity does not serialize, so they have to be assigned from code.
 */
namespace PrivoTro.DragonFire
{
    using UnityEngine.EventSystems;

    public class PointerEventForwarder : UnityEngine.MonoBehaviour, IPointerUpHandler, IPointerDownHandler, IPointerEnterHandler
    {
        public IPointerEnterHandler enterHandler;
        public IPointerDownHandler downHandler;
        public IPointerUpHandler upHandler;

        public void OnPointerUp(PointerEventData eventData)
        {
            if (upHandler != null)
            {
                upHandler.OnPointerUp(eventData);
            }
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            if (enterHandler != null)
            {
                enterHandler.OnPointerEnter(eventData);
            }
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            if (downHandler != null)
            {
                downHandler.OnPointerDown(eventData);
            }
        }
    }
}
