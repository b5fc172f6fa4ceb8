/*
 * Controls the card pack store during the tutorial. Show swaps the first card pack for a free
 * tutorial pack that broadcasts TutorialFreePack when clicked, Hide restores it, and ScrollActive
 * enables or disables scrolling. The pack and its real product are kept in static fields, so a
 * Hide step on a different instance can undo an earlier Show.
 */
using System.Collections;

using UnityEngine;
using PrivoTro.DragonFire;
using UnityEngine.UI;
using UnityEngine.EventSystems;


namespace PrivoTro.DragonFire
{
	[System.Serializable]
	public class TutorialDailyShopControlDef : TutorialDef
	{
		public FreePack freePack = FreePack.None;
		public ScrollActive scrollActive = ScrollActive.None;

		public enum FreePack {
			Show,
			Hide,
			None
		}

		public enum ScrollActive {
			Active,
			Inactive,
			None
		}

		/// <summary>
		/// Set by Show and cleared by Hide; Hide restores the pack only when both are non-null.
		/// </summary>
		private static StoreProduct cachedProduct;
		private static CardPackStorePack assignedFreePack;

		protected override void ActivateInstantly()
		{
			CardPackStoreHandler state = MenuManager.instance.GetLoadedMenuState("CardPackStoreScene") as CardPackStoreHandler;
			DisplayFreePack(state);
			SetScrollActive(state);
		}

		private void SetScrollActive(CardPackStoreHandler state)
		{
			ScrollRect scroll = state != null ? state.GetComponentInChildren<ScrollRect>(true) : null;
			if (scroll != null) {
				switch (scrollActive) {
					case ScrollActive.Active:
						scroll.enabled = true;
						break;
					case ScrollActive.Inactive:
						scroll.enabled = false;
						break;
				}
			}
		}

		private void DisplayFreePack(CardPackStoreHandler state) {
			if (freePack != FreePack.None) {
				if(state != null) {
					if(freePack == FreePack.Show) {
						// Runs as a coroutine on the FSM so the pack is swapped only after the
						// store's loading root goes inactive.
						fsm.StartCoroutine(DeferDisplayFreePack(state));
					} else if(freePack == FreePack.Hide) {
						if(cachedProduct != null && assignedFreePack != null) {
							assignedFreePack.Init(cachedProduct);
							cachedProduct = null;
							assignedFreePack = null;
						}
						// Hide re-enables every pack, inactive ones included, and drops the
						// FreePack reference that Show registered.
						SetCardPacksEnabled(state, true);
						if (TutorialReferenceStorage.storage.ContainsKey("FreePack")) {
							TutorialReferenceStorage.storage.Remove("FreePack");
						}
					}
				} else {
					Debug.LogError("Could not find state CardPackStoreScene");
				}
			}

		}

		private IEnumerator DeferDisplayFreePack(CardPackStoreHandler state) {
			// Waits frame by frame while the loading root is active, and gives up if the state is
			// destroyed.
			while(state != null && state.loadingRoot.gameObject.activeInHierarchy) {
				yield return null;
			}
			if(state != null) {
				// Takes the first pack under the rows, saves its real product and reinitializes it
				// with an empty product; clicks on its buttons or on the pack itself then
				// broadcast TutorialFreePack.
				assignedFreePack = state.cardRowsRoot.gameObject.GetComponentInChildren<CardPackStorePack>();
				cachedProduct = assignedFreePack.GetStoreProduct();
				var dummyProduct = new StoreProduct();
				assignedFreePack.Init(dummyProduct);

				Button[] buttons = assignedFreePack.GetComponentsInChildren<Button>();
				foreach(Button b in buttons) {
					b.onClick.AddListener(InvokeFreePack);
				}

				var eventTrigger = assignedFreePack.GetOrAddComponent<EventTrigger>();
				var trigger = new EventTrigger.Entry();
				trigger.eventID = EventTriggerType.PointerClick;
				trigger.callback.AddListener(InvokeFreePack);
				eventTrigger.triggers.Add(trigger);

				var priceComponent = assignedFreePack.GetComponent<ProductPriceComponent>();
				priceComponent.InitFromProduct(new StoreProduct(), string.Empty);
				TutorialReferenceStorage.storage.Add("FreePack", assignedFreePack.gameObject);
				// Disables every pack component, including the free pack.
				SetCardPacksEnabled(state, false);
			}
		}

		private void InvokeFreePack() {
			Messenger.Broadcast("TutorialFreePack");
		}

		/// <summary>
		/// Overload that matches the EventTrigger callback signature.
		/// </summary>
		private void InvokeFreePack(BaseEventData arg0) {
			InvokeFreePack();
		}

		private void SetCardPacksEnabled(CardPackStoreHandler state, bool enabled) {
			foreach(var cardPackStorePack in state.cardRowsRoot.gameObject.GetComponentsInChildren<CardPackStorePack>(true)) {
				cardPackStorePack.enabled = enabled;
			}
		}

	}
}
