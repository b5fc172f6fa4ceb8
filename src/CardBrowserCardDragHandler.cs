/*
 * Controls how the original card in the browser looks during a drag. Once a drag starts, the card
 * is shown as selected; when the drag ends, it stays selected only if the active deck now holds
 * the dragged card.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace PrivoTro.DragonFire {
    public class CardBrowserCardDragHandler : DeckBuilderCardDragHandler {

        #region Class overrides

        public override void UpdateOriginalCardAfterBeginDrag()
        {
            // Always make original card look like it is selected after drag begin

            cardSlot.SetSelectable(true);
        }

        public override void UpdateOriginalCardAfterEndDrag()
        {
            // A drop that failed leaves the card out of the active deck, so the slot is deselected
            // again.
            bool dropped = DeckBuilder.activeDeck.Contains(CardBrowserCardDragHandler.activeCardBeingDragged);

            cardSlot.SetSelectable(dropped);
        }

        #endregion

    }

}
