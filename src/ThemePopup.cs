/*
 * A menu state that shows MenuManager's active transition image when activated. It plays the sound
 * for the active theme on the Music singleton's object and does not read its param argument.
 * Pressing back does nothing while it is shown.
 */
using UnityEngine;
using UnityEngine.UI;

namespace PrivoTro.DragonFire
{
    public class ThemePopup : MenuState
    {
        public Image image;

        public class ThemePopupInitData
        {
            public ThemeUtil.Themes theme;
        }

        public override void OnActivate(object param)
        {
            image.sprite = MenuManager.instance.activeTransitionImage;

            string audioName = null;
            switch (MenuManager.instance.activeTheme)
            {
                case ThemeUtil.Themes.Adv:
                    audioName = "Adventure";
                    break;
                case ThemeUtil.Themes.Fan:
                    audioName = "Fantasy";
                    break;
                case ThemeUtil.Themes.Mys:
                    audioName = "Mystical";
                    break;
                case ThemeUtil.Themes.Sci:
                    audioName = "Scifi";
                    break;
            }
            // A theme with no case leaves audioName null, so no sound plays.
            if (!string.IsNullOrEmpty(audioName))
            {
                DragonFireSound.Trigger(audioName, OnDemandSingletonMonoBehaviour<Music>.Instance.gameObject);
            }
        }

        public override void OnBackKeyPressed()
        {
            
        }
    }
}
