/*
 * Shows a count or an exclamation badge from an ICalloutDataSource, and hides itself when there is
 * nothing to show or the static switch is off.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace PrivoTro.DragonFire
{
	public class Callout : MonoBehaviour, ICalloutView
	{
		/// <summary>
		/// Shared with CardCallout: setting it false hides each view on its next UpdateState.
		/// </summary>
		public static bool calloutsEnabled = true;

		public TextMeshProUGUI text;
		public Image calloutIcon;

		public Sprite calloutDefault;
		public Sprite calloutExclamation;

		public void UpdateState(ICalloutDataSource source)
		{
			if (!calloutsEnabled)
			{
				gameObject.SetActive(false);
				return;
			}


			// A positive count wins over the notification flag, so number 3 with the flag set
			// shows "3" on the default icon.
			if (source.calloutNumber > 0)
			{
				//notification
				calloutIcon.sprite = calloutDefault;
				gameObject.SetActive(true);
				text.text = source.calloutNumber.ToString();
			}
			else if (source.calloutNotification)
			{
				//exclamation
				calloutIcon.sprite = calloutExclamation;
				gameObject.SetActive(true);
				text.text = string.Empty;

			}
			else
			{
				gameObject.SetActive(false);
			}

		}
	}
}
