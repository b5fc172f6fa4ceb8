/*
 * Shows a store offer button only while an offer is active, and once per second writes the offer's
 * remaining time to its label. The "UpdateOfferButton" message or an offer's expiry calls
 * CheckOfferButton, which fetches the current offer again and shows or hides the button. Clicking
 * opens the cached offer.
 */
using UnityEngine;
using UnityEngine.UI;

namespace PrivoTro.DragonFire
{
    public class OfferButton : MonoBehaviour
    {
        public DragonFireText offerTimeText;

        private OfferProduct activeOffer;
        private uint previousTick;

        void Awake()
        {
            Messenger.AddListener("UpdateOfferButton", CheckOfferButton);
        }

        void OnDestroy()
        {
            Messenger.RemoveListener("UpdateOfferButton", CheckOfferButton);
        }

        private void FixedUpdate()
        {           
            // Runs only with a cached offer and an active object, and the body runs once per whole
            // second of fixedTime.
            if (activeOffer != null && gameObject.activeInHierarchy)
            {                        
                uint tick = (uint)Time.fixedTime;

                if (tick != previousTick)
                {
                    previousTick = tick;
                    uint timeLeft = activeOffer.GetRemainingTime();

                    if (timeLeft > 0)
                    {
                        uint[] timeArray = TimeUtil.TimeStampToDHMSTable(timeLeft, TimeUtil.RoundTimeTo.Minutes);
                        // When the first table entry is nonzero, entries 0 and 1 fill the DH
                        // format. Otherwise entries 1 and 2 fill the HM format.
                        if (timeArray[0] > 0)
                        {
                            string formatString = LocalizationManager.Instance.GetText("DF_COMMON_TIMER_FORMAT_DH");
                            offerTimeText.Text = string.Format(formatString, timeArray[0], timeArray[1]);
                        }
                        else
                        {
                            string formatString = LocalizationManager.Instance.GetText("DF_COMMON_TIMER_FORMAT_HM");
                            offerTimeText.Text = string.Format(formatString, timeArray[1], timeArray[2]);
                        }
                    }
                    else
                    {
                        offerTimeText.Text = string.Empty;
                    }

                    // An expired offer is dropped and the button is checked again, which hides it
                    // unless the offer manager returns another active offer.
                    if (!activeOffer.IsOfferActive())
                    {
                        activeOffer = null;
                        CheckOfferButton();
                    }
                }
            }
        }

        public void CheckOfferButton()
        {
            // Clearing the cache forces CanShowOfferButton to ask the offer manager again.
            activeOffer = null;
            gameObject.SetActive(CanShowOfferButton());
        }

        private bool CanShowOfferButton()
        {
            if (activeOffer == null)
            {
                activeOffer = Store.Instance.offerManager.GetActiveOffer();

                if (activeOffer == null)
                {
                    return false;
                }
            }

            return activeOffer.IsOfferActive();
        }

        public void DisplayOfferPopup()
        {
            if (activeOffer != null && activeOffer.IsOfferActive()) 
            {
                Store.Instance.offerManager.ShowOffer(activeOffer);
            }
        }
    }
}
