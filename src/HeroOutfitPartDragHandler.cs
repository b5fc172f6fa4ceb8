/*
 * Forwards drags to the OutfitUI singleton's HandleEndDrag with the pointer id: a drop here passes
 * the singleton's hero object as target, an end of drag passes null.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace PrivoTro.DragonFire
{
    public class HeroOutfitPartDragHandler : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IDropHandler
    {
        public OutfitViewHero hero;

        public void OnDrag(PointerEventData eventData)
        {
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
        }

        public void OnDrop(PointerEventData eventData)
        {
            SingletonMonoBehaviour<OutfitUI>.Instance.HandleEndDrag(eventData.pointerId, SingletonMonoBehaviour<OutfitUI>.Instance.hero.gameObject);
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            SingletonMonoBehaviour<OutfitUI>.Instance.HandleEndDrag(eventData.pointerId, null);
        }
    }
}
