/*
 * Maps level id strings to positions in levels, keyed by episode number and then by level number
 * within the episode. Id lookups scan every episode's values, and the previous and next helpers
 * step within an episode and cross to the adjacent episode key at its ends. Absent ids resolve to
 * 0 and absent neighbours to an empty string or a -1 pair. Several methods index levels directly,
 * so an unknown episode key throws.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace PrivoTro.DragonFire
{
    public class Episodes : Singleton<Episodes>
    {
        public Dictionary<int, Dictionary<int, string>> levels = new Dictionary<int, Dictionary<int, string>>();

        /// <summary>
        /// The episode key is recovered by a second scan that matches the inner dictionary by
        /// reference; the result is 0 if no episode holds the id.
        /// </summary>
        public int GetEpisodeNumberForLevelId(string levelId)
        {
            foreach (Dictionary<int, string> episode in levels.Values)
            {
                string levelSlot = episode.Values.Filter(x => x == levelId).FirstOrDefault();
                if (levelSlot != null)
                {
                    KeyValuePair<int, Dictionary<int, string>> val = levels.FirstOrDefault(x => x.Value == episode);
                    return val.Key;
                }
            }

            return 0;
        }

        /// <summary>
        /// Returns the level key whose value equals levelId, or 0 when it is absent.
        /// </summary>
        public int GetLevelNumberForLevelId(string levelId)
        {
            foreach (Dictionary<int, string> episode in levels.Values)
            {
                string levelSlot = episode.Values.Filter(x => x == levelId).FirstOrDefault();
                if (levelSlot != null)
                {
                    KeyValuePair<int, string> val = episode.FirstOrDefault(x => x.Value == levelSlot);
                    return val.Key;
                }
            }

            return 0;
        }

        /// <summary>
        /// Keys need not be contiguous; only episodes keyed below episodeIndex count. Example: if
        /// episodes 1 and 2 hold 10 and 12 levels, episode 3 level 4 gives 26.
        /// </summary>
        public int GetTotalLevelNumber(int episodeIndex, int levelNumber)
        {
            int totalLevelNumber = 0;

            foreach (var episodeNumberAndLevelNumbers in levels)
            {
                if (episodeNumberAndLevelNumbers.Key < episodeIndex)
                {
                    totalLevelNumber += episodeNumberAndLevelNumbers.Value.Count; // Full amount of levels in earlier episodes
                }
            }

            totalLevelNumber += levelNumber;

            return totalLevelNumber; // The full amount of levels in early episodes added towards this levelNumber
        }

        public int GetTotalLevelNumber(string levelId)
        {
            return GetTotalLevelNumber(GetEpisodeNumberForLevelId(levelId), GetLevelNumberForLevelId(levelId));
        }

        public int GetTotalLevelAmountInEpisode(int episodeIndex)
        {
            Dictionary<int, string> episode;
            if (levels.TryGetValue(episodeIndex, out episode))
            {
                return episode.Count;
            }
            return -1;
        }

        /// <summary>
        /// At an episode's first enumerated entry it returns the last entry of the episode key one
        /// lower, or an empty string; elsewhere it reads level key levelNumber - 1, so level 3
        /// returns levels[e][2].
        /// </summary>
        public string GetPreviousLevel(string levelId)
        {
            int episodeIndex = GetEpisodeNumberForLevelId(levelId);
            int levelNumber = GetLevelNumberForLevelId(levelId);

            if (levelId == levels[episodeIndex].First().Value)
            {
                if (levels.ContainsKey(episodeIndex - 1))
                {
                    return levels[episodeIndex - 1].Last().Value;
                }
            }
            else
            {
                return levels[episodeIndex][levelNumber - 1];
            }
            return string.Empty;
        }

        /// <summary>
        /// Mirror of GetPreviousLevel, stepping to the first entry of the next episode key or to
        /// level key levelNumber + 1.
        /// </summary>
        public string GetNextLevel(string levelId)
        {
            int episodeIndex = GetEpisodeNumberForLevelId(levelId);
            int levelNumber = GetLevelNumberForLevelId(levelId);

            if (levelId == levels[episodeIndex].Last().Value)
            {
                if (levels.ContainsKey(episodeIndex + 1))
                {
                    return levels[episodeIndex + 1].First().Value;
                }
            }
            else
            {
                return levels[episodeIndex][levelNumber + 1];
            }
            return string.Empty;
        }

        /// <summary>
        /// Uses the episode's level count as its last level key, so levels must be numbered 1 to
        /// Count: 8 levels reads key 8, otherwise it returns an empty string.
        /// </summary>
        public string GetLastLevelInEpisode(int episodeIndex)
        {
            string levelInEpisode = string.Empty;
            int levelInEpisodeIndex = GetTotalLevelAmountInEpisode(episodeIndex);
            if (levels[episodeIndex].TryGetValue(levelInEpisodeIndex, out levelInEpisode))
            {
                return levelInEpisode;
            }
            return levelInEpisode;
        }

        /// <summary>
        /// A false result leaves both outs at -1.
        /// </summary>
        public bool GetNextEpisodeAndLevel(int currentEpisode, int currentLevel, out int nextEpisode, out int nextLevel)
        {
            var value = GetEpisodeAndLevel(currentEpisode, currentLevel, false);
            nextEpisode = value[0];
            nextLevel = value[1];
            return nextEpisode != -1 && nextLevel != -1;
        }

        public bool GetPreviousEpisodeAndLevel(int currentEpisode, int currentLevel, out int nextEpisode, out int nextLevel)
        {
            var value = GetEpisodeAndLevel(currentEpisode, currentLevel, true);
            nextEpisode = value[0];
            nextLevel = value[1];
            return nextEpisode != -1 && nextLevel != -1;
        }

        /// <summary>
        /// Returns {episode, level} for the neighbour, or {-1, -1}.
        /// </summary>
        private int[] GetEpisodeAndLevel(int episode, int level, bool previous)
        {
            var nextLevel = !previous ? level + 1 : level - 1;
            if (levels[episode].ContainsKey(nextLevel)) // If the next level in this episode exists
            {
                return new int[2]{ episode, nextLevel };
            }
            else
            {
                int nextEpisode = -1;
                // Stepping back from level 1 lands on the previous episode's count as its last
                // level, so episode 3 level 1, with 7 levels in episode 2, gives {2, 7}.
                if (nextLevel <= 0) // If the next level is before the first level of this episode
                {
                    nextEpisode = episode - 1;
                    nextLevel = GetTotalLevelAmountInEpisode(nextEpisode);
                    if (nextLevel != -1 && levels.ContainsKey(nextEpisode) && levels[nextEpisode].ContainsKey(nextLevel)) // If the last level on the previous episode exists
                    {
                        return new int[2] { nextEpisode, nextLevel };
                    }
                }
                else if (nextLevel > GetTotalLevelAmountInEpisode(episode)) // If the next level is on another episode
                {
                    // Going past the count moves to level 1 of the next episode key.
                    nextEpisode = episode + 1;
                    nextLevel = 1;
                    if (levels.ContainsKey(nextEpisode) && levels[nextEpisode].ContainsKey(nextLevel)) // If the next level is on another episode
                    {
                        return new int[2] { nextEpisode, nextLevel };
                    }
                }
            }

            // Reached when neither neighbour exists, or when a key between 1 and the count is
            // missing from the episode.
            return new int[2] { -1, -1 };
        }
    }
}
