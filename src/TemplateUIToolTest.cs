/*
 * Pushes the inspector's progress value into a progress bar every frame, where the bar clamps it
 * to 0..100, and logs popup close clicks.
 */
using UnityEngine;

namespace PrivoTro.DragonFire 
{
    public class TemplateUIToolTest : MonoBehaviour
    {
        public DragonFireProgressBar progressBar;
        public int progress;

        public void OnpopupCloseButtonClick()
        {
            Debug.Log("OnpopupCloseButtonClick");
        }

        public void Update() {
            if (progressBar != null) {
                progressBar.progress = progress;
            }
        }
    }
}
