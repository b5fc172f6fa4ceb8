/*
 * Keeps the reset button usable only when a saved snapshot exists for the active deck and the
 * active deck differs from it.
 */
using UnityEngine;
using DG.Tweening;

namespace PrivoTro.DragonFire
{
    public class DeckBuilderResetButtonState : DeckBuilderButtonState
    {

        protected override bool IsInteractable()
        {

            if (!DeckBuilder.restoreDecks.ContainsKey(DeckBuilder.activeDeckIndex))
            {
                return false;
            }

            // The snapshot comes from DeckBuilderUI.Start, so the button stays off until the deck
            // has been edited away from its loaded contents.
            return !DeckBuilder.ActiveDeckIsEqual(DeckBuilder.restoreDecks[DeckBuilder.activeDeckIndex]);
        }
    }
}
