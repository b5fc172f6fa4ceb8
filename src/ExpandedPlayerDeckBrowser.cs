/*
 * Holds the slots of the expanded deck view and fills them, in order, from DeckBuilder.activeDeck.
 * While a card is dragged over an occupied slot, it makes other slots wiggle when their cards
 * share the theme that would be cleared to make room. Those are the cards DeckBuilderUI removes on
 * a theme-limited drop. Leaving a slot or any drop stops all wiggles. The listeners added in Start
 * are removed in OnDestroy.
 */
using System.Collections.Generic;
using UnityEngine;

namespace PrivoTro.DragonFire
{
    /// <summary>
    /// Basically the bottom part of the widget deck browser
    /// </summary>
    public class ExpandedPlayerDeckBrowser : MonoBehaviour
    {
        public List<PlayerDeckCardSlot> slots;

        public ThemeIconContainer iconContainer;

        /// <summary>
        /// Gameobject to toggle on/off together with the actual expanding deck
        /// </summary>
        public GameObject hideObject;

        private void Start()
        {
            Messenger<Card, CardSlot>.AddListener("CardEnteredPlayersDeckSlot", CheckAndSetWiggleAnimation);
            Messenger<Card, CardSlot>.AddListener("CardExitedPlayersDeckSlot", ResetWiggleAnimation);
            CardSlotDropHandler.OnCardDropped += OnCardDropped;
        }

        private void OnDestroy()
        {
            Messenger<Card, CardSlot>.RemoveListener("CardEnteredPlayersDeckSlot", CheckAndSetWiggleAnimation);
            Messenger<Card, CardSlot>.RemoveListener("CardExitedPlayersDeckSlot", ResetWiggleAnimation);
            CardSlotDropHandler.OnCardDropped -= OnCardDropped;
        }

        /// <summary>
        /// With full false only hideObject is toggled, and this object's own active state is left
        /// as is.
        /// </summary>
        public void Show(bool full, bool show)
        {
            if (full) {
                gameObject.SetActive(show);
            }
            hideObject.SetActive(show);
        }

        /// <summary>
        /// Slot i gets activeDeck[i]. Slots past the end of the deck get a null card and config, so
        /// a 3-card deck leaves every slot after the third empty.
        /// </summary>
        public void Setup()
        {
            var cards = DeckBuilder.activeDeck;
            for (int i = 0; i < slots.Count; i++) {
                var card = i >= cards.Count ? null : cards[i];
                slots[i].SetCardUI(i, card, card != null ? card.config : null);
            }
        }

        #region UI Callbacks

        /// <summary>
        /// Does nothing over empty slots. The hovered slot itself is excluded, so only the other
        /// cards of the removable theme wiggle.
        /// </summary>
        public void CheckAndSetWiggleAnimation(Card cardBeingDragged, CardSlot slot)
        {
            if (slot.isEmpty) return;

            bool accepted = DeckBuilder.AcceptsCardOfTheme(cardBeingDragged.config.theme);
            string cardTheme = DeckBuilder.GetThemeToRemove(slot.card);
            if (!accepted && cardTheme != null) {
                for (int i = 0; i < slots.Count; ++i) {
                    if (slot != slots[i] && !slots[i].isEmpty && cardTheme == slots[i].card.config.theme) {
                        slots[i].wiggleController.StartWiggle();
                    }
                }
            }
        }

        /// <summary>
        /// Both arguments are ignored, which lets the drop handler call this with nulls.
        /// </summary>
        public void ResetWiggleAnimation(Card cardBeingDragged, CardSlot slot)
        {
            for (int i = 0; i < slots.Count; ++i) {
                slots[i].wiggleController.StopWiggle();
            }
        }
        #endregion

        private void OnCardDropped(CardSlot cardSlotBeingDropped, CardSlot cardSlotDroppedOn)
        {
            ResetWiggleAnimation(null, null);
        }
    }
}
