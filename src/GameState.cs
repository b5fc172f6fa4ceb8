/*
 * Base for the battle's state objects, each bound to one BattleLogic. BattleLogic calls StateStart
 * and StateEnd on switches and Tick every frame. It reads TickGame and TickGameTime to decide
 * whether players, powers and the game clock advance, and both default to false.
 */
using UnityEngine;

namespace PrivoTro.DragonFire
{
    public abstract class GameState
    {
        public enum State
        {
            /// <summary>
            /// Value 0, which BattleLogic.ActiveState treats as having no active state.
            /// </summary>
            None, // No state has been selected
            Starting,
            Battle,
            MovingBattle,
            AdvanceLevel,
            Paused, // The game is paused 
            Finished,
            BossEntrance,
            Defeated,
            Cutscene
        }

        public abstract State CurrentState { get; }

        public abstract void StateStart();
        public abstract void StateEnd();
        public abstract void Tick(float delta);
        public abstract bool UnitsWaiting();

        protected GameState(BattleLogic logic)
        {
            this.Logic = logic;            
        }

        public virtual bool TickGame
        {
            get
            {
                return false;
            }
        }

        public virtual bool TickGameTime
        {
            get
            {
                return false;
            }
        }

        public BattleLogic Logic { get; private set; }

        public BattleMetaData battleData
        {
            get
            {
                // Reads the active battle data from the meta player on every access rather than
                // caching it.
                return ClientMetaGame.MetaPlayer.activeBattleData;
            }
        }

    }
}
