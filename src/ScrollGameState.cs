/*
 * Base for battle states driven by ScrollBattleLogic that never report units waiting, plus static
 * helpers that bump the started, won or lost counter of the last played level. Each helper finds
 * the level config by name, then its metadata by integer id, and returns whether it counted.
 */
namespace PrivoTro.DragonFire
{
    public abstract class ScrollGameState : GameState
    {
        protected ScrollGameState(ScrollBattleLogic logic) : base(logic)
        {
        }

        public ScrollBattleLogic Logic
        {
            get
            {
                // The as cast gives null if the base logic is not a ScrollBattleLogic, but the
                // constructor only accepts one.
                return base.Logic as ScrollBattleLogic;
            }
        }

        public override bool UnitsWaiting()
        {
            return false;
        }

        public static bool IncrementLevelStartedCount()
        {
            // An episode index of -1 skips counting, so nothing changes and the caller gets false.
            if(MapManager.lastPlayedLevelNode.episodeIndex != -1)
            {
                LevelConfig config = LevelConfigs.GetLevel(MapManager.lastPlayedLevelName);
                LevelMetaData lmeta = ClientMetaGame.MetaPlayer.GetLevelData(config.IntId);
                lmeta.amountLevelStarted++;
                return true;
            }
            return false;
        }

        public static bool IncrementWinCount(BattleMetaData battleData)
        {
            if(battleData.results.victory && MapManager.lastPlayedLevelNode.episodeIndex != -1)
            {
                LevelConfig config = LevelConfigs.GetLevel(MapManager.lastPlayedLevelName);
                LevelMetaData lmeta = ClientMetaGame.MetaPlayer.GetLevelData(config.IntId);
                lmeta.amountLevelCompleted++;
                return true;
            }
            return false;
        }

        public static bool IncrementLevelDefeatedCount(BattleMetaData battleData)
        {
            // For a counted level, the victory flag decides which of the win and defeat helpers
            // increments.
            if (!battleData.results.victory && MapManager.lastPlayedLevelNode.episodeIndex != -1)
            {
                LevelConfig config = LevelConfigs.GetLevel(MapManager.lastPlayedLevelName);
                LevelMetaData lmeta = ClientMetaGame.MetaPlayer.GetLevelData(config.IntId);
                lmeta.amountLevelLost++;
                return true;
            }
            return false;
        }
    }
}
