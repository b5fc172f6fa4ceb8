/*
 * Holds one outfit item and styles it. Init swaps in a new item, and Refresh moves it into place,
 * then tints it and enables or disables dragging according to whether the player owns the gear.
 */
using UnityEngine;
using UnityEngine.UI;

namespace PrivoTro.DragonFire {
	public class OutfitItemSlot : MonoBehaviour {
		public Vector3 itemPosition;
		public Vector3 initialPosition;

		public int iconSize1;
		public int iconSize2;

		public OutfitItem item;
		
		public int itemSiblingIndex;
		public bool adjustPositionUsingSpriteSize;
		
		public Image mannequin;
		public Image mannequinStand;
		public Color disabledColor;

		public void Init(OutfitItem item) {
			int index = 0;
			// The new item takes the old item's sibling index so it keeps the same draw order;
			// when there was no previous item it goes first.
			if (this.item != null) {
				index = this.item.transform.GetSiblingIndex();
				Destroy(this.item.gameObject);
			}
			this.item = item;

			item.transform.SetParent(transform, false);
			item.transform.SetSiblingIndex(index);
			Refresh();
		}

		public void SetItemVisible(bool value)
		{
			item.enabled = value;
		}
		
		public void SetItemAvailable(bool available) { 
			var color = available ? Color.white : disabledColor;
			item.itemImage.color = color;
			mannequin.color = color;
			mannequinStand.color = color;
		}

		public void Refresh() {

			// Body items keep their own local position, and all other types move to itemPosition.
			if (item != null && item.config.slot != GearType.Body) {
				item.transform.localPosition = itemPosition;
			}

			var component = GetComponentInParent<OutfitItemRow>();
			if (component != null) {
				transform.localPosition = initialPosition;
			}
			
			// From here on item must be set. Unowned gear gets disabledColor on the item, the
			// mannequin and the stand.
			var available = item.config.hasItem;
			
			SetItemAvailable(available);
			
			// hack: disable drag handler as it would keep item floating around
			GetComponentInChildren<ItemDragHandler>().enabled = available;
		}
	}
}
