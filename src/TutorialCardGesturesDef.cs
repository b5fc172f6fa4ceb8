/*
 * Turns card drag and long-press gestures off and on by swapping the static
 * Gestures<IngameCardDrag> callbacks for a no-op delegate and keeping the originals in static
 * dictionaries. The flags and stores are static and shared by every instance, so one step can
 * disable a gesture and a later step or Reset can turn it back on. ActivateInstantly acts only
 * when the wanted state differs from the current flag.
 */
using System.Collections.Generic;
using PrivoTro.DragonFire;

namespace PrivoTro.DragonFire
{
	[System.Serializable]
	public partial class TutorialCardGesturesDef : TutorialDef
	{
		public bool enableDrag = true;
		public bool enableHold = true;

		/// <summary>
		/// No-op handler that replaces the real callbacks, so invoking them while gestures are off
		/// does nothing.
		/// </summary>
		private readonly Gestures<IngameCardDrag>.GestureDelegate emptyDelegate = (IngameCardDrag card) => { };

		/// <summary>
		/// Originals saved at disable time and keyed by gesture; being static, they can be restored
		/// from any instance.
		/// </summary>
		private static Dictionary<dragGestures, Gestures<IngameCardDrag>.GestureDelegate> storedDragDelegates
			= new Dictionary<dragGestures, Gestures<IngameCardDrag>.GestureDelegate>();
		
		private static Dictionary<holdGestures, Gestures<IngameCardDrag>.GestureDelegate> storedHoldDelegates
			= new Dictionary<holdGestures, Gestures<IngameCardDrag>.GestureDelegate>();

		public static bool dragCurrentlyEnabled = true;
		public static bool holdCurrentlyEnabled = true;

		private enum dragGestures {
			dragStart = 0,
			dragEnd,
			leaveHand,
			reEnterHand,
			releaseOnField
		}

		private enum holdGestures {
			longPressStart = 0,
			longPressEnd,
		}

	    /// <summary>
	    /// Reset turns both gesture groups back on if an earlier step left them disabled.
	    /// </summary>
	    public override void Reset() {
			base.Reset();
			if (!holdCurrentlyEnabled)
				EnableHold();

			if (!dragCurrentlyEnabled)
				EnableDrag();
		}

		protected override void ActivateInstantly()
		{
			if (enableDrag && !dragCurrentlyEnabled)
				EnableDrag();
			else if (!enableDrag && dragCurrentlyEnabled)
				DisableDrag();

			if (enableHold && !holdCurrentlyEnabled) 
				EnableHold();
			else if (!enableHold && holdCurrentlyEnabled) 
				DisableHold();
		}

		private void DisableHold() {
			// A non-empty store means the originals are already saved; capturing again would store
			// the no-op delegates over them, so nothing happens.
			if (storedHoldDelegates.Count == 0) {
				storedHoldDelegates[holdGestures.longPressStart] = Gestures<IngameCardDrag>.LongPressStartCallbacks;
				storedHoldDelegates[holdGestures.longPressEnd] = Gestures<IngameCardDrag>.LongPressEndCallbacks;
				Gestures<IngameCardDrag>.LongPressStartCallbacks = emptyDelegate;
				Gestures<IngameCardDrag>.LongPressEndCallbacks = emptyDelegate;			
				holdCurrentlyEnabled = false;
			}
		}

		private void DisableDrag() {
			if (storedDragDelegates.Count == 0) {
				storedDragDelegates[dragGestures.dragStart] = Gestures<IngameCardDrag>.DragStartCallbacks;
				storedDragDelegates[dragGestures.dragEnd] = Gestures<IngameCardDrag>.DragEndCallbacks;
				storedDragDelegates[dragGestures.leaveHand] = Gestures<IngameCardDrag>.LeaveHandCallbacks;
				storedDragDelegates[dragGestures.reEnterHand] = Gestures<IngameCardDrag>.ReEnterHandCallbacks;
				storedDragDelegates[dragGestures.releaseOnField] = Gestures<IngameCardDrag>.ReleaseOnFieldCallbacks;
				Gestures<IngameCardDrag>.DragStartCallbacks = emptyDelegate;
				Gestures<IngameCardDrag>.DragEndCallbacks = emptyDelegate;
				Gestures<IngameCardDrag>.LeaveHandCallbacks = emptyDelegate;
				Gestures<IngameCardDrag>.ReEnterHandCallbacks = emptyDelegate;
				Gestures<IngameCardDrag>.ReleaseOnFieldCallbacks = emptyDelegate;
				dragCurrentlyEnabled = false;
			}
		}

		/// <summary>
		/// Ends the long press on each hand card whose config Id matches the card shown in the
		/// popup stored under CardPopup; does nothing when the popup holds no card.
		/// </summary>
		private void CancelOngoingHold() {
			HandDeck cachedHandDeck = MenuManager.instance.GetLoadedMenuState<BattleMenuState>().handDeck;
			IngameCardDrag[] cachedIngameCardDrags = cachedHandDeck.GetComponentsInChildren<IngameCardDrag>();

			Card cardPopupUI = TutorialReferenceStorage.storage["CardPopup"].GetComponentInChildren<CardUI>().Card;
			
			if (cardPopupUI != null) {
				foreach (IngameCardDrag cachedIngameCardDrag in cachedIngameCardDrags) {
					if (cachedIngameCardDrag.metaCard.config.Id == cardPopupUI.config.Id) {
						Gestures<IngameCardDrag>.LongPressEndCallbacks(cachedIngameCardDrag);
					}
				}
			}
		}

		private const string errorMessage = "Volatile use of Tutorial gesture override: Gesture handlers were added during phase when gestures were disabled.";
	}
}
