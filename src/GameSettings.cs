/*
 * Holds the mode, the level and both players for a battle, filled either by the constructor or
 * from JSON.
 */
namespace PrivoTro.DragonFire {
    public class GameSettings {
        public GameMode Mode { get; set; }
        public string Level { get; private set; }
        public MetaPlayer PlayerA { get; private set; }
        public MetaPlayer PlayerB { get; private set; }

        /// <summary>
        /// The episode and level numbers are set only by SetLevel. The constructor and FromJSON
        /// leave them at 0.
        /// </summary>
        public int activeEpisodeNumber {
		    get; 
			private set;
		}
        public int activeLevelNumber {
		    get; 
			private set;
		}
        public int activeLevelTotalNumber {
            // Looked up on every read from the current episode and level numbers.
            get { return Singleton<Episodes>.Instance.GetTotalLevelNumber(activeEpisodeNumber,activeLevelNumber); }
        }
        
        public GameSettings() { }

        public GameSettings(GameMode mode, string level, MetaPlayer playerA, MetaPlayer playerB) {
            Mode = mode;
            Level = level;
            PlayerA = playerA;
            PlayerB = playerB;
        }

        public void FromJSON(string json) {
            FromJSON(FullSerializer.fsJsonParser.Parse(json));
        }

        public void FromJSON(FullSerializer.fsData json) {
            var data = json.AsDictionary;
            // Passes GameMode.SinglePlayer as the default argument for the Mode entry.
            Mode = JSONUtils.ParseEnum<GameMode>("Mode", data, GameMode.SinglePlayer);
            Level = data["Level"].AsString;
            PlayerA = new MetaPlayer();
            PlayerA.FromJSON(data["PlayerA"]);
            PlayerB = new MetaPlayer();
            PlayerB.FromJSON(data["PlayerB"]);
        }

        /// <summary>
        /// Resolves and stores the episode and level numbers, so that activeLevelTotalNumber
        /// reflects this level.
        /// </summary>
        public void SetLevel(string level)
		{
			Level = level;
            activeEpisodeNumber = Singleton<Episodes>.Instance.GetEpisodeNumberForLevelId(level);
		    activeLevelNumber = Singleton<Episodes>.Instance.GetLevelNumberForLevelId(level);
        }
    }
}
