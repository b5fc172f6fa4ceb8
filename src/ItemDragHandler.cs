/*
 * Starts an outfit drag through OutfitUI when an enabled item is dragged, and reports the end of
 * the drag; the other pointer hooks do nothing.
 */
using UnityEngine.EventSystems;

namespace PrivoTro.DragonFire
{
	public class ItemDragHandler : AxisBasedDragHandler<OutfitItem>
	{
		private OutfitItem _outfitItem;
		/// <summary>
		/// Looks up the OutfitItem on this object or a parent on first use and caches it.
		/// </summary>
		private OutfitItem outfitItem { get { if (_outfitItem == null) {_outfitItem = GetComponentInParent<OutfitItem>(); }; return _outfitItem; } }
		
		void OnEnable()
		{
		}

		void OnDisable()
		{
		}

		protected override void OnBeginDragImp(PointerEventData eventData, bool forwardToParent)
		{
			// Drags forwarded to a parent are ignored, and so are disabled items, such as gear
			// hidden by its slot.
			if (enabled && outfitItem.enabled && !forwardToParent) {
				SingletonMonoBehaviour<OutfitUI>.Instance.BeginDrag(
					eventData,
					outfitItem.config,
					SingletonMonoBehaviour<OutfitUI>.Instance.itemContainer.gameObject
				);
			}
		}

		protected override void OnDragImpl(PointerEventData data)
		{
		}

		protected override void OnEndDragImpl(PointerEventData data)
		{
			SingletonMonoBehaviour<OutfitUI>.Instance.HandleEndDrag(data.pointerId, null);
		}

		protected override void OnPointerDownImpl(PointerEventData eventData)
		{
		}

		protected override void OnStopPressImpl(PointerEventData eventData)
		{
		}
	}
}
