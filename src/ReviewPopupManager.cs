/*
 * Decides whether to offer a rating prompt and records the player's answer in PlayerPrefs. The
 * prompt appears only when the feature flag allows it. It never shows while one is already open
 * (the static isAlreadyShown), after the player has chosen rate or no thanks (the dont-show key),
 * or before the configured frequency has passed since "ask later". With no stored time, it shows
 * only for level "12". Each button handler resets isAlreadyShown; ask later (also the close
 * button) stores the current time.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace PrivoTro.DragonFire
{
    public class ReviewPopupManager : OnDemandSingletonMonoBehaviour<ReviewPopupManager>
    {
        private const string dontShowReviewPopupKey = "DONT_SHOW_REVIEW_POPUP";
        private const string lastShownTime = "LAST_SHOWN_TIME";

        /// <summary>
        /// The store link is built from the app's bundle identifier.
        /// </summary>
        private string AppStoreURL { get { return "market://details?id=" + Application.bundleIdentifier; } }
        /// <summary>
        /// It is static, so it is shared by every caller. It is set when the popup is pushed and
        /// cleared by any button response.
        /// </summary>
        private static bool isAlreadyShown = false;

        public void ShowReviewPopup(string level = "0")
        {
            if (!AutoBuilderVersion.EnableRatingPopup)
                return;

            string lastShownString = PlayerPrefs.GetString(lastShownTime, string.Empty);
            int hoursPassed = 0;

            // hoursPassed stays 0 when no time is stored or the stored text does not parse.
            DateTime lastShownDate;
            if (!string.IsNullOrEmpty(lastShownString) && DateTime.TryParse(lastShownString, out lastShownDate))
                { hoursPassed = (int)DateTime.Now.Subtract(lastShownDate).TotalHours; }

            // ratingPopupFrequency / 3600 is integer division, so 86400 gives 24 hours and 5400
            // gives 1. With a stored time, the prompt is skipped until that many whole hours have
            // passed.
            if ((hoursPassed < OnlineConfiguration.ratingPopupFrequency / 3600 && !string.IsNullOrEmpty(lastShownString)) 
                || isAlreadyShown
                || PlayerPrefs.GetInt(dontShowReviewPopupKey, 0) == 1
                || (string.IsNullOrEmpty(lastShownString) && !level.Equals( "12")))
            {
                return;
            }

            if (PlayerPrefs.HasKey(lastShownString))
                PlayerPrefs.DeleteKey(lastShownString);

            // If there is no menu state, nothing is shown and isAlreadyShown stays false, so a
            // later call can try again.
            MenuState topmostState = MenuManager.instance.GetTopmostState();
            if (topmostState != null)
            {
                // The close button runs the same handler as "not now", so dismissing the popup
                // also starts the waiting period.
                topmostState.PushChild("RatingPopup", new UserConfirmationPopup.Confirmation()
                {
                    Title = LocalizationManager.Instance.GetText("DF_RP_TITLE"),
                    Message = LocalizationManager.Instance.GetText("DF_RP_MSG"),
                    ButtonOneName = LocalizationManager.Instance.GetText("DF_RP_NO"),
                    ButtonOneClickAction = OnNoThanksButtonClicked,
                    ButtonOneType = UserConfirmationPopup.Confirmation.ButtonType.Negative,
                    ButtonTwoName = LocalizationManager.Instance.GetText("DF_RP_NOT_NOW"),
                    ButtonTwoClickAction = OnAskMeLaterButtonClicked,
                    ButtonTwoType = UserConfirmationPopup.Confirmation.ButtonType.Neutral,
                    ButtonThreeName = LocalizationManager.Instance.GetText("DF_RP_RATE"),
                    ButtonThreeType = UserConfirmationPopup.Confirmation.ButtonType.Positive,
                    ButtonThreeClickAction = OnRateButtonClicked,
                    CloseButtonClickAction = OnAskMeLaterButtonClicked
                }, false);
                isAlreadyShown = true;
            }
        }

        /// <summary>
        /// Rating opens the store and permanently suppresses the prompt.
        /// </summary>
        private void OnRateButtonClicked()
        {
            Application.OpenURL(AppStoreURL);
            PlayerPrefs.SetInt(dontShowReviewPopupKey, 1);
            Dictionary<string, object> customEvent = new Dictionary<string, object>();
            customEvent.Add("action", 1);
            OnDemandSingletonMonoBehaviour<EventTrackingManager>.Instance.LogCustomEvent("custom.game.reviewReminder", customEvent);
            isAlreadyShown = false;
        }

        private void OnAskMeLaterButtonClicked()
        {
            Dictionary<string, object> customEvent = new Dictionary<string, object>();
            customEvent.Add("action", 0);
            OnDemandSingletonMonoBehaviour<EventTrackingManager>.Instance.LogCustomEvent("custom.game.reviewReminder", customEvent);

            // The time is written with the current culture's ToString, which the TryParse in
            // ShowReviewPopup reads back.
            PlayerPrefs.SetString(lastShownTime, DateTime.Now.ToString());
            isAlreadyShown = false;
        }

        /// <summary>
        /// Logs the same action value as "ask later", but also sets the permanent dont-show flag.
        /// </summary>
        private void OnNoThanksButtonClicked()
        {
            Dictionary<string, object> customEvent = new Dictionary<string, object>();
            customEvent.Add("action", 0);
            OnDemandSingletonMonoBehaviour<EventTrackingManager>.Instance.LogCustomEvent("custom.game.reviewReminder", customEvent);
            PlayerPrefs.SetInt(dontShowReviewPopupKey, 1);
            isAlreadyShown = false;
        }
    }
}
