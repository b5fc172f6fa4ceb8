/*
 * Persistent singleton that runs the StartUpHelper components in startUpSteps one at a time, in
 * array order. Each step's "StartUpStateCompleted" broadcast starts the next Waiting step. The UI
 * polls AllStatesCompleted, which also triggers error popups, and UpdateStateStatus, which lets
 * running steps draw progress. ChangeAssetBundle and Reset send steps back to Waiting so they run
 * again.
 */
using UnityEngine;
using UnityEngine.UI;

namespace PrivoTro.DragonFire
{
	public class StartUpManager : SingletonMonoBehaviour<StartUpManager>
	{
		public const string legalTermsAcceptedPrefKey = "IsLegalTermsAccepted";

		private bool allStepsCompleted = false;

		public StartUpHelper[] startUpSteps;

		protected override bool DestroyOnLoad { get { return false; } }

		public bool isMaintenanceOnGoing
		{
			get 
			{
				StartUpHelper.State? state = GetState<StartUpMaintenance>();
				// A maintenance step in Error means a maintenance message was found.
				return state != null && state == StartUpHelper.State.Error;
				
			}

		}

		public bool isDownloadingAssets
		{
			get 
			{
				StartUpHelper.State? state = GetState<StartUpDownload>();
				return state != null && state == StartUpHelper.State.Running;
			}
		}

		public string currentStateStr
		{
			get;
			private set;
		}

		void Start()
		{
			LocalizationManager.Instance.LoadLanguage(LocalizationManager.Instance.SelectedLanaguage);
			Messenger.AddListener("StartUpStateCompleted",StartNextState);
			// Called directly because nothing has completed yet to trigger the first step.
			StartNextState();
		}
		protected override void OnDestroy()
		{
			base.OnDestroy();
			Messenger.RemoveListener("StartUpStateCompleted",StartNextState);

		}

		/// <summary>
		/// Sets every step to Waiting and starts again from the first one.
		/// </summary>
		public void Reset(){
			allStepsCompleted = false;
			for (int i = 0; i < startUpSteps.Length; i++) 
			{
				startUpSteps[i].state = StartUpHelper.State.Waiting;
			}
			StartNextState();
		}

		/// <summary>
		/// Scans in array order, skips Completed steps, starts the first Waiting one and stops; a
		/// Running or Error step stops the scan, so later steps never start before earlier ones
		/// finish.
		/// </summary>
		private void StartNextState()
		{
			for (int i = 0; i < startUpSteps.Length; i++) 
			{
				switch(startUpSteps[i].state){
					case StartUpHelper.State.Waiting:
					case StartUpHelper.State.Completed:
					{
						if( startUpSteps[i].state == StartUpHelper.State.Waiting)
						{
							startUpSteps[i].StartState();
							return;
						}
						break;
					}
					default:
						return;
				}
			}
		}

		public bool AllStatesCompleted()
		{
			// Once every step has been seen as completed, the result is cached and later calls
			// only set the status string.
			if(!allStepsCompleted)
			{
				allStepsCompleted = true;
				for(int i = 0;i < startUpSteps.Length;i++)
				{
					if(startUpSteps[i].state != StartUpHelper.State.Completed)
					{
						// Only the first unfinished step is checked, so at most one error popup is
						// raised per call.
						startUpSteps[i].CheckState();
						currentStateStr = startUpSteps[i].GetStepName() + " - " +  startUpSteps[i].state.ToString();
						allStepsCompleted = false;
						break;
					}
				}
			}
			else
			{
				currentStateStr = "All completed.";
			}
			return allStepsCompleted;
		}

		public void UpdateStateStatus(DragonFireText progressIndicatorText,DragonFireText loadingIndicatorText,Slider progressSlider)
		{
			if(!allStepsCompleted)
			{
				for(int i = 0;i < startUpSteps.Length;i++)
				{
					// Each Running step gets to update the shared indicator texts and slider.
					if(startUpSteps[i].state == StartUpHelper.State.Running)
					{
						startUpSteps[i].UpdateStatus(progressIndicatorText, loadingIndicatorText, progressSlider);
						currentStateStr = startUpSteps[i].GetStepName() +" - " +  startUpSteps[i].state.ToString();
					}
				}
			}
		}

		/// <summary>
		/// Returns the state of the first step of type T, or null when no such step is in the
		/// array.
		/// </summary>
		private StartUpHelper.State? GetState<T>()
		{
			for (int i = 0; i < startUpSteps.Length; i++) 
			{
				if( startUpSteps[i] is T) 
				{
					return startUpSteps[i].state;
				}
			}
			return null;
		}

		public void ChangeAssetBundle()
		{
			StartUpDownload download = gameObject.GetComponent<StartUpDownload>();
			// A Waiting download step has not started yet and will pick up the new bundle when it
			// runs.
			if(download != null && download.state != StartUpHelper.State.Waiting)
			{
				download.ChangeAssetBundle();
			}
			StartUpConfigs configs = gameObject.GetComponent<StartUpConfigs>(); 
			if(configs != null)
			{
				// Config loading is set up to run again so that configs match the new bundle.
				configs.canStartConfigLoad = false;
				configs.state = StartUpHelper.State.Waiting;
			}
		}

		/// <summary>
		/// Pushes "LegalPopup" only when the stored flag is 0 or was never set.
		/// </summary>
		public void ShowLegel()
		{
			if (PlayerPrefs.GetInt(legalTermsAcceptedPrefKey, 0) == 0)
			{
				// show legal popup
				MenuManager.instance.GetTopmostState().PushChild("LegalPopup");
			}
		}
	}
}
