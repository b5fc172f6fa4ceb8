/*
 * Menu state for the daily shop screen that plays shop ambience, picks music by scene, and
 * controls when it may fade in and go back. Fading in waits until ShopLoaded is called. The back
 * key returns to the main menu only after ActivateBackButton(true).
 */
using UnityEngine;
using UnityEngine.UI;

namespace PrivoTro.DragonFire
{
    public class DailyShopUIMenuState : MenuState
    {
        public DragonFireButton packShopButton;
        bool isBackButtonActive = false;
        bool dailyShopLoaded = false;

        public override void OnActivate(object param) 
        {
            base.OnActivate(param);
            if (packShopButton != null)
            {
                // The pack shop button is visible only when AutoBuilderVersion.EnableCardPackStore
                // is set.
                packShopButton.gameObject.SetActive(AutoBuilderVersion.EnableCardPackStore);
            }
            DragonFireSound.PlaySoundEvent(this, "PlayAmbMenuShop");

        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            DragonFireSound.PlaySoundEvent(this, "StopAmbMenuShop");
        }

        public override void OnBackKeyPressed()
        {
            if (isBackButtonActive)
            {
                DragonFireSound.PlaySoundEvent(this, "Play_SHOP_EXIT");
                LevelLoader.LoadMainMenu();
            }
        }

        public void ActivateBackButton(bool activate)
        {
            isBackButtonActive = activate;
        }

        public override bool ReadyToFadeIn()
        {
            return dailyShopLoaded;
        }

        public void ShopLoaded()
        {
            dailyShopLoaded = true;
        }

        public override void OnFocus(bool focus)
        {
            base.OnFocus(focus);
            if (focus)
            {
                // The same state is also used outside the shop's own scene, where PvP menu music
                // plays instead.
                if (this.gameObject.scene.name == "DailyShopScene")
                {
                    OnDemandSingletonMonoBehaviour<Music>.Instance.SetState("Shop");
                }
                else
                {
                    OnDemandSingletonMonoBehaviour<Music>.Instance.SetState("PvPMenu");
                }
            }
        }
    }
}
