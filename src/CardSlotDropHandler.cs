/*
 * Handles a card dropped onto a deck slot. When a drag is in progress, both drag handlers are
 * reset. If the active deck does not yet contain the dragged card, the static OnCardDropped is
 * called with the source slot and the target deck slot, and the adding VFX and insert sound are
 * played. A card already in the deck is ignored after the reset.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using PrivoTro.DragonFire;

namespace PrivoTro.DragonFire
{
    public class CardSlotDropHandler : MonoBehaviour, IDropHandler {
		public delegate void CardDrop (CardSlot cardSlotBeingDropped, CardSlot cardSlotDroppedOn);
		/// <summary>
		/// Starts as an empty lambda, so it can be called with no subscribers and never needs a
		/// null check.
		/// </summary>
		public static CardDrop OnCardDropped = (cardSlotBeingDropped, cardSlotDroppedOn) => { };

        //***
        // on card being dropped INSIDE a deck slot
        //***
        public void OnDrop(PointerEventData eventData) {

            // pointerDrag is the object on which the drag began, which is the source card being
            // moved.
            var draggedCardGO = eventData.pointerDrag; // Card being dragged

            // Drops that arrive while no card drag is active are ignored.
            if (!DeckBuilderCardDragHandler.isCardBeingDragged) 
                return;

            var deckBuilderDeck = DeckBuilder.activeDeck;

            var cardUIBeingDropped = draggedCardGO.GetComponent<DeckBuilderCardDragHandler>();
            var dropHandler = GetComponent<PlayerDeckCardDragHandler>();
            // Both handlers are reset before the deck check, so a rejected drop still clears the
            // drag state.
            cardUIBeingDropped.Reset();
            dropHandler.Reset();

            var descCardSlot = draggedCardGO.GetComponent<CardSlot>();
            var deckCardSlot = gameObject.GetComponent<PlayerDeckCardSlot>();

            // card vs card dropped

            if (!deckBuilderDeck.Contains( cardUIBeingDropped.activeCardUI.Card )) {

                // Subscribers get the source slot and the PlayerDeckCardSlot on this object and
                // decide how the deck changes.
                OnCardDropped(descCardSlot, deckCardSlot);
                dropHandler.ShowAddingVFX();

                DragonFireSound.PlaySoundEvent(this, "Play_DB_CARD_INSERT");
            }
       }
    }
}
