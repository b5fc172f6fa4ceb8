using System.Collections.Generic;
using PrivoTro.DragonFire;
using UnityEngine;
using UnityEngine.UI;

namespace DragonFireHost
{
	public static partial class Scenes
	{
		/// <summary>
		/// The popup's id is the same name its canvas is created with. Every popup built here sets
		/// parentStatesVisible.
		/// </summary>
		private static T Popup<T>(string name) where T : MenuState
		{
			GameObject canvas = Canvas(name);
			T state = canvas.AddComponent<T>();
			state.id = name;
			state.parentStatesVisible = true;
			return state;
		}

		private static void BuildLegalPopup()
		{
			LegalPopup popup = Popup<LegalPopup>("LegalPopup");
			GameButton(popup.gameObject, "PrivacyPolicyButton", popup.OnPrivacyPolicyClicked);
			GameButton(popup.gameObject, "TermsOfServiceButton", popup.OnTermsOfServiceClicked);
			GameButton(popup.gameObject, "EULAButton", popup.OnEULAClicked);
			GameButton(popup.gameObject, "AcceptButton", popup.OnAcceptButtonClick);
		}

		private static void BuildErrorScenePopup()
		{
			ErrorScenePopup popup = Popup<ErrorScenePopup>("ErrorScenePopup");
			popup.UILayoutComponents = new List<ErrorScenePopup.ErrorUIComponents>();
			// One layout per error type, each found by name. For example, Alert looks for
			// "AlertLayout" and MaintenanceBreak for "MaintenanceBreakLayout". Every layout's
			// close and OK buttons go to the same two handlers.
			foreach (ErrorScenePopup.ErrorPopupType type in new[] { ErrorScenePopup.ErrorPopupType.Alert, ErrorScenePopup.ErrorPopupType.ConnectionError, ErrorScenePopup.ErrorPopupType.MaintenanceBreak })
			{
				GameObject layout = Child(popup.gameObject, type + "Layout");
				popup.UILayoutComponents.Add(new ErrorScenePopup.ErrorUIComponents
				{
					type = type,
					background = Child<Image>(layout, "Background").gameObject,
					closeButton = Button(layout, "CloseButton", popup.CloseButtonClick).gameObject,
					title = Child<DragonFireText>(layout, "Title"),
					titleTextColor = Color.white,
					image = Child<Image>(layout, "Image").gameObject,
					description = Child<DragonFireText>(layout, "Description"),
					button = GameButton(layout, "OKButton", popup.OKButtonClick),
				});
			}
			// The debug text sits beside the three layouts, not inside any of them.
			GameObject debug = Child(popup.gameObject, "DebugError");
			popup.debugErrorObject = debug;
			popup.debugErrorComponent = Child<DragonFireText>(debug, "DebugErrorText");
		}
	}
}
