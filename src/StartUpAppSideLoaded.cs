/*
 * Start-up step that blocks a distribution build of the "Full" game when the platform does not
 * report it as licensed. On failure it shows an alert with no close button, and its OK button
 * quits the application. In every other case the step completes at once.
 */
using UnityEngine;

namespace PrivoTro.DragonFire
{
	public class StartUpAppSideLoaded : StartUpHelper 
	{
		public override string GetStepName ()
		{
			return "StartUpAppSideLoaded";
		}

		public override void StartState()
		{
			base.StartState();
			if(IsAppInstalledFromStore())
			{
				OnCompleted();
			}
			else 
			{
				OnError();
			}
		}
		
		bool IsAppInstalledFromStore()
		{
			// Fails only when all three conditions hold; development builds and non-"Full"
			// versions always pass.
			if (AutoBuilderVersion.IsDistributionBuild && AutoBuilderVersion.GameVersion == "Full" && !NativeTools.Instance.IsGameLicensed())
			{
				return false;
			}
			return true;
		}
		
		protected override void ShowErrorPopup()
		{			
			Debug.Log("Show Error Popup");
			ErrorScenePopup.ErrorConfig errorInfo = new ErrorScenePopup.ErrorConfig();
			errorInfo.type = ErrorScenePopup.ErrorPopupType.Alert;
			errorInfo.closeButton = false;
			errorInfo.title = LocalizationManager.Instance.GetText("DF_DOWNLOAD_APK_FROM_STORE");
			errorInfo.description = LocalizationManager.Instance.GetText("DF_APK_SIDELOADED_DESCRIPTION");
			errorInfo.OKButtonName = LocalizationManager.Instance.GetText("DF_SPLASH_OK");
			errorInfo.OKButtonClickAction = CloseApplication;
			UIUtils.ShowErrorPopup (errorInfo);
		}

		/// <summary>
		/// The popup may be null, so it is popped only when one is given; the application quits
		/// either way.
		/// </summary>
		void CloseApplication(ErrorScenePopup popup)
		{
			if(popup != null)
			{
				popup.Pop();
			}
			Application.Quit();
		}
	}
}
