/*
 * Holds scene references to a confirmation popup's title, message, three buttons, close button and
 * loading animation.
 */
using UnityEngine;
using UnityEngine.UI;

namespace PrivoTro.DragonFire
{
	public class ConfirmationPopupLayout : MonoBehaviour
	{
		public DragonFireText Title;
		public DragonFireText Message;
		public GameObject ButtonOne;
		public GameObject ButtonTwo;
		public GameObject ButtonThree;
		public Button CloseButton;
		public GameObject LoadingAnimation;
	}
}
