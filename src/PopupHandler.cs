/*
 * Turns online connection changes into error popups outside battle. From Start to OnDestroy it
 * listens for "OnlineConnectionStatus". A disconnect shows the localized unable-to-connect error,
 * and a reconnect shows a reconnected alert. If an error popup is already the topmost menu state,
 * its content is switched instead of showing another popup.
 */
namespace PrivoTro.DragonFire
{
	using UnityEngine;

	public class PopupHandler : MonoBehaviour
	{
		private void Start()
		{
			Messenger<bool>.AddListener("OnlineConnectionStatus", this.OnConnectionStatus);
		}

		private void OnDestroy()
		{
			Messenger<bool>.RemoveListener("OnlineConnectionStatus", this.OnConnectionStatus);
		}

		private void OnConnectionStatus(bool connected)
		{
			// During a battle connection changes are ignored entirely, and no popup is shown later
			// for them.
			if (BattleField.isInBattle)
			{
				return;
			}
			ErrorScenePopup.ErrorConfig errorConfig;
			if (!connected)
			{
				errorConfig = ErrorScenePopup.GetConnectionErrorConfig("DF_BASE_ERROR_UNABLE_TO_CONNECT", false, null, null, null);
			}
			else
			{
				errorConfig = new ErrorScenePopup.ErrorConfig
				{
					type = ErrorScenePopup.ErrorPopupType.Alert,
					title = LocalizationManager.Instance.GetText("DF_BASE_ERROR_RECONNECTED_TITLE", false),
					description = LocalizationManager.Instance.GetText("DF_BASE_ERROR_RECONNECTED", false),
					OKButtonName = LocalizationManager.Instance.GetText("DF_BASE_ERROR_CONTINUE", false)
				};
			}
			if (MenuManager.instance.GetTopmostState().sceneName == "ErrorScenePopup")
			{
				UIUtils.SwitchErrorPopup(errorConfig);
			}
			else
			{
				UIUtils.ShowErrorPopup(errorConfig);
			}
		}
	}
}
