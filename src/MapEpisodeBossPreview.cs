/*
 * Sets the boss sprite for the current episode's theme once, at Start.
 */
using UnityEngine;
using UnityEngine.UI;

namespace PrivoTro.DragonFire
{
    public class MapEpisodeBossPreview : MonoBehaviour
    {
        public Image bossImage;
        public Sprite[] episodeBosses;

        private void Start()
        {
            UpdateBossPreview();
        }

        private void UpdateBossPreview()
        {
            ThemeUtil.Themes episodeTheme = ThemeUtil.GetThemeFromEpisodeIndex(MapManager.Instance.currentEpisodeIndex);
            // Theme indexes are treated as starting at 1, so theme index 1 selects
            // episodeBosses[0].
            bossImage.sprite = episodeBosses[ThemeUtil.GetThemeIndexFromTag(episodeTheme.ToString()) - 1];
        }
    }
}
