/*
 * Keeps the map's episode header in step with navigation while it is enabled. It listens for the
 * episode-navigation message and shows or hides the previous and next controls from MapManager's
 * navigation checks. It restyles the badge sprite, the number colour and the localized number and
 * title texts from the player's stored star level for the episode on show.
 */
using UnityEngine;
using UnityEngine.UI;

namespace PrivoTro.DragonFire
{
    public class MapEpisodeNavigationControls : MonoBehaviour
    {
        public GameObject previousEpisodeControl;
        public GameObject nextEpisodeControl;

        public DragonFireText currentEpisodeNumberBanner;
        public DragonFireText currentEpisodeTitleBanner;

        public Image currentEpisodeBadgeImage;

        public int episodeStarLevel = 0;

        /// <summary>
        /// Indexed by the episode star level, like episodeBadges, so both arrays need an entry for
        /// every star level the meta data can hold; the first two entries share one colour.
        /// </summary>
        public static Color[] episodeLevelColor = new Color[]{
            ColorTool.ColorFromHex("FFF6F1D4"),
            ColorTool.ColorFromHex("FFF6F1D4"),
            ColorTool.ColorFromHex("FFac7a68"),
            ColorTool.ColorFromHex("FFbfcbcd"),
            ColorTool.ColorFromHex("FFd9a54c")
        };

        public Sprite[] episodeBadges;

        public void OnEnable()
        {
            Messenger<int, int>.AddListener("OnMapNavigateToEpisode", SetCurrentEpisodeControls);

            if (MapManager.Instance != null)
            {
                // The handler does not read its first argument. The call is skipped when
                // MapManager has no instance yet.
                SetCurrentEpisodeControls(1, MapManager.Instance.currentEpisodeIndex);
            }
        }

        public void OnDisable()
        {
            Messenger<int, int>.RemoveListener("OnMapNavigateToEpisode", SetCurrentEpisodeControls);
        }

        private void SetCurrentEpisodeControls(int prevEpisode, int currentEpisode)
        {
            nextEpisodeControl.SetActive(MapManager.Instance.CanNavigateToNextEpisode());
            previousEpisodeControl.SetActive(MapManager.Instance.CanNavigateToPreviousEpisode());

            UpdateEpisodeLevelVisual(currentEpisode);
        }

        private void UpdateEpisodeLevelVisual(int currentEpisode)
        {
            // An episode with no meta data entry shows star level 0.
            episodeStarLevel = ClientMetaGame.MetaPlayer.EpisodeNodeMetaData.ContainsKey(currentEpisode) ? ClientMetaGame.MetaPlayer.EpisodeNodeMetaData[currentEpisode].starLevel : 0;
            Sprite currentEpisodeBadge = episodeBadges[episodeStarLevel];

            currentEpisodeBadgeImage.enabled = currentEpisodeBadge != null; // Display sprite only if exists

            currentEpisodeBadgeImage.sprite = currentEpisodeBadge;

            currentEpisodeNumberBanner.Color = episodeLevelColor[episodeStarLevel];
            currentEpisodeNumberBanner.Text = LocalizationManager.Instance.GetText("DF_EPISODE") + " " + currentEpisode;
            currentEpisodeTitleBanner.Text = LocalizationManager.Instance.GetText("DF_EPISODE_TITLE_" + currentEpisode);
        }
    }
}
