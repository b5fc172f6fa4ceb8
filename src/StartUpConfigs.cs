/*
 * Start-up step that starts config loading from its first status update and watches three messages
 * for the outcome. "ConfigsLoaded" completes the step, while "ConfigLoadingDidBegin" and
 * "ConfigError" set a localized line for the loading indicator and put the step in Error. No popup
 * is shown for this step, only that indicator text.
 */
using UnityEngine;
using UnityEngine.UI;

namespace PrivoTro.DragonFire
{
	public class StartUpConfigs : StartUpHelper 
	{
		/// <summary>
		/// Public so StartUpManager.ChangeAssetBundle can clear it and make the next status update
		/// broadcast "StartConfigLoading" again.
		/// </summary>
		public bool canStartConfigLoad = false;
		string errorText = string.Empty;
		public override string GetStepName ()
		{
			return "StartUpConfigs";
		}
		
		public override void StartState()
		{	
			// Both fields are reset because the step can be restarted after ChangeAssetBundle sets
			// it back to Waiting.
			errorText = string.Empty;
			canStartConfigLoad = false;
			base.StartState();
			Messenger.AddListener("ConfigError", OnConfigError);
			Messenger.AddListener("ConfigLoadingDidBegin", OnConfigLoadingDidBegin);
			Messenger.AddListener("ConfigsLoaded", OnConfigsLoaded);
		}

		protected override void ShowErrorPopup ()
		{
		}
		
		public override void UpdateStatus(DragonFireText progressIndicatorText,DragonFireText loadingIndicatorText,Slider progressSlider)
		{
			// The flag makes the "StartConfigLoading" broadcast happen once per run, even though
			// this method is called on every status update.
			if(!canStartConfigLoad)
			{
				Messenger.Broadcast("StartConfigLoading");
				canStartConfigLoad = true;
			}
			
			if(!string.IsNullOrEmpty(errorText))
			{
				loadingIndicatorText.SetActive(true);
				loadingIndicatorText.Text = errorText;
			}
		}
		
		private void OnConfigLoadingDidBegin()
		{
			errorText = LocalizationManager.Instance.GetText("DF_SPLASH_LOADING_CONFIGS_LOAD");
			OnError();
		}

		private void OnConfigError()
		{
			errorText = LocalizationManager.Instance.GetText("DF_SPLASH_LOGIN_ERROR");
			OnError();
		}

		private void OnConfigsLoaded()
		{
			// All three listeners are removed only on success; after an error they stay in place
			// for a later message.
			Messenger.RemoveListener("ConfigLoadingDidBegin", OnConfigLoadingDidBegin);
			Messenger.RemoveListener("ConfigError", OnConfigError);
			Messenger.RemoveListener("ConfigsLoaded", OnConfigsLoaded);
			OnCompleted();
		}
	}
}
