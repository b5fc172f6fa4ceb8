/*
 * A sold-out popup that shows a localized title and label and counts down to the next USD currency
 * update. It refreshes the timer once per whole second and hides itself when the countdown reaches
 * zero.
 */
using UnityEngine;

namespace PrivoTro.DragonFire
{
    public class CardPackStoreSoldOutPopup : MonoBehaviour
    {
        public DragonFireText title;
        public DragonFireText availableIn;
        public DragonFireText timer;

        /// <summary>
        /// The last whole second that was processed.
        /// </summary>
        private uint previousTick;

        private CardPackShopManager cardPackShoManager { get { return Store.Instance.cardPackShop; } }


        void Start()
        {
            title.Text = LocalizationManager.Instance.GetText("DF_CPS_SOLD_OUT");
            availableIn.Text = LocalizationManager.Instance.GetText("DF_CPS_NEW_PACKS_IN");
            timer.Text = TimeUtil.TimeStampToStringDHMS(cardPackShoManager.GetSecondsUntilUSDCurrencyUpdate());
        }

        void Update()
        {
            // Fixed time is truncated to whole seconds, so the store is queried only when the
            // second changes; for example, 12.3 and 12.9 both give 12.
            uint currentTick = (uint)Time.fixedTime;
            if (currentTick != previousTick)
            {
                uint timeUntilUpdate = cardPackShoManager.GetSecondsUntilUSDCurrencyUpdate();
                if (timeUntilUpdate == 0)
                {
                    //We are passed the initial time already if we are hiting zero, so disable
                    gameObject.SetActive(false);
                }
                else
                {
                    timer.Text = TimeUtil.TimeStampToStringDHMS(timeUntilUpdate);
                }
                
                previousTick = currentTick;
            }
        }
    }
}
