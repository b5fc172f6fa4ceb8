/*
 * Drives the transition overlay. Its background shows the manager's active transition image, an
 * optional info text arrives through the "TransitionInfoText" message, and a loading object is
 * shown or hidden by transition state.
 */
using UnityEngine;
using UnityEngine.UI;

namespace PrivoTro.DragonFire
{
    public class MenuTransition : MonoBehaviour
    {
        public Image backgroundImage;
        public CanvasGroup canvasGroup;
        public DragonFireText infoText;
        public GameObject loading;

        /// <summary>
        /// Starts with the background set and the info text hidden. It then listens for info text
        /// broadcasts until OnDestroy removes the listener.
        /// </summary>
        public void Awake()
        {
            UpdateSprite();

            SetInfoText(null);

            Messenger<string>.AddListener("TransitionInfoText", SetInfoText);
        }

        public void OnDestroy()
        {
            Messenger<string>.RemoveListener("TransitionInfoText", SetInfoText);
        }

        /// <summary>
        /// Null or empty text hides the text's parent object. Every call also hides the loading
        /// indicator.
        /// </summary>
        void SetInfoText(string text)
        {
            var active = !string.IsNullOrEmpty(text);
            this.infoText.transform.parent.gameObject.SetActive(active);
            this.infoText.Text = text;
            loading.SetActive(false);
        }
		
		/// <summary>
		/// Updates the background sprite based on the TransitionState.
		/// </summary>
		/// <param name="state">TransitionState.Visible to show background image (black if no sprite set), or TransitionState.NoLoading to also show loading animation</param>
        public void UpdateSprite(MenuManager.TransitionState state = MenuManager.TransitionState.Visible)
        {
            if (MenuManager.instance != null)
            {
                this.backgroundImage.enabled = true;

                this.backgroundImage.sprite = MenuManager.instance.activeTransitionImage;
                this.backgroundImage.color = this.backgroundImage.sprite == null ? Color.black : Color.white;
            }
            
            SetInfoText(null);

            loading.SetActive(state == MenuManager.TransitionState.NoLoading);
        }

        /// <summary>
        /// Disables the image and drops its sprite; UpdateSprite enables the image again.
        /// </summary>
        public void RemoveSprite()
        {
            this.backgroundImage.enabled = false;
            this.backgroundImage.sprite = null;
        }
    }
}
