/*
 * Start-up step meant to block unsupported devices with an alert that has no buttons set.
 * IsDeviceSupported returns true, so the step completes at once.
 */
using UnityEngine;

namespace PrivoTro.DragonFire
{
	public class StartUpSupportedDevice : StartUpHelper 
	{
		public override string GetStepName ()
		{
			return "StartUpSupportedDevice";
		}

		public override void StartState()
		{
			base.StartState();
			if(IsDeviceSupported())
			{
				OnCompleted();
			}
			else 
			{
				OnError();
			}
		}
		
		bool IsDeviceSupported()
		{
			return true;
		}
		
		protected override void ShowErrorPopup()
		{			
			ErrorScenePopup.ErrorConfig errorInfo = new ErrorScenePopup.ErrorConfig();
			errorInfo.type = ErrorScenePopup.ErrorPopupType.Alert;
			errorInfo.closeButton = false;
			errorInfo.title = LocalizationManager.Instance.GetText("DF_BASE_ERROR_ATTENTION_TITLE");
			errorInfo.description = LocalizationManager.Instance.GetText("DF_BASE_DEVICE_NOT_COMPATIBLE");
			UIUtils.ShowErrorPopup (errorInfo);
		}
	}
}
