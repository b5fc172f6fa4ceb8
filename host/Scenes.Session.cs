using PrivoTro.DragonFire;
using UnityEngine;

namespace DragonFireHost
{
	public static partial class Scenes
	{
		private static void RegisterSession()
		{
			EngineHost.RegisterScene("StoragePermissionScene", BuildStoragePermissionScene);
		}

		/// <summary>
		/// Asks for the storage permission the device refused: why, the settings hint when the
		/// device no longer asks, OK (its label set by the popup) and quit.
		/// </summary>
		private static void BuildStoragePermissionScene()
		{
			StoragePermissionPopup popup = Popup<StoragePermissionPopup>("StoragePermissionScene");
			GameObject canvas = popup.gameObject;
			Localized(canvas, "Description", "DF_ASM_DESCRIPTION");
			popup.textMessage = Localized(canvas, "Message", "DF_ASM_MESSAGE");
			popup.text = Child<DragonFireText>(Button(canvas, "OKButton", popup.OnOk).gameObject, "Label");
			Button(canvas, "QuitButton", popup.QuitGame);
		}
	}
}
