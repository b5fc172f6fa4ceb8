/*
 * Menu state for the loading scene that sets a camera field of view and lets the back key open an
 * exit confirmation popup only between the ASSET_BUNDLES_READY and ConfigLoadingDidBegin messages.
 * Each handler removes its own listener, so each toggles the flag at most once.
 */
namespace PrivoTro.DragonFire
{
    using UnityEngine;

    public class LoadingSceneState : MenuState
    {
        private bool activateBackButton;
        public Camera animationCamera;
        public override void Awake()
        {
            Messenger.AddListener("ASSET_BUNDLES_READY", OnAssetBundlesReady);
            Messenger.AddListener("ConfigLoadingDidBegin", OnConfigLoadingDidBegin);
            // Turns a fixed 106.3 degree horizontal field of view into a value for the current
            // screen aspect ratio, and sets it before base.Awake runs.
            cameraFov = CameraHorizontalFieldOfView.CalculateHorizontalFieldOfView(106.3f, (float)Screen.width / (float)Screen.height);
            base.Awake();
        }

        void OnAssetBundlesReady()
        {
            Messenger.RemoveListener("ASSET_BUNDLES_READY", OnAssetBundlesReady);
            activateBackButton = true;
        }

        void OnConfigLoadingDidBegin()
        {
            Messenger.RemoveListener("ConfigLoadingDidBegin", OnConfigLoadingDidBegin);
            activateBackButton = false;
        }

        public override void OnBackKeyPressed()
        {
            // Outside that window the back key is ignored.
            if (activateBackButton)
            {
                ShowExitConfirmationPopup();
            }
        }


        void OnExitYesClick()
        {
            Application.Quit();
        }
        void ShowExitConfirmationPopup()
        {
            // Button two is the yes choice, which quits the application; button one is no and has
            // no action attached.
            UserConfirmationPopup.Confirmation c = new UserConfirmationPopup.Confirmation();
            c.Message = LocalizationManager.Instance.GetText("DF_EXIT_DESCRIPTION");
            c.ButtonTwoName = LocalizationManager.Instance.GetText("DF_EXIT_YES");
            c.ButtonOneName = LocalizationManager.Instance.GetText("DF_EXIT_NO");
            c.ButtonTwoClickAction = OnExitYesClick;
            MenuManager.instance.GetTopmostState().PushChild("ConfirmationPopup", c);
        }


        public override void OnDestroy()
        {
            Messenger.RemoveListener("ASSET_BUNDLES_READY", OnAssetBundlesReady);
            Messenger.RemoveListener("ConfigLoadingDidBegin", OnConfigLoadingDidBegin);
            base.OnDestroy();
        }
    }
}
