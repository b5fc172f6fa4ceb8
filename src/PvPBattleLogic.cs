using System.Collections.Generic;

namespace PrivoTro.DragonFire {
    public class PvPBattleLogic : BattleLogic {
        /// <summary>
        /// Maps each GameState.State to its state. Starting, Battle and Finished use PvP versions;
        /// AdvanceLevel and Paused use shared ones. Each key may be added only once.
        /// </summary>
        protected override Dictionary<int, GameState> PopulateStates() {
            var states = new Dictionary<int, GameState>();
            states.Add((int)GameState.State.Starting, new PvPGameStateStarting(this));
            states.Add((int)GameState.State.Battle, new PVPGameStateBattle(this));
            states.Add((int)GameState.State.AdvanceLevel, new GameStateAdvanceLevel(this));
            states.Add((int)GameState.State.Paused, new GameStatePaused(this));
            states.Add((int)GameState.State.Finished, new PVPGameStateFinished(this));
            return states;
        }
    }
}
