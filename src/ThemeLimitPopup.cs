/*
 * Popup asking the player to confirm a card drop that needs a theme removed. It shows the theme
 * that would be discarded, the dropped card's theme and the deck's remaining theme. Yes or no is
 * reported, with both slots, through the callback carried in its data, and the back key counts as
 * no.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace PrivoTro.DragonFire
{

    public class ThemeLimitPopup : Popup
    {
        public class ThemeLimitData
        {
            public CardSlot cardSlotBeingDropped;
            public CardSlot cardSlotDroppedOn;
            public ConfirmThemeDelegate callback;
        }

        public delegate void ConfirmThemeDelegate(bool confirmed, CardSlot cardSlotBeingDropped, CardSlot cardSlotDroppedOn);

        public const string ThemeLimitDontShowPrefKey = "DontShowThemeLimitPopup";
        public static bool dontShowThemeLimitPopup
        {
            get
            {
                return false;
            }
            set
            {
                PlayerPrefs.SetInt(ThemeLimitDontShowPrefKey, value ? 1 : 0);
            }
        }
        public ThemeIcon discardTheme;
        public ThemeIcon[] selectedThemes;
        public Toggle dontShowToggle;

        ThemeLimitData data;

        /// <summary>
        /// Data of any other type is ignored, and the previous data stays in place.
        /// </summary>
        public override void OnActivate(object data)
        {
            if (data is ThemeLimitData)
            {
                dontShowToggle.isOn = dontShowThemeLimitPopup;
                this.data = data as ThemeLimitData;
                List<string> themes = ThemeUtil.GetUsedThemes(DeckBuilder.activeDeck);
                // The discarded theme comes from the card being replaced and is taken out of the
                // used list, so themes[0] is a kept theme. For example, with the deck using [Fire,
                // Ice] and Ice discarded, Fire is shown next to the new card's theme. At least one
                // theme must remain.
                string discardTheme = DeckBuilder.GetThemeToRemove(this.data.cardSlotDroppedOn.card);
                themes.Remove(discardTheme);
                this.discardTheme.SetTheme(discardTheme);
                selectedThemes[0].SetTheme(this.data.cardSlotBeingDropped.card.config.theme);
                selectedThemes[1].SetTheme(themes[0]);

                OnDemandSingletonMonoBehaviour<EventTrackingManager>.Instance.LogPlayerProgressionEvent(
                    "player.progression.tutorial",
                    "themeLimitWarning",
                    null);
            }
        }

        public void OnNoClick()
        {
            // The callback runs before the popup is popped.
            data.callback(false, data.cardSlotBeingDropped, data.cardSlotDroppedOn);
            Close();
        }

        public void OnYesClick()
        {
            data.callback(true, data.cardSlotBeingDropped, data.cardSlotDroppedOn);
            Close();
        }

        public void OnToggleClick(bool value)
        {
            dontShowThemeLimitPopup = value;
        }

        void Close()
        {
            Pop();
        }

        public override void OnBackKeyPressed()
        {
            OnNoClick();
        }        
    }
}
