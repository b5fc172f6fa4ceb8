/*
 * Each time the button is enabled, it is made clickable only while in-game news is on; otherwise
 * it is dimmed to a quarter of full opacity.
 */
using UnityEngine;
using UnityEngine.UI;

namespace PrivoTro.DragonFire
{
    [RequireComponent( typeof( Button ), typeof( CanvasGroup ) )]
    public class PhoneUIAppNews : PhoneUIAppButton
    {
        public CanvasGroup canvasGroup;

        private void OnEnable()
        {
            Init();
        }

        private void Init()
        {
			Button button = GetComponent<Button>();
            button.enabled = InGameNewsManager.EnableInGameNews;
            canvasGroup.alpha = button.enabled ? 1f : 0.25f;
        }
    }
}
