/*
 * Player deck button. A click fires the static OnPlayerDeckClicked event. Holding a dragged card
 * over the button for 0.5 s toggles the deck browser between widget and expanded view.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace PrivoTro.DragonFire
{

    public class PlayerDeckTouchHandler : TouchEventsBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        public delegate void PlayerDeckClicked();
        /// <summary>
        /// Starts as an empty delegate, so invoking it works even when nobody has subscribed.
        /// </summary>
        public static PlayerDeckClicked OnPlayerDeckClicked = () => { };

        private PlayerDeckBrowser playerDeckBrowser
        {
            get
            {
                return DeckBuilderUI.instance.playerDeckBrowser;
            }
        }

        // we use custom timer because we have to check does player hover for a while, before we include player choise
        float timer = 0;
        float treshholdWait = 0.5f;
        bool cardEntered = false;

        public override void OnClicked()
        {
            PlayerDeckTouchHandler.OnPlayerDeckClicked();
        }

        void Update()
        {
            if (cardEntered)
            {
                // Counts down from 0.5 s while a dragged card stays over the button.
                timer -= Time.deltaTime;
                if (timer < 0)
                {
                    // While the browser is mid-transition the request is dropped, not retried.
                    // cardEntered is cleared either way, so the pointer has to leave and re-enter.
                    if (!playerDeckBrowser.inTransition)
                    {
                        timer = treshholdWait;
                        playerDeckBrowser.ShowExpandedOrWidgetView(DeckBuilderCardDragHandler.activeDragHandler, playerDeckBrowser.isWidgetActive);
                    }
                    cardEntered = false;
                }
            }
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            // Only hovers during a card drag start the countdown.
            if (DeckBuilderCardDragHandler.isCardBeingDragged)
            {
                cardEntered = true;
                timer = treshholdWait;
            }
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            cardEntered = false;
        }
    }
}
