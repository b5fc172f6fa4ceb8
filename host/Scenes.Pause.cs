using PrivoTro.DragonFire;
using UnityEngine;
using UnityEngine.Events;

namespace DragonFireHost
{
	public static partial class Scenes
	{
		private static void RegisterPause()
		{
			EngineHost.RegisterScene("PausePopup", BuildPausePopup);
			EngineHost.RegisterScene("ConfirmationPopup", BuildConfirmationPopup);
		}

		/// <summary>
		/// The pause menu over a battle: resume, retry and exit.
		/// </summary>
		private static void BuildPausePopup()
		{
			PausePopup popup = Popup<PausePopup>("PausePopup");
			GameButton(popup.gameObject, "ResumeButton", popup.OnResumeClick);
			GameButton(popup.gameObject, "RetryButton", popup.OnRetryClick);
			GameButton(popup.gameObject, "ExitButton", popup.OnExitClick);
		}

		/// <summary>
		/// A question with up to three answers, in a horizontal and a vertical layout; each answer
		/// holds a button for each look (positive, neutral, neutral with icon, negative), shown
		/// when the popup picks it.
		/// </summary>
		private static void BuildConfirmationPopup()
		{
			UserConfirmationPopup popup = Popup<UserConfirmationPopup>("ConfirmationPopup");
			popup.gameObject.AddComponent<SoundPlayer>();
			// Both layouts send their answers to the same popup handlers.
			popup.HorizontalLayoutPopup = ConfirmationLayout(popup, "HorizontalLayout");
			popup.VerticalLayoutPopup = ConfirmationLayout(popup, "VerticalLayout");
		}

		private static ConfirmationPopupLayout ConfirmationLayout(UserConfirmationPopup popup, string name)
		{
			ConfirmationPopupLayout layout = Child<ConfirmationPopupLayout>(popup.gameObject, name);
			layout.Title = Child<DragonFireText>(Child(layout.gameObject, "TitleContainer"), "Title");
			layout.Message = Child<DragonFireText>(layout.gameObject, "Message");
			layout.ButtonOne = ConfirmationButton(layout.gameObject, "ButtonOne", popup.OnButtonOneClick);
			layout.ButtonTwo = ConfirmationButton(layout.gameObject, "ButtonTwo", popup.OnButtonTwoClick);
			layout.ButtonThree = ConfirmationButton(layout.gameObject, "ButtonThree", popup.OnButtonThreeClick);
			layout.CloseButton = Button(layout.gameObject, "CloseButton", popup.OnCloseButtonClick);
			layout.LoadingAnimation = Child(layout.gameObject, "LoadingAnimation");
			return layout;
		}

		private static GameObject ConfirmationButton(GameObject layout, string name, UnityAction onClick)
		{
			GameObject go = Child(layout, name);
			DragonfireButtonStates states = go.AddComponent<DragonfireButtonStates>();
			// All four looks share one callback, so an answer does the same thing whichever look
			// is shown.
			states.PositiveButtonState = GameButton(go, "PositiveButton", onClick);
			states.NeutralButtonState = GameButton(go, "NeutralButton", onClick);
			states.NeutralButtonWithIconState = GameButton(go, "NeutralButtonWithIcon", onClick);
			states.NegativeButtonState = GameButton(go, "NegativeButton", onClick);
			// Every look of the answer starts inactive.
			foreach (DragonFireButton state in go.GetComponentsInChildren<DragonFireButton>())
			{
				state.gameObject.SetActive(false);
			}
			return go;
		}
	}
}
