/*
 * Turns an experience config JSON into an ordered list of per-level entries, each holding the
 * experience and stat gains for one level-up, plus optional card upgrade percentages. Level 1 is
 * the start, and list entry i covers the step from level i+1 to i+2, so every query walks the list
 * from the front and sums entries. The constructors parse at once, and all queries read the list
 * built there.
 */
using FullSerializer;
using System.Collections.Generic;
using System.Linq;
using System;

namespace PrivoTro.DragonFire {
  public class ExperienceConfig {
    public enum PlayerRewardAction {
      PlaceSticker,
      StarLevelCard
    }

    /// <summary>
    /// Filled once by FromJSON in JSON array order, and that order alone decides which level each
    /// entry belongs to.
    /// </summary>
    List<PlayerExperienceLevel> playerExperienceLevelRequirements;

    public ExperienceConfig(string json) => FromJSON(fsJsonParser.Parse(json));
    public ExperienceConfig(fsData json) => FromJSON(json);

    public CardCharacterUpgradeValue cardCharacterUpgradeValue { get; private set; }

    /// <summary>
    /// With exp entries 100, 200, 300, level 2 gives 300 - 100 = 200; at or past the top level both
    /// totals equal the full sum, giving 0.
    /// </summary>
    public int GetExperienceNeededToAdvance(int currentLevel) {
      var currentLevelReq = GetTotalExperienceNeededForPlayerLevelUp(currentLevel);
      var nextLevelReq = GetTotalExperienceNeededForPlayerLevelUp(currentLevel + 1);
      return nextLevelReq - currentLevelReq;
    }

    /// <summary>
    /// Gets the player's experience count relative to the start of the current level
    /// </summary>
    public int GetPlayerProgressToNextLevelAmount(int level, int experience) {
      var currentLevelReq = GetTotalExperienceNeededForPlayerLevelUp(level);
      return experience - currentLevelReq;
    }

    /// <summary>
    /// Sums the first level - 1 entries: with 100, 200, 300, level 1 gives 0, level 3 gives 300,
    /// and level 4 and above stop at 600 once the list runs out.
    /// </summary>
    public int GetTotalExperienceNeededForPlayerLevelUp(int level) {
      var total = 0;
      var currentLevel = 1;
      if (level < currentLevel) // Should not happen but account for in case
        return total;

      foreach (var levelReq in playerExperienceLevelRequirements) {
        if (currentLevel == level)
          return total;

        total += levelReq.exp;
        currentLevel++;
      }

      return total;
    }

    /// <summary>
    /// Inverse of the totals: exp 250 passes 100 but not 300, so it gives level 2; exp 600 or more
    /// clears every entry and returns Count + 1.
    /// </summary>
    public int GetPlayerLevelFromExperience(int exp) {
      var currentPlayerLevel = 1;
      var requiredTotalExp = 0;
      foreach (var levelReq in playerExperienceLevelRequirements) {
        requiredTotalExp += levelReq.exp;
        if (exp < requiredTotalExp) {
          return currentPlayerLevel;
        }
        currentPlayerLevel++;
      }
      return playerExperienceLevelRequirements.Count + 1;
    }

    /// <summary>
    /// Same walk as the experience total but summing one stat; a level below 1 never matches, so
    /// the whole list is summed, and an entry without that stat throws KeyNotFoundException.
    /// </summary>
    public int GetTotalPlayerUpgradeAmount(PlayerExperienceLevel.Stat stat, int level) {
      var total = 0;
      var currentLevel = 1;

      foreach (var levelReq in playerExperienceLevelRequirements) {
        if (currentLevel == level)
          return total;

        total += levelReq.stats[stat];
        currentLevel++;
      }
      return total;
    }

    /// <summary>
    /// Entry lvl - 2 is the step that reaches lvl, so level 2 reads index 0; lvl below 2 or above
    /// Count + 1 throws ArgumentOutOfRangeException.
    /// </summary>
    public int GetPlayerHealthLevelUpAmount(int lvl) {
      return playerExperienceLevelRequirements[lvl - 2].stats[PlayerExperienceLevel.Stat.Health];
    }

    public int GetPlayerDamageLevelUpAmount(int lvl) {
      return playerExperienceLevelRequirements[lvl - 2].stats[PlayerExperienceLevel.Stat.Damage];
    }

    /// <summary>
    /// Gets Player's current level progress on scale 0.0 - 1.0 relative to next level
    /// </summary>
    public float GetPlayerProgressToNextLevel(int level, int experience) {
      // At the top level the amount needed is 0, and this early return keeps the division below
      // from running; level 3 with 400 exp gives (400 - 300) / 300.
      if (level > playerExperienceLevelRequirements.Count) return float.NegativeInfinity;

      var currentLevelReq = GetTotalExperienceNeededForPlayerLevelUp(level);
      var nextLevelReq = GetTotalExperienceNeededForPlayerLevelUp(level + 1);
      var expNeededForLevelUp = nextLevelReq - currentLevelReq;
      var progress = experience - currentLevelReq;
      return (float)progress / expNeededForLevelUp;
    }

    void FromJSON(fsData json) {
      var jsonDict = json.AsDictionary;
      // If the card upgrade block is missing, cardCharacterUpgradeValue stays null.
      if (jsonDict.ContainsKey("CardCharacterUpgradeValue")) {
        var data = jsonDict["CardCharacterUpgradeValue"];
        cardCharacterUpgradeValue = new CardCharacterUpgradeValue(data);
      }

      playerExperienceLevelRequirements = new List<PlayerExperienceLevel>();
      var requirements = JSONUtils.ParseArray("PlayerLevelRequirements", jsonDict);

      if (requirements == null) {
        throw new System.Exception("Missing PlayerLevelReq from experience config");
      }

      foreach (var levelReq in requirements) {
        var levelReqConfig = new PlayerExperienceLevel();

        var dict = levelReq.AsDictionary;
        var expReq = JSONUtils.ParseInt("LevelRequirements", dict);

        var stats = JSONUtils.ParseArray("Stats", dict);
        if (stats == null) {
          throw new System.Exception("Missing stats from experience config");
        }
        var statsMap = new Dictionary<PlayerExperienceLevel.Stat, MemInt>();

        // Each Stats element is an object whose keys must match Stat names exactly, since
        // Enum.Parse throws otherwise; a repeated stat keeps the last value read.
        for (int i = 0; i < stats.Count; ++i) {
          var currentStat = stats[i].AsDictionary;
          foreach (var stat in currentStat) {
            statsMap[(PlayerExperienceLevel.Stat)Enum.Parse(typeof(PlayerExperienceLevel.Stat), stat.Key)] = JSONUtils.ParseInt(stat.Key, currentStat);
          }
        }

        levelReqConfig.exp = expReq;
        levelReqConfig.stats = statsMap;
        playerExperienceLevelRequirements.Add(levelReqConfig);
      }
    }

    public class PlayerExperienceLevel {
      public enum Stat {
        Health,
        Damage
      }

      public int exp;
      public Dictionary<Stat, MemInt> stats;
    }

    public class CardCharacterUpgradeValue {
      public CardCharacterUpgradeValue(fsData json) {
        var jsonDict = json.AsDictionary;
        // Config values are whole percentages with a default of 5, so 5 becomes 0.05.
        damagePercentage = JSONUtils.ParseInt("Damage", jsonDict, 5)/100.0f;
        healthPercentage = JSONUtils.ParseInt("Health", jsonDict, 5)/100.0f;
      }
      public MemFloat damagePercentage;
      public MemFloat healthPercentage;
    }
  }
}
