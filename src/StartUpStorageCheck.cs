/*
 * Start-up step that checks storage permission and then free disk space. Without permission it
 * goes to Error, and its popup step asks for permission; "OnStoragePermission" then starts the
 * space check. The check queues a DiskUsageJob and compares the free and used values from
 * "DiskUsageData" against a threshold. When space is short, a popup with a retry button runs the
 * check again.
 */
using UnityEngine;

namespace PrivoTro.DragonFire
{
	public class StartUpStorageCheck : StartUpHelper 
	{
		/// <summary>
		/// Threshold for builds that do not use server asset bundles; 600 is used when they do.
		/// </summary>
		const float RequiredFreeSpaceOnDeviceFULL = 1000f;
		const float RequiredFreeSpaceOnDeviceDL = 600f;
		private float spaceRequired;
		private bool storagePermissionGranged = true;
		public override string GetStepName ()
		{
			return "StartUpStorageCheck";
		}
		
		public override void StartState()
		{
			base.StartState();
			Messenger<float,float>.AddListener("DiskUsageData",DiskSpaceCheckCompleted);
			Messenger.AddListener("OnStoragePermission",OnStoragePermission);
			if(!NativeTools.Instance.IsHaveStoragePermission())
			{
				// Read by ShowErrorPopup to choose between the permission request and the
				// free-space alert.
				storagePermissionGranged = false;
				OnError();
			}
			else 
			{
				OnStoragePermission();
			}
		}
		
		private void OnStoragePermission()
		{
			storagePermissionGranged = true;
			CheckFreeSpace(null);
			// Removed after the check starts, so a later permission message does not restart the
			// check.
			Messenger.RemoveListener("OnStoragePermission",OnStoragePermission);
		}

		/// <summary>
		/// Also serves as the retry button action, which passes the popup in so it can be closed.
		/// </summary>
		void CheckFreeSpace(ErrorScenePopup popup)
		{
			OnContinue();	
			if(popup != null)
			{
				popup.Pop();
			}
			OnDemandSingletonMonoBehaviour<JobManager>.Instance.QueueJob(new DiskUsageJob());
		}

		void DiskSpaceCheckCompleted( float freeSpace ,float usedSpace)
		{
			float requiredSpace = (!AutoBuilderVersion.UseServerAssetBundles) ? RequiredFreeSpaceOnDeviceFULL : RequiredFreeSpaceOnDeviceDL;
			// Space already used counts toward the threshold: with server bundles and 200 used,
			// 400 more is needed, and 500 free passes.
			spaceRequired = requiredSpace - usedSpace;
			Debug.Log("Free space: " + freeSpace +", used: "+usedSpace+", required: "+spaceRequired);
			if(spaceRequired < freeSpace)
			{
				// The listener stays in place after a failure so that a retry's result still
				// reaches this method.
				Messenger<float,float>.RemoveListener("DiskUsageData",DiskSpaceCheckCompleted);
				OnCompleted();
			}
			else 
			{
				OnError();
			}
		}
		
		protected override void ShowErrorPopup()
		{
			if(!storagePermissionGranged)
			{
				StoragePermission.AskIfNotGranted(false);
			}
			else 
			{
				string errorCode = string.Format(LocalizationManager.Instance.GetText("DF_SPLASH_ERROR_FREESPACE"),spaceRequired);
				ErrorScenePopup.ErrorConfig errorInfo = new ErrorScenePopup.ErrorConfig();
				errorInfo.type = ErrorScenePopup.ErrorPopupType.Alert;
				errorInfo.closeButton = false;
				errorInfo.title = LocalizationManager.Instance.GetText("DF_BASE_ERROR_ATTENTION_TITLE");
				errorInfo.description = errorCode;
				errorInfo.OKButtonName = LocalizationManager.Instance.GetText("DF_SPLASH_RETRY");
				errorInfo.OKButtonClickAction = CheckFreeSpace;
				UIUtils.ShowErrorPopup (errorInfo);
			}
		}
	}
}
