/*
 * Shows one notification setting as a row with a description, a toggle and the notification id it
 * stands for. SetNotificationItemData stores the id first, then fills the text and the toggle
 * state.
 */
using UnityEngine;
using UnityEngine.UI;

namespace PrivoTro.DragonFire
{
	public class NotificationItem : MonoBehaviour
	{
		public DragonFireText notifDescription;
		public Toggle notifToggle;
		public  LocalNotificationManager.NotificationId notificaitonId { get; private set;}
		
		public void SetNotificationItemData(string description ,bool isEnabled, LocalNotificationManager.NotificationId _notificationId)
		{
			notificaitonId = _notificationId;
			if (notifDescription != null) {
				notifDescription.Text = description;
			}
			ToggleNotification(isEnabled);
		}
		
		public void ToggleNotification(bool isEnabled)
		{
			// The toggle is written only when its state differs from the requested one.
			if (notifToggle != null && notifToggle.isOn != isEnabled)
				notifToggle.isOn = isEnabled;
		}
		
		public void OnClick(){
			ToggleNotification (!notifToggle.isOn);
		}
	}
}
