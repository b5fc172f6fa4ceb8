/*
 * Transitional state that keeps players, powers and the game clock running and hands control back
 * to Battle on its first Tick.
 */
using UnityEngine;

namespace PrivoTro.DragonFire
{
    public class GameStateAdvanceLevel : GameState
    {
        public GameStateAdvanceLevel(BattleLogic logic) : base(logic)
        {
        }

        public override State CurrentState
        {
            get
            {
                return State.AdvanceLevel;
            }
        }

        public override bool TickGame
        {
            get
            {
                return true;
            }
        }

        public override bool TickGameTime
        {
            get
            {
                return true;
            }
        }

        public override void StateStart()
        {
            
        }

        public override void StateEnd()
        {
            
        }

        public override void Tick(float delta)
        {
            // GameStateBattle.Tick sends a heroless PlayerB back here every frame, so play
            // alternates between the two states until PlayerB has a hero again or Level.Finished
            // ends the battle.
            Logic.SwitchState(State.Battle);
        }

        public override bool UnitsWaiting()
        {
            return false;
        }
    }
}
