using UnityEngine;
using UnityEngine.UI;

namespace PrivoTro.DragonFire
{
    /// <summary>
    /// Draws the progression bar with the checkboxes.
    /// </summary>
    public class EpisodeProgression : MonoBehaviour
    {
        public Image fillBar;

        /// <summary>
        /// Articulation stops at 0, 0.16, 0.40, 0.60, 0.83 and 1. Therefore six stops for player's current perceived progression.
        /// </summary>
        private float[] steps = new float[] { 0f, 0.16f, 0.4f, 0.6f, 0.83f, 1f };

        public GameObject[] checks;

        void Start()
        {
            // Starts from the current level and counts forward through levels already passed.
            LevelSlot nextLevel = SingletonMonoBehaviour<MapManager>.Instance.currentLevel;

            int checkdLevelsAmount = 1;
            if (nextLevel != null && nextLevel.node != null)
            {
                checkdLevelsAmount = SingletonMonoBehaviour<MapManager>.Instance.episodeHandler.GetLevelIndexInEpisode(nextLevel.node);
            }
            string levelName = nextLevel != null ? nextLevel.levelId : null;
            // Stops at the first unpassed level or when the count reaches the six steps.
            while(!string.IsNullOrEmpty(levelName) && PlayerHasPassed(levelName) && checkdLevelsAmount < steps.Length)
            {
                checkdLevelsAmount++;
                levelName = Episodes.Instance.GetNextLevel(levelName);
            }

            for (int i = 0; i < checks.Length; ++i)
            {
                // With a count of n, the first n - 1 checks are shown.
                checks[i].SetActive(i < checkdLevelsAmount - 1);
            }

            // The count must stay between 1 and the steps length; three passed checks give a fill
            // of 0.6.
            fillBar.fillAmount = steps[checkdLevelsAmount - 1];
        }

        private bool PlayerHasPassed(string levelName)
        {
            return ClientMetaGame.MetaPlayer.GetLevelData(LevelConfigs.GetLevel(levelName).IntId).amountLevelCompleted > 0;
        }
    }
}
