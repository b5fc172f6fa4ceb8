/*
 * Handles drags of cards in the player's deck slots. Starting a drag blanks the slot. A dragged
 * card hovering over a slot highlights the slot's card, or the slot itself when it is empty,
 * broadcasts an enter message and plays a sound. Leaving resets both transforms and broadcasts an
 * exit message.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace PrivoTro.DragonFire
{
    public class PlayerDeckCardDragHandler : DeckBuilderCardDragHandler
    {
        public override void UpdateOriginalCardAfterBeginDrag()
        {
            // The slot is blanked at drag start; nothing restores it at drag end, because the slot
            // is redrawn from the model.
            cardSlot.SetCardUI(null, null);
        }

        public override void UpdateOriginalCardAfterEndDrag()
        {
            // do nothing, cardSlot gets refreshed when model changes
        }

        protected override void OnPointerEnterInternal()
        {
            base.OnPointerEnterInternal();

            if (!cardSlot.isEmpty)
                HoveredOver(cardSlot.cardGO.transform);
            else
                HoveredOver(cardSlot.transform);

            Messenger<Card, CardSlot>.Broadcast("CardEnteredPlayersDeckSlot", activeCardBeingDragged, cardSlot);
            DragonFireSound.PlaySoundEvent(this, "Play_DB_CARD_POP");            
        }

        protected override void OnPointerExitInternal()
        {
            Reset();
            Messenger<Card, CardSlot>.Broadcast("CardExitedPlayersDeckSlot", activeCardBeingDragged, cardSlot);
        }

        public override void Reset()
        {
            base.Reset();
            // Resets both the card and the slot transforms, since entering may have highlighted
            // either one.
            Reset(this.cardSlot.cardGO.transform, false);
            Reset(this.cardSlot.transform, false);
        }
    }
}
