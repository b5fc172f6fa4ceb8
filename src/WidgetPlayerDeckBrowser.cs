/*
 * Fills the widget's fixed list of slots from the active deck, one card per slot in order. Slots
 * past the end of the deck are cleared.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace PrivoTro.DragonFire
{
    public class WidgetPlayerDeckBrowser : MonoBehaviour
    {
        public List<WidgetCardSlot> slots;

        public void SetSlot(int index, Card card)
        {
            // Indexes outside the slot list are ignored.
            if (index > -1 && index < slots.Count)
            {
                slots[index].SetCardUI(card, card != null ? card.config : null);
            }
        }

        public void Setup()
        {
            List<Card> list = DeckBuilder.activeDeck;
            for (int index = 0; index < slots.Count; index++)
            {
                // For example, with 8 slots and 5 cards, slots 5 to 7 get null.
                Card card = index >= list.Count ? null : list[index];
                slots[index].SetCardUI(index, card, card != null ? card.config : null);
            }
        }        
    }
}
