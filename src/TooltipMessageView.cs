/*
 * Shows localized tooltip text for TooltipMessageData and can request that the tooltip be hidden.
 */
using UnityEngine;

namespace PrivoTro.DragonFire
{
	public class TooltipMessageView : TooltipManager.TooltipDataView
	{
		public DragonFireText messageText;

		[System.Serializable]
		public class TooltipMessageData : TooltipManager.TooltipData
		{
			public string tooltipMessageLocalizationKey;
		}

		public override void SetMessageData(TooltipManager.TooltipData data)
		{
			if (data is TooltipMessageData)
			{
				SetMessageData(data as TooltipMessageData);
			}
		}

		public void SetMessageData(TooltipMessageData data)
		{
			// An unknown key shows "Missing: " plus the key instead of empty text.
			string text = !LocalizationManager.Instance.HasText(data.tooltipMessageLocalizationKey) ? "Missing: " + data.tooltipMessageLocalizationKey : LocalizationManager.Instance.GetText(data.tooltipMessageLocalizationKey);
			messageText.Text = text;
		}

		public override bool ValidFor(TooltipManager.TooltipData data)
		{
			return data is TooltipMessageData;
		}

		public void Close()
		{
			// The new data has no tooltip id, and the manager hides the current tooltip whatever
			// its id.
			Messenger<TooltipMessageData>.Broadcast(MessageType.HideTooltip, new TooltipMessageData());
		}
	}
}
