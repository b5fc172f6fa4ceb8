/*
 * Start-up step that completes at once unless DevicesConfig asks for a device warning. In that
 * case it goes to Error, and its popup's continue button lets the player finish the step anyway.
 */
using UnityEngine;

namespace PrivoTro.DragonFire
{
	public class StartUpDeviceExperience : StartUpHelper 
	{
		public override string GetStepName ()
		{
			return "StartUpDeviceExperience";
		}
		
		public override void StartState()
		{
			base.StartState();
			CheckUserDevice();
		}
		
		protected override void ShowErrorPopup()
		{
			UIUtils.ShowErrorPopup(ErrorScenePopup.GetAttentionConfig("DF_BASE_ERROR_GAME_EXPERIENCE",false,"DF_BASE_ERROR_CONTINUE",DevicePopupContinue,false));
		}

		public void CheckUserDevice()
		{
			if(DevicesConfig.ShowDeviceWarning())
			{
				OnError();
			}
			else
			{
				OnCompleted();
			}
		}
		
		/// <summary>
		/// Lets the player go on despite the warning by closing the popup and marking the step
		/// completed.
		/// </summary>
		private void DevicePopupContinue(ErrorScenePopup popup)
		{
			popup.Pop();
			OnCompleted();
		}
	}
}
