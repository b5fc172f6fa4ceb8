/*
 * Phone app button that, instead of switching the phone view, plays the select sound and loads the
 * avatar maker scene in later-customization mode.
 */
using PrivoTro.DragonFire;
using UnityEngine;
using UnityEngine.UI;

namespace PrivoTro.DragonFire {
    [RequireComponent(typeof(Button))]
    public class PhoneUIAppAvatarMaker : PhoneUIAppButton {

        protected override void OnClick() {
            DragonFireSound.PlaySoundEvent(this, "Play_OPT_SELECT_ICON");
            // Assigns a fresh instance to the static AvatarMakerMenuState.initializationData, then
            // sets its mode through the local alias before the scene load.
            AvatarMakerMenuState.InitializationData initData = AvatarMakerMenuState.initializationData = new AvatarMakerMenuState.InitializationData();
            initData.mode = AvatarMakerMode.LaterTimeCustomization;
            LevelLoader.LoadScene("AvatarMakerScene", true, false, null);
        }
    }
}
