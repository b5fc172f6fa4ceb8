/*
 * Fills the tutorial banner with localized text and an optional custom height. It plays banner
 * sounds before the banner shows and before it hides. When autoDisableByInput is set, it shows a
 * close button and then a dismiss background once the banner is fully displayed.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace PrivoTro.DragonFire
{
	public class TutorialMessageView : TooltipManager.TooltipDataView
	{
		public DragonFireText messageText;
		public GameObject closeButton;
		public Image dismissBackground;

		[System.Serializable]
		public class TutorialMessageData : TooltipManager.TooltipData
		{
			public string tooltipMessageLocalizationKey;
			public float overrideHeight;
			public bool autoDisableByInput;
		}
		/// <summary>
		/// Kept so that OnDisplay, which receives no data, can check autoDisableByInput.
		/// </summary>
		TutorialMessageData data;

		float defaultHeight;

		public void Awake()
		{
			// Read in Awake, before any override is applied, so it stays the height to go back to.
			defaultHeight = GetComponent<RectTransform>().rect.height;
		}

		public override void SetMessageData(TooltipManager.TooltipData data)
		{
			if (data is TutorialMessageData)
			{
				this.data = data as TutorialMessageData;
				SetMessageData(this.data);

				// Hidden on each new message and turned on only in OnDisplay, so it cannot be used
				// while the banner is still animating in.
				dismissBackground.gameObject.SetActive(false);

				if (this.data.autoDisableByInput)
				{
					closeButton.SetActive(true);
				}
				else
				{
					closeButton.SetActive(false);
				}
			}
		}

		public override void OnPreDisplay()
		{
			base.OnPreDisplay();
			DragonFireSound.PostEvent("Play_TUT_BANNER_APPEAR");
		}
		public override void OnPreHide()
		{
			base.OnPreHide();
			DragonFireSound.PostEvent("Play_TUT_BANNER_DISAPPEAR");
		}

		public override void OnDisplay()
		{
			base.OnDisplay();
			if (data.autoDisableByInput)
			{
				dismissBackground.gameObject.SetActive(true);
			}
		}

		public void SetMessageData(TutorialMessageData data)
		{
			string text = !LocalizationManager.Instance.HasText(data.tooltipMessageLocalizationKey) ? "Missing: " + data.tooltipMessageLocalizationKey : LocalizationManager.Instance.GetText(data.tooltipMessageLocalizationKey);
			messageText.Text = text;

			// An overrideHeight of 0 or less uses the default height, so 0 keeps the prefab height
			// and 220 sets a height of 220.
			GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, data.overrideHeight > 0 ? data.overrideHeight : defaultHeight);
		}

		public override bool ValidFor(TooltipManager.TooltipData data)
		{
			return data is TutorialMessageData;
		}
	}
}
