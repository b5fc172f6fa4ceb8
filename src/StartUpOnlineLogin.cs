/*
 * Start-up step that waits for the online login result and shows a login message in the loading
 * indicator. "OnlineLoginCompleted" completes the step, and "OnlineLoginFailed" sets an error
 * message and goes to Error. This step shows no popup, and in the editor a failed login is treated
 * as completed.
 */
using UnityEngine;
using UnityEngine.UI;

namespace PrivoTro.DragonFire
{
	public class StartUpOnlineLogin : StartUpHelper 
	{
		/// <summary>
		/// Empty means the indicator is left as it is.
		/// </summary>
		string indicatorText = string.Empty;
		public override string GetStepName ()
		{
			return "StartUpOnlineLogin";
		}
		
		public override void StartState()
		{
			indicatorText = string.Empty;
			base.StartState();
			Messenger.AddListener("OnlineLoginCompleted",OnOnlineLoginCompleted);
			Messenger<VallaraLogin.LoginResult>.AddListener("OnlineLoginFailed",OnOnlineLoginFailed);
			StartLogin();
		}

		protected override void ShowErrorPopup ()
		{
		}
		
		public override void UpdateStatus(DragonFireText progressIndicatorText,DragonFireText loadingIndicatorText,Slider progressSlider)
		{
			if(!string.IsNullOrEmpty(indicatorText))
			{
				loadingIndicatorText.SetActive(true);
				loadingIndicatorText.Text = indicatorText;
			}
		}

		public void StartLogin()
		{
			// The login message is shown only when no login is already stored.
			if(!VallaraLogin.HasLogin())
			{
				indicatorText = LocalizationManager.Instance.GetText("DF_SPLASH_LOGIN");
			}
			LocalizationManager.Instance.LoadLanguage(LocalizationManager.Instance.SelectedLanaguage);
		}

		private void OnOnlineLoginCompleted()
		{
			Messenger.RemoveListener ("OnlineLoginCompleted", OnOnlineLoginCompleted);
			// Both listeners are removed together so that neither result can fire again for this
			// run.
			Messenger<VallaraLogin.LoginResult>.RemoveListener ("OnlineLoginFailed", OnOnlineLoginFailed);
			OnCompleted();
		}

		private void OnOnlineLoginFailed(VallaraLogin.LoginResult result)
		{
			indicatorText = LocalizationManager.Instance.GetText("DF_SPLASH_LOGIN_ERROR");
			Debug.LogError("Login failed");
			OnError();
			
			// In the editor the step completes even though the login failed.
			if (Application.isEditor)
				OnOnlineLoginCompleted();
		}
	}
}
