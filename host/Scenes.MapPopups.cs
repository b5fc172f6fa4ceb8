using PrivoTro.DragonFire;
using UnityEngine;

namespace DragonFireHost
{
	public static partial class Scenes
	{
		private static void RegisterMapPopups()
		{
			EngineHost.RegisterScene("RatingPopup", BuildRatingPopup);
		}

		/// <summary>
		/// The rating prompt: a question with its three answers (no thanks, ask me later, rate),
		/// laid out as the confirmation popup.
		/// </summary>
		private static void BuildRatingPopup()
		{
			UserConfirmationPopup popup = Popup<UserConfirmationPopup>("RatingPopup");
			popup.gameObject.AddComponent<SoundPlayer>();
			popup.HorizontalLayoutPopup = ConfirmationLayout(popup, "HorizontalLayout");
			popup.VerticalLayoutPopup = ConfirmationLayout(popup, "VerticalLayout");
		}
	}
}
