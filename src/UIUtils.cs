using System;
using UnityEngine;

namespace PrivoTro.DragonFire
{
	/// <summary>
	/// Opens the shared error and confirmation popups over the topmost menu state.
	/// </summary>
	public static class UIUtils
	{
		public static CustomYieldInstruction ShowErrorPopup(ErrorScenePopup.ErrorConfig config)
		{
			return PushPopup(BuiltInScenes.ErrorScenePopup, config, false);
		}

		/// <summary>
		/// Replaces the topmost state (normally the error popup already shown) by a new one.
		/// </summary>
		public static CustomYieldInstruction SwitchErrorPopup(ErrorScenePopup.ErrorConfig config)
		{
			return PushPopup(BuiltInScenes.ErrorScenePopup, config, true);
		}

		public static void HideErrorPopup()
		{
			MenuState topmost = MenuManager.instance.GetTopmostState();
			if (topmost is ErrorScenePopup)
			{
				topmost.Pop();
			}
		}

		public static CustomYieldInstruction ShowUserConfirmationPopup(UserConfirmationPopup.Confirmation confirmation)
		{
			return PushPopup(BuiltInScenes.ConfirmationPopup, confirmation, false);
		}

		/// <summary>
		/// Replaces the confirmation popup shown before (normally a processing popup) by a new one,
		/// or, where that popup has already closed, opens the new one over the topmost state.
		/// </summary>
		public static CustomYieldInstruction SwitchUserConfirmationPopup(UserConfirmationPopup.Confirmation confirmation)
		{
			return PushPopup(BuiltInScenes.ConfirmationPopup, confirmation, MenuManager.instance.GetTopmostState() is UserConfirmationPopup);
		}

		/// <summary>
		/// True for screens about as square as an iPad's 4:3, in either orientation.
		/// </summary>
		public static bool ScreenHasIpadAspectRatio()
		{
			float longSide = Mathf.Max(Screen.width, Screen.height);
			float shortSide = Mathf.Min(Screen.width, Screen.height);
			return shortSide > 0f && longSide / shortSide < 1.5f;
		}

		/// <summary>
		/// The returned instruction waits until the popup has loaded and become the topmost state,
		/// or until the menu manager has dropped the push (the same popup was already on top).
		/// </summary>
		private static CustomYieldInstruction PushPopup(string sceneName, object param, bool isSwitch)
		{
			bool loaded = false;
			MenuManager menuManager = MenuManager.instance;
			menuManager.Push(sceneName, menuManager.GetTopmostState(), param, isSwitch, null, state => loaded = true);
			return new WaitUntil(() => loaded || !menuManager.isBusy);
		}
	}
}
