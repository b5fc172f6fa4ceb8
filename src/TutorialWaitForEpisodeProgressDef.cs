/*
 * Holds a tutorial step until a given level of a given episode has been reached, meaning the level
 * before it has been completed at least once. An episode number past the last episode instead
 * waits for the last level of the last episode to be completed.
 */
using System;

namespace PrivoTro.DragonFire
{
  public class TAWaitForEpisodeProgress : TABehaviour<TutorialWaitForEpisodeProgressDef>
  {
  }

  [Serializable]
  public class TutorialWaitForEpisodeProgressDef:TutorialDef, IConstructableFromJsonAuto
  {
    public int episodeReached;
    public int levelInEpisodeReached;

    private bool validated;
    private LevelMetaData previousLevelMetaData;

    protected override void ActivateInstantly()
    {
      var requirement = new DelegateRequirement(CheckLevel);
      exitRequirements.Add(requirement);
    }

    private bool CheckLevel()
    {
      // Once the episode and level are found to exist, this check is not repeated.
      if(!validated)
        validated = Singleton<Episodes>.Instance.levels!=null && Singleton<Episodes>.Instance.levels.Count>0 && Singleton<Episodes>.Instance.levels.ContainsKey(episodeReached) && Singleton<Episodes>.Instance.levels[episodeReached].ContainsKey(levelInEpisodeReached);

      if (validated)
      {
        // The previous level's data is looked up once and kept; later checks only read its
        // completion count.
        if (previousLevelMetaData == null)
        {
          var levelName = Singleton<Episodes>.Instance.levels[episodeReached][levelInEpisodeReached];
          var previousLevelConfigName = Singleton<Episodes>.Instance.GetPreviousLevel(levelName);

          var prevLevelConfig = LevelConfigs.GetLevel(previousLevelConfigName);
          previousLevelMetaData = ClientMetaGame.MetaPlayer.GetLevelData(prevLevelConfig.IntId);
        }

        if (previousLevelMetaData.amountLevelCompleted > 0)
          return true; //we have reached the level!
      }


      else if (Singleton<Episodes>.Instance.levels != null && Singleton<Episodes>.Instance.levels.Count > 0 && episodeReached > Singleton<Episodes>.Instance.levels.Count)
        {
          //this seems like a bad hack... but should work for this tutorial to indicate that you've completed all episodes
          var episodeLevels = Singleton<Episodes>.Instance.levels[Singleton<Episodes>.Instance.levels.Count];
          // For example, with 4 episodes and episodeReached set to 5, this reads the entry keyed 4
          // and then, if it holds 10 levels, the level keyed 10.
          var lastLevelName = episodeLevels[episodeLevels.Count];

          var lastLevelConfig = LevelConfigs.GetLevel(lastLevelName);
          var lastLevelMetaData = ClientMetaGame.MetaPlayer.GetLevelData(lastLevelConfig.IntId);

          if(lastLevelMetaData.amountLevelCompleted >0)
            return true; //we have reached the level!
            

        }

      return false;

    }
  }
}
