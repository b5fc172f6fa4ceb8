/*
 * Holds episode progress until the referenced level has been completed at least once. Completion
 * is read from the player's meta data through the level's integer id, which is resolved on
 * activation. Debug builds and cheat-enabled builds can bypass the check with an unlock count
 * stored in PlayerPrefs.
 */
using UnityEngine;

namespace PrivoTro.DragonFire.SinglePlayerEpisodes
{
    public class RequireLevelCompletedNode : EpisodeNode
    {
        public RevealLevelNode level;

        private int levelIntId;

        public override void Activate(EpisodeNode.LaunchMode episodeLaunchMode)
        {
            base.Activate(episodeLaunchMode);

            string levelId = level.levelId;
            LevelConfig levelConfig = LevelConfigs.GetLevel(levelId);
            levelIntId = levelConfig.IntId;
        }

        public override bool IsFinished()
        {
            // Example: with the pref at 12, a required level whose overall number is 11 passes
            // here, but level 12 does not. The overall number comes from this node's episodeIndex
            // plus the level's number within its episode.
            if (Debug.isDebugBuild || AutoBuilderVersion.EnableCheats)
            {
                // Debug: Unlock levels using PlayerPrefs
                int unlockedLevels = PlayerPrefs.GetInt("UNLOCK_ALL_LEVELS", 0);
                string requiredLevelId = level.levelId;
                int requiredLevelIndex = Singleton<Episodes>.Instance.GetLevelNumberForLevelId(requiredLevelId);
                int requiredLevelNumber = Singleton<Episodes>.Instance.GetTotalLevelNumber(episodeIndex, requiredLevelIndex);

                if (unlockedLevels > 0 && requiredLevelNumber < unlockedLevels)
                {
                    return true; // Level is unlocked only if unlockedLevels is greater than 0, and the level is smaller than it
                }
            }

            if (!ClientMetaGame.MetaPlayer.EpisodeNodeMetaData.ContainsKey(episodeIndex))
            {
                return false;
            }

            if(ClientMetaGame.MetaPlayer.GetLevelData(levelIntId).amountLevelCompleted > 0)
            {
                return true;
            }
            
            return false;
        }
    }
}
