/*
 * Popup for accepting legal terms. Three buttons open the privacy, terms and licence pages
 * externally. Accepting stores a PlayerPrefs flag, logs an event, plays a sound and closes the
 * popup.
 */
using UnityEngine;

namespace PrivoTro.DragonFire
{
    /// <summary>
    /// Handles the legal popup where users accept EULA and TOS.
    /// </summary>
    public class LegalPopup : Popup
    {
        private const string PrivacyPolicyUrl = "https://legal.example/privacypolicy/";
        private const string TermsOfServiceUrl = "https://legal.example/termsofuse/";
        private const string EULAUrl = "https://legal.example/eula/";

        public void OnPrivacyPolicyClicked()
        {
            Application.OpenURL(PrivacyPolicyUrl);
        }

        public void OnTermsOfServiceClicked()
        {
            Application.OpenURL(TermsOfServiceUrl);
        }

        public void OnEULAClicked()
        {
            Application.OpenURL(EULAUrl);
        }

        public void OnAcceptButtonClick()
        {
            // Stores 1 under the acceptance key.
            PlayerPrefs.SetInt("IsLegalTermsAccepted", 1);
            OnDemandSingletonMonoBehaviour<EventTrackingManager>.Instance.LogCustomEvent("custom.game.legalpopup");
            DragonFireSound.PlaySoundEvent(this, "Play_POPUP_BUTTON");
            Pop();
        }

        /// <summary>
        /// Empty on purpose in effect: back does nothing here, so within this class the accept
        /// button is the only way the popup closes itself.
        /// </summary>
        public override void OnBackKeyPressed()
        {
            
        }

    }
}
