using UnityEngine;

namespace PrivoTro.DragonFire
{
    /// <summary>
    /// Shows a countdown given in whole seconds as "hh:mm:ss" in the DragonFireText of its
    /// object. Its owner passes the remaining time whenever it changes.
    /// </summary>
    [RequireComponent(typeof(DragonFireText))]
    public class TextTimer : MonoBehaviour
    {
        private DragonFireText timerText;

        public void Update(uint seconds)
        {
            if (timerText == null)
            {
                timerText = GetComponent<DragonFireText>();
            }
            timerText.Text = TimeUtil.TimeStampToString(seconds);
        }
    }
}
