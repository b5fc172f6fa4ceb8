/*
 * Lays out one shelf row of item slots: Init hides the hanger bar, shows the shelf and moves it
 * vertically according to the row's gear type.
 */
using UnityEngine;

namespace PrivoTro.DragonFire {
	public class OutfitItemRow : MonoBehaviour
	{
		public GameObject[] slots;
		public GameObject hangerBar;
		public GameObject shelf;
		
		public void Init(GearType type)
		{
			hangerBar.SetActive(false);
			shelf.SetActive(true);

			var trans = shelf.GetComponent<RectTransform>();
			var pos = trans.anchoredPosition;
			if (type == GearType.Head) {
				pos.y = -224;
			}
			else if (type == GearType.Weapon) {
				pos.y = -53;
			}
			else if (type == GearType.Body) {
				pos.y = -116;
			}

			trans.anchoredPosition = pos;
		}

		public int slotCount
		{
			get { return slots.Length; }
		}

		public GameObject GetSlot(int index)
		{
			// Throws for an index outside 0 to slotCount - 1.
			return slots[index];
		}
	}
}
