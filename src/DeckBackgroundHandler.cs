/*
 * Colours the deck's background and ribbon images by the deck's themes. Start applies the colours
 * once and subscribes to the NewDeckCreated and ActiveDeckModified messages; OnDestroy removes
 * those subscriptions, so the handler is not called after the object is gone. Each update reads
 * the major and minor themes from DeckBuilder and paints every listed image.
 */
using UnityEngine;
using UnityEngine.UI;

namespace PrivoTro.DragonFire
{
    public class DeckBackgroundHandler : MonoBehaviour
    {
        public System.Collections.Generic.List<Image> backgrounds = new System.Collections.Generic.List<Image>();
        public System.Collections.Generic.List<Image> minorTheme = new System.Collections.Generic.List<Image>();

       

        void Start()
        {
            UpdateBackgroundColorAccordingToTheme();
            // Each message reapplies the colours, so adding a deck or editing the active one
            // updates them at once.
            Messenger.AddListener("NewDeckCreated", UpdateBackgroundColorAccordingToTheme);
            Messenger.AddListener("ActiveDeckModified", UpdateBackgroundColorAccordingToTheme);
        }

        void OnDestroy()
        {
            Messenger.RemoveListener("NewDeckCreated", UpdateBackgroundColorAccordingToTheme);
            Messenger.RemoveListener("ActiveDeckModified", UpdateBackgroundColorAccordingToTheme);
        }

        void UpdateBackgroundColorAccordingToTheme()
        {

            string currentTheme = DeckBuilder.GetMajorThemeInDeck();
            // This local variable shadows the minorTheme field, which is why the second loop
            // reaches the image list through this.minorTheme.
            string minorTheme = DeckBuilder.GetMinorThemeInDeck();
            // The major theme drives the background colour and the minor theme the ribbon colour,
            // taken from two different ThemeUtil methods.
            Color backgroundColor = ThemeUtil.GetBackgroundThemeColor(currentTheme);
            Color minorThemeColor = ThemeUtil.GetRibbonThemeColor(minorTheme);

            for (int i = 0; i < backgrounds.Count; i++)
            {
                backgrounds[i].color = backgroundColor;
            }

            for (int i = 0; i < this.minorTheme.Count; i++)
            {
                this.minorTheme[i].color = minorThemeColor;
            }
        }
    }
}
