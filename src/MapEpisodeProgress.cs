/*
 * Shows progress text for an episode: completions are summed per level, each capped at maxStage,
 * and shown against the next threshold. It recalculates at Start for the current episode, and
 * again for the target episode on each OnMapNavigateToEpisode message.
 */
using UnityEngine;

namespace PrivoTro.DragonFire
{
    public class MapEpisodeProgress : MonoBehaviour
    {
        // Has to remain in sync with Episodes
        public DragonFireText progressText;
        public int maxStage = 15;
        public int episodeProgress2 = 25;
        public int episodeProgress3 = 50;
        public int episodeProgress4 = 75;

        private void Awake()
        {
            Messenger<int, int>.AddListener("OnMapNavigateToEpisode", OnEpisodeSet);
        }

        private void OnDestroy()
        {
            Messenger<int, int>.RemoveListener("OnMapNavigateToEpisode", OnEpisodeSet);
        }

        private void Start()
        {
            OnEpisodeSet(0, MapManager.Instance.currentEpisodeIndex);
        }
        
        private void OnEpisodeSet(int from, int to)
        {
            int progression = 0;
            int required = 0;

            foreach (var level in Episodes.Instance.levels[to])
            {
                string levelName = level.Value;

                LevelConfig levelConfig = LevelConfigs.GetLevel(levelName);
                if (ClientMetaGame.MetaPlayer.levelData.ContainsKey(levelConfig.IntId))
                {
                    // The cap stops repeated runs of one level from inflating progress; with
                    // maxStage 15, twenty completions count as 15.
                    progression += Mathf.Clamp(ClientMetaGame.MetaPlayer.levelData[levelConfig.IntId].amountLevelCompleted, 0, maxStage);
                }
                
                required += maxStage;
            }

            // With the default thresholds, progress below 25 shows /25, 25 to 49 shows /50, and 50
            // or more shows /75. For example, progression 30 gives 30/50.
            int progressTargetVal = episodeProgress2;
            if(progression >= episodeProgress2)
            {
                progressTargetVal = episodeProgress3;
            }
            if(progression >= episodeProgress3)
            {
                progressTargetVal = episodeProgress4;
            }

            // The text is the localized label, a space, then progression and target, such as the
            // label followed by " 30/50".
            progressText.Text = LocalizationManager.Instance.GetText("DF_PROGRESS", false) + " " + progression + "/" + progressTargetVal;
        }
    }
}
