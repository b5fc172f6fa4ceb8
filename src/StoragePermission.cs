/*
 * Handles the storage permission flow. If permission is missing, AskIfNotGranted pushes
 * 'StoragePermissionScene' onto the topmost menu state; otherwise it broadcasts
 * 'OnStoragePermission'. OnPermissionReceived maps a status string onto the loaded popup's flag
 * and text. OnResume closes the popup and broadcasts the same message once permission exists.
 */
using UnityEngine;

namespace PrivoTro.DragonFire {
	public class StoragePermission {

		public static void AskIfNotGranted(bool opensettings = false)
		{
			if (!NativeTools.Instance.IsHaveStoragePermission()) {
				StoragePermissionPopup.StoragePermissionConstants data = new StoragePermissionPopup.StoragePermissionConstants ();
				// The opensettings argument becomes the popup's initial never-ask-again flag.
				data.IsNeverAskMeAgainChecked = opensettings;
				MenuManager.instance.GetTopmostState().PushChild("StoragePermissionScene", data, false);
			} else {
				Messenger.Broadcast ("OnStoragePermission");
			}
		}

		public static void OnPermissionReceived(string status)
		{
			StoragePermissionPopup state = MenuManager.instance.GetLoadedMenuState<StoragePermissionPopup>();
			// Fails when no popup is loaded, because the is test returns false for null. In that
			// case the status is ignored.
			if (state is StoragePermissionPopup)
			{
				StoragePermissionPopup popup = state;
				// status must not be null, since calling Equals on null throws. Any other
				// unrecognised status leaves the flag unchanged and only refreshes the text below.
				if (status.Equals ("neveraskmeagain")) {
					popup.IsNeverAskMeAgainChecked = true;
					popup.textMessage.gameObject.SetActive (true);
				} else if (status.Equals ("disabled")) {
					popup.IsNeverAskMeAgainChecked = false;
				} else if (status.Equals ("enabled")) {
					popup.Pop ();
					Messenger.Broadcast ("OnStoragePermission");
				}
				
				// Chooses the text from the flag after it has been updated: the open-settings text
				// when true, the OK text otherwise.
				if (popup.IsNeverAskMeAgainChecked) {
					popup.text.Text = LocalizationManager.Instance.GetText ("DF_ASM_OPENSETTINGS", false);
				} else {
					popup.text.Text = LocalizationManager.Instance.GetText ("DF_BASE_ERROR_OK", false);
				}
			}
		}

		public static void OnResume()
		{
			// Closes only when the popup is the topmost state, so a popup lying beneath another
			// state stays open.
			if (NativeTools.Instance.IsHaveStoragePermission () && MenuManager.instance.GetTopmostState () is StoragePermissionPopup) {
				MenuManager.instance.GetTopmostState ().Pop ();
				Messenger.Broadcast ("OnStoragePermission");
			}
		}

	}
}
