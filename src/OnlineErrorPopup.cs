/*
 * Error popup whose ShowError writes the title and description texts and then activates the
 * popup's own game object.
 */
using UnityEngine;
using UnityEngine.UI;

namespace PrivoTro.DragonFire
{
    public class OnlineErrorPopup : MonoBehaviour
    {
        public Text titleText;
        public Text descriptionText;

        public void ShowError(string title, string description)
        {
            titleText.text = title;
            descriptionText.text = description;
            gameObject.SetActive(true);
        }
    }
}
