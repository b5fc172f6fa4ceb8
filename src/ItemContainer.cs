/*
 * Builds a scrolling list of outfit items for one gear type and acts as a drop target for dragged
 * items. ShowItems clears the container and takes the equippable configs of that type that have a
 * non-empty AssetId. AddItems then lays them out row by row, creating a slot and an item per
 * config and keying each slot by nameKey for GetOutfitItemSlot. The populated flag and gearType
 * let a repeated request for the type already shown return early, and ClearContainer resets the
 * flag so the next ShowItems rebuilds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;

namespace PrivoTro.DragonFire
{
	[RequireComponent(typeof(ScrollRectTool))]
	public class ItemContainer : MonoBehaviour, IDropHandler
	{
		public GearType gearType { get; private set; }

		public GameObject headItemPrefab;
		public GameObject bodyItemPrefab;
		public GameObject weaponItemPrefab;
		
		public GameObject headSlotPrefab;
		public GameObject bodySlotPrefab;
		public GameObject weaponSlotPrefab;
		
		public Transform Container;
		
		public OutfitItemRow itemRowPrefab;
		
		private bool populated;
		/// <summary>
		/// Maps nameKey to slot and is filled by AddItems; a later config with the same nameKey
		/// replaces the earlier entry.
		/// </summary>
		private Dictionary<string, OutfitItemSlot> itemSlots = new Dictionary<string, OutfitItemSlot>();
		
		public void ClearContainer()
		{
			populated = false;
			
			var childCount = Container.childCount;
			for (var i = childCount - 1; i >= 0; i--) {
				Destroy(Container.GetChild(i).gameObject);
			}
		}
		
		// display specified type of gear
		public void ShowItems(GearType type)
		{
			if (populated && gearType == type) {
				return;
			}
			
			this.gearType = type;
			ClearContainer();
			
			var items = from g
				in HeroEquippableItemConfigs.GetEquippableItemConfigs(type)
					where g.AssetId.Length > 0
					select g;
			
			AddItems(items.Cast<GearConfig>());
			
			populated = true;
			
			SingletonMonoBehaviour<OutfitUI>.Instance.tabGroup[(int)type].Select();
			GetComponent<ScrollRectTool>().ScrollToTop(false, ScrollRectTool.Direction.Top);
			
			Messenger<GearType>.Broadcast("OutfitViewSelected", gearType);
		}
		
		public void ShowItems(int type)
		{
			ShowItems((GearType)type);
		}
		
		private void AddItems(IEnumerable<GearConfig> items)
		{
			// Owned items come first, because their key !hasItem is false and false sorts before
			// true; OrderBy is stable, so config order is kept within each group.
			var buyableItems = items.OrderBy(it => !it.hasItem);
			int rowWidth = itemRowPrefab.slotCount;
			OutfitItemRow row = null;
			int index = 0;
			foreach (GearConfig item in buyableItems) {
				// A new row starts at every multiple of the row width; e.g. with 4 slots per row
				// and 10 items, rows are made at indices 0, 4 and 8, and the last row fills slots
				// 0 and 1.
				if ((index % rowWidth) == 0) {
					row = AddRow();
					row.Init(item.slot);
				}
				
				var slotPrefab = GetMatchingSlotPrefab(item.slot);
				var slotObject = Instantiate(slotPrefab);
				var slot = slotObject.GetComponent<OutfitItemSlot>();
				
				slotObject.transform.SetParent(row.GetSlot(index % rowWidth).transform, false);
				itemSlots[item.nameKey] = slot;
				
				var itemPrefab = GetMatchingItemPrefab(item.slot);
				var obj = Instantiate(itemPrefab);
				var itemScript = obj.GetComponent<OutfitItem>();

				var customizationData = ClientMetaGame.MetaPlayer.GetGearCustomizationData(item.nameKey);
				itemScript.Setup(item, customizationData);
				slot.Init(itemScript);

				// Gear the player is wearing stays in the list but is hidden through OutfitItem's
				// enabled flag.
				bool show = !ClientMetaGame.MetaPlayer.ActiveGear.Contains(item);
				slot.SetItemVisible(show);

				++index;
			}
		}

		public OutfitItemSlot GetOutfitItemSlot(string gearItemId)
		{
			OutfitItemSlot slot = null;
			itemSlots.TryGetValue(gearItemId, out slot);
			return slot;
		}

		private OutfitItemRow AddRow()
		{
			var r = Instantiate(itemRowPrefab);
			r.transform.SetParent(Container, false);
			return r.GetComponent<OutfitItemRow>();
		}

		private GameObject GetMatchingItemPrefab(GearType type)
		{
			if (type == GearType.Body) return bodyItemPrefab;
			if (type == GearType.Head) return headItemPrefab;
			return weaponItemPrefab;
		}

		private GameObject GetMatchingSlotPrefab(GearType type)
		{
			if (type == GearType.Body) return bodySlotPrefab;
			if (type == GearType.Head) return headSlotPrefab;
			return weaponSlotPrefab;
		}
		
		public void OnDrop(PointerEventData eventData)
		{
			// Reports the drop with this container as the target, while the item's own end-drag
			// handler reports the same pointer with a null target.
			SingletonMonoBehaviour<OutfitUI>.Instance.HandleEndDrag(eventData.pointerId, this.gameObject);
		}
	}
}
