/*
 * Main fighting state: players, powers and the game clock all advance. Each Tick checks both
 * teams' heroes. A missing PlayerA player or hero makes PlayerB win; otherwise a missing PlayerB
 * hero ends the battle with a PlayerA win when the level is finished, or switches to AdvanceLevel.
 */
using UnityEngine;

namespace PrivoTro.DragonFire
{
    public class GameStateBattle : GameState
    {
        public GameStateBattle(BattleLogic logic) : base(logic)
        {
        }

        public override State CurrentState
        {
            get
            {
                return State.Battle;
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

        public override bool UnitsWaiting()
        {
            return false;
        }


        public override void Tick(float delta)
        {
            Player playerA = Logic.GetPlayerForTeam(Team.PlayerA);
            Player playerB = Logic.GetPlayerForTeam(Team.PlayerB);

            // PlayerA is checked first, so if both heroes are gone in the same frame PlayerB is
            // recorded as winner; the winning team's player must be registered, since its Name is
            // read.
            if (playerA == null || playerA.Hero == null)
            {
                Logic.SetResults(new BattleResults(Team.PlayerB, Logic.LocalTeam, Logic.Level, Logic.GetPlayerForTeam(Team.PlayerB).Name, false));
                Logic.SwitchState(State.Finished);
            }
            else if (playerB == null || playerB.Hero == null)
            {
                // Level.Finished decides between ending with a PlayerA win and moving to
                // AdvanceLevel.
                if (Logic.Level.Finished)
                {
                    Logic.SetResults(new BattleResults(Team.PlayerA, Logic.LocalTeam, Logic.Level, Logic.GetPlayerForTeam(Team.PlayerA).Name, false));
                    Logic.SwitchState(State.Finished);
                }
                else
                {
                    Logic.SwitchState(State.AdvanceLevel);
                }
            }

        }
    }
}
