/*
 * Popup shown when storage permission is missing. The activation parameter says whether the player
 * chose never to be asked again. In that case the button reads as open settings, the extra message
 * shows, and OK opens the app settings. Otherwise OK requests WRITE_EXTERNAL_STORAGE again. The
 * back key quits the game.
 */
using UnityEngine;

namespace PrivoTro.DragonFire
{
    public class StoragePermissionPopup : Popup
    {
        public DragonFireText text;
        public DragonFireText textMessage;

        /// <summary>
        /// Keeps its previous value when the activation parameter is not a
        /// StoragePermissionConstants. With the default false, OK then asks for the permission
        /// again.
        /// </summary>
        public bool IsNeverAskMeAgainChecked = false;

        /// <summary>
        /// Carries the never-ask-again state into OnActivate as the popup parameter.
        /// </summary>
        public class StoragePermissionConstants
        {
            public bool IsNeverAskMeAgainChecked;
        }

        public override void OnActivate(object param)
        {
            base.OnActivate(param);
            if (param is StoragePermissionConstants)
            {
                StoragePermissionConstants storagePermissionConstants = param as StoragePermissionConstants;
                if (storagePermissionConstants.IsNeverAskMeAgainChecked)
                {
                    text.Text = LocalizationManager.Instance.GetText("DF_BASE_ERROR_OPENSETTINGS");
                }
                else
                {
                    text.Text = LocalizationManager.Instance.GetText("DF_BASE_ERROR_OK");
                }

                IsNeverAskMeAgainChecked = storagePermissionConstants.IsNeverAskMeAgainChecked;
                // The extra message is visible only in the never-ask-again case.
                textMessage.SetActive(IsNeverAskMeAgainChecked);
            }
        }

        /// <summary>
        /// Quit the game
        /// </summary>
        public void QuitGame()
        {
            Application.Quit();
        }

        /// <summary>
        /// Ok Button clicked
        /// </summary>
        public void OnOk()
        {
            // Once never-ask-again is set, a new permission request cannot help, so the player is
            // sent to settings instead.
            if (IsNeverAskMeAgainChecked)
            {
                OpenSettings();
            }
            else
            {
                AskForPermssion();
            }
        }

        private void AskForPermssion()
        {
            NativeTools.Instance.AskForPermission("android.permission.WRITE_EXTERNAL_STORAGE");
        }

        private void OpenSettings()
        {
            NativeTools.Instance.AskForSettings(NativeToolsBase.CallBackCodes.STORAGE_PERMISSION_CODE);
        }

        /// <summary>
        /// Back quits the game rather than closing the popup.
        /// </summary>
        public override void OnBackKeyPressed()
        {
            QuitGame();
        }
    }
}
