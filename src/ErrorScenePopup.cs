/*
 * Shows an error popup whose content depends on its config. Static factory methods build an
 * ErrorConfig with localized text. OnActivate passes that config to SetupPopup, which finds the
 * layout entry matching the config's type and walks the popup's object tree, activating only the
 * objects that the config fills. Button clicks run the config's callbacks, or pop the popup when
 * none is set. Debug error text sits in a static field that the factories set outside distribution
 * builds, and the next setup shows it, so the factory has to run before activation.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace PrivoTro.DragonFire
{
	public class ErrorScenePopup : Popup
	{
		public List<ErrorUIComponents> UILayoutComponents;

		// For debug
		public DragonFireText debugErrorComponent;
		public GameObject debugErrorObject;
		/// <summary>
		/// Static so that the factories, which run without an instance, can hand text to the next
		/// popup that is set up; it keeps its last value until a factory overwrites it.
		/// </summary>
		private static string debugErrorText = string.Empty;

		private Action<ErrorScenePopup> CloseButtonClickAction;
		private Action<ErrorScenePopup> OKButtonClickAction;

		/// <summary>
		/// An error popup switches to another of its scene, and a scene is unloaded by its name, so
		/// popping only deactivates it.
		/// </summary>
		public override OnPopAction onPopAction { get { return OnPopAction.Disable; } set { } }

		private ErrorConfig errorConfig;

		public override void OnActivate(object param)
		{
			base.OnActivate(param);

			// A param of another type, or null, leaves the earlier config and callbacks in place,
			// and the appear sound still plays.
			if (param is ErrorConfig)
			{
				SetupPopup(param as ErrorConfig);
			}

			DragonFireSound.PlaySoundEvent(this, "Play_POPUP_APPEAR");
		}

		private void SetupPopup(ErrorConfig config)
		{
			if (config != null)
			{
				errorConfig = config;

				ErrorUIComponents? uicomp = GetUIComponents(config.type);
				// When no layout entry matches the type, the popup logs and pops itself without
				// touching its children.
				if (uicomp == null)
				{
					Debug.LogError("UI Layout: " + config.type + " is not defined!");
					Pop();
					return;
				}

				ErrorUIComponents comp = GetUIComponents(config.type).Value;
				SetupComponents(gameObject, comp, config);
				debugErrorComponent.Text = debugErrorText;
				debugErrorComponent.gameObject.SetActive(true);
				debugErrorObject.SetActive(true);

				CloseButtonClickAction = config.CloseButtonClickAction;
				OKButtonClickAction = config.OKButtonClickAction;
			}
		}

		private ErrorUIComponents? GetUIComponents(ErrorPopupType type)
		{
			foreach (ErrorUIComponents comp in UILayoutComponents)
			{
				if (comp.type == type)
				{
					return comp;
				}
			}

			return null;
		}

		/// <summary>
		/// Returns whether obj or any of its descendants ended up active. A child that matches a
		/// layout slot is activated and its subtree is left untouched. Other children are recursed
		/// into and stay active only if something inside them is visible, so empty containers hide.
		/// Leaves follow IsObjectVisible, and an object named ErrorClickArea counts as active
		/// without being walked. Example: a panel holding a title and a description with
		/// config.description null returns true, so the panel stays shown and only the description
		/// hides.
		/// </summary>
		private bool SetupComponents(GameObject obj, ErrorUIComponents comp, ErrorConfig config)
		{
			if (obj.name == "ErrorClickArea")
			{
				return true;
			}

			bool active = false;
			if (obj.transform.childCount > 0)
			{
				for (int i = 0; i < obj.transform.childCount; i++)
				{
					GameObject child = obj.transform.GetChild(i).gameObject;
					if (IsObjectVisible(child, comp, config))
					{
						child.SetActive(true);
						active = true;
					}
					else
					{
						bool childActive = SetupComponents(child, comp, config);
						if (childActive)
						{
							active = true;
						}

						child.SetActive(childActive);
					}
				}
			}
			else
			{
				bool isVisible = IsObjectVisible(obj, comp, config);
				if (isVisible)
					active = true;

				obj.SetActive(isVisible);
			}

			return active;
		}

		/// <summary>
		/// Checks obj against each layout slot in turn and fills in text as a side effect. A null
		/// title, description or button name hides that slot, the image always shows, and the close
		/// button follows config.closeButton. Any other object, including the background, counts as
		/// not visible.
		/// </summary>
		private bool IsObjectVisible(GameObject obj, ErrorUIComponents comp, ErrorConfig config)
		{
			if (comp.closeButton != null && comp.closeButton == obj)
			{
				return config.closeButton;
			}

			if (comp.title != null && comp.title.gameObject == obj)
			{
				comp.title.Text = config.title;
				comp.title.Color = comp.titleTextColor;
				return config.title != null;
			}

			if (comp.image != null && comp.image == obj)
			{
				return true;
			}

			if (comp.description != null && comp.description.gameObject == obj)
			{
				comp.description.Text = config.description;
				return config.description != null;
			}

			if (comp.button != null && comp.button.gameObject == obj)
			{
				comp.button.text = config.OKButtonName;
				return config.OKButtonName != null;
			}

			return false;
		}

		/// <summary>
		/// With a callback set, the popup is not popped here; without one, the click just pops it.
		/// </summary>
		public void CloseButtonClick()
		{
			if (CloseButtonClickAction != null)
			{
				CloseButtonClickAction(this);
			}
			else
			{
				Pop();
			}
		}

		public void OKButtonClick()
		{
			if (OKButtonClickAction != null)
			{
				OKButtonClickAction(this);
			}
			else
			{
				Pop();
			}
		}

		/// <summary>
		/// Builds an Alert config from localization keys. Without buttonKey, OKButtonName stays
		/// null, which hides the OK button. Debug text is captured only when showDebugError is set
		/// and the build is not a distribution build.
		/// </summary>
		public static ErrorConfig GetAttentionConfig
			(string descriptioKey, bool closeButton = true, string buttonKey = null, Action<ErrorScenePopup> action = null, bool showDebugError = false)
		{
			ErrorConfig config = new ErrorConfig();
			config.type = ErrorPopupType.Alert;
			config.closeButton = closeButton;
			config.title = LocalizationManager.Instance.GetText("DF_BASE_ERROR_ATTENTION_TITLE");
			config.description = LocalizationManager.Instance.GetText(descriptioKey);

			if (!AutoBuilderVersion.IsDistributionBuild)
			{
				if (showDebugError)
				{
					debugErrorText = GetDebugError();
				}
			}

			if (buttonKey != null)
			{
				config.OKButtonName = LocalizationManager.Instance.GetText(buttonKey);
			}

			config.OKButtonClickAction = action;
			return config;
		}

		/// <summary>
		/// Builds a ConnectionError config the same way, but always captures debug text outside
		/// distribution builds and also takes a close callback.
		/// </summary>
		public static ErrorConfig GetConnectionErrorConfig
			(string descriptionKey, bool closeButton = true, string buttonKey = null, Action<ErrorScenePopup> action = null, Action<ErrorScenePopup> closeAction = null)
		{
			ErrorConfig config = new ErrorConfig();
			config.type = ErrorPopupType.ConnectionError;
			config.closeButton = closeButton;
			config.title = LocalizationManager.Instance.GetText("DF_BASE_ERROR_CONNECTION_TITLE");
			config.description = LocalizationManager.Instance.GetText(descriptionKey);

			if (!AutoBuilderVersion.IsDistributionBuild)
			{
				debugErrorText = GetDebugError();
			}

			if (buttonKey != null)
			{
				config.OKButtonName = LocalizationManager.Instance.GetText(buttonKey);
			}

			config.OKButtonClickAction = action;
			config.CloseButtonClickAction = closeAction;
			return config;
		}

		/// <summary>
		/// Formats the last online error as a message and a numeric code, then resets it so it is
		/// not reported again. Returns empty when there is no error.
		/// </summary>
		private static string GetDebugError()
		{
			RDVService.Error error = OnlineErrorMessage.GetLastError();
			if (error != RDVService.Error.NoError)
			{
				string text = string.Format("\n[message: {0} - code {1}]", OnlineErrorMessage.GetLastMessage(), (int)error);
				OnlineErrorMessage.Reset();
				return text;
			}
			return string.Empty;
		}

		/// <summary>
		/// The back key acts as the close button only when the current config shows one; otherwise
		/// it is ignored.
		/// </summary>
		public override void OnBackKeyPressed()
		{
			if (errorConfig != null && errorConfig.closeButton)
			{
				CloseButtonClick();
			}
		}

		public enum ErrorPopupType
		{
			Alert,
			ConnectionError,
			MaintenanceBreak,
		}

		[Serializable]
		public struct ErrorUIComponents
		{
			public ErrorPopupType type;

			public GameObject background;
			public GameObject closeButton;
			public DragonFireText title;
			public Color titleTextColor;
			public GameObject image;
			public DragonFireText description;
			public DragonFireButton button;
		}

		public class ErrorConfig
		{
			public ErrorPopupType type;
			/// <summary>
			/// Defaults to true, so a freshly made config shows the close button unless this is
			/// cleared.
			/// </summary>
			public bool closeButton = true;
			public string title;
			public string description;
			public string OKButtonName;
			public Action<ErrorScenePopup> CloseButtonClickAction;
			public Action<ErrorScenePopup> OKButtonClickAction;
		}
	}
}
