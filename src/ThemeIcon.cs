/*
 * Shows a theme's icon sprite and, when a text component is assigned, the theme name in that
 * theme's colour.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace PrivoTro.DragonFire
{
    public class ThemeIcon : MonoBehaviour
    {
        public Image image;
        public DragonFireText text;

        public void SetTheme(string theme)
        {
            image.sprite = ThemeUtil.GetThemeIcon(theme, true);

            if (text != null)
            {
                text.Text = theme;
                text.Color = ThemeUtil.GetThemeColor(theme);
            }
        }
    }
}
