/*
 * Stores a player's collected experience, loads it from a parsed JSON dictionary, and maps any
 * experience amount to a level through the shared player config.
 */
using FullSerializer;

namespace PrivoTro.DragonFire
{
    [System.Serializable]
    public class PlayerExperience
    {
        int _collectedExperience;

        public PlayerExperience()
        {
            collectedExperience = 0;
        }

        public int collectedExperience
        {
            get
            {
                return this._collectedExperience;
            }
            set
            {
                this._collectedExperience = value;
            }
        }

        /// <summary>
        /// Reads the "PlayerExperience" key via JSONUtils with a default of 0, overwriting the
        /// current value.
        /// </summary>
        public void FromJSON( System.Collections.Generic.Dictionary<string, fsData> dict )
        {
            this.collectedExperience = JSONUtils.ParseInt( "PlayerExperience", dict, 0);
        }

        /// <summary>
        /// Static and independent of any instance; it relies on PlayerConfig.experienceConfig being
        /// available when called.
        /// </summary>
        public static int GetLevel(int exp)
        {
            return PlayerConfig.experienceConfig.GetPlayerLevelFromExperience(exp);
        }
    }
}
