/*
 * A test variant of the battle logic that builds a TestLevel and a state table in which states 2
 * to 4 run a do-nothing battle state that still ticks game and game time. When loading ends with
 * two players present, the opponent's AI component is switched off and every unit not on team
 * PlayerA is destroyed. The boss entrance state picks a local unit as hero and a remote unit with
 * a "BossEntrance" animation as boss. It assigns them to the players and runs the base entrance,
 * or pops itself if either is missing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using Random = UnityEngine.Random;

namespace PrivoTro.DragonFire
{
    public class TestBattleLogic : BattleLogic
    {
        public bool zapEnabled = false;
        public bool simulateAnimations = false;
        public bool onlySelectedActive = false;
        public Unit selectedUnit = null;
        public bool muteUnselected = false;

        public float latencySimulationValue = -1;

        protected override Level SetupLevel()
        {
            Level level = new TestLevel(this);

            Level = level;

            return level;
        }

        /// <summary>
        /// Keys are state numbers; 2, 3 and 4 each get their own instance of the same empty battle
        /// state, while pause and finished use the ordinary states.
        /// </summary>
        protected override Dictionary<int, GameState> PopulateStates()
        {
            Dictionary<int, GameState> states = new Dictionary<int,GameState>();

            states.Add(1, new TestGameStateLoad(this));
            states.Add(2, new TestGameStateMovingBattle(this));
            states.Add(3, new TestGameStateMovingBattle(this));
            states.Add(4, new TestGameStateMovingBattle(this));
            states.Add(5, new GameStatePaused(this));
            states.Add(6, new GameStateFinished(this));
            states.Add(7, new TestGameStateBossEntrace(this));

            return states;
        }


        public class TestGameStateMovingBattle : GameState
        {
            public TestGameStateMovingBattle(BattleLogic logic)
                : base(logic)
            {
            }

            public override GameState.State CurrentState
            {
                get { return GameState.State.MovingBattle; }
            }

            public override bool TickGame
            {
                get { return true; }
            }

            public override bool TickGameTime
            {
                get { return true; }
            }

            public override void StateStart()
            {
            }

            public override void StateEnd()
            {
            }

            public override void Tick(float delta)
            {
            }

            /// <summary>
            /// Every call reports that no units are waiting.
            /// </summary>
            public override bool UnitsWaiting()
            {
                return false;
            }
        }

        public class TestGameStateLoad : GameStateStarting
        {
            public TestGameStateLoad(TestBattleLogic logic)
                : base(logic)
            {
            }

            protected override GameState.State NextState()
            {
                return GameState.State.MovingBattle;
            }

            /// <summary>
            /// The override is empty, so leaving loading starts no online battle.
            /// </summary>
            protected override void OnlineStartBattle()
            {
            }

            protected override bool StateReady()
            {
                // Ready only once setup has been called and exactly two players are registered;
                // with one or three players it keeps waiting.
                return setupCalled && Logic.players.Count == 2;
            }

            public override void StateEnd()
            {
                base.StateEnd();

                Player opponent = Logic.GetPlayerForTeam(Team.PlayerB);
                AIPlayer ai = opponent as AIPlayer;

                // Unity's object-to-bool check is false both when the opponent is not an AIPlayer
                // and when it is null, so the disable is skipped.
                if(ai)
                {
                    ai.enabled = false;
                }

                // Iterates a copy of the units so that removals made by DestroyUnit cannot break
                // the enumeration.
                foreach(KeyValuePair<int, Unit> p in Logic.units.ToList())
                {
                    Unit unit = p.Value;

                    if(unit.team != Team.PlayerA)
                    {
                        Logic.DestroyUnit(unit);
                    }
                }
            }
        }

        public class TestGameStateBossEntrace : ScrollGameStateBossEntrance
        {
            Unit hero;
            Unit boss;

            public TestGameStateBossEntrace(TestBattleLogic logic)
                : base(logic)
            {
            }


            public override void StateStart()
            {
                // First pass considers only units flagged isBossOrHero; a later match overwrites
                // an earlier one in either role.
                foreach(Unit unit in Logic.units.Values)
                {
                    if(unit != null && unit.isBossOrHero)
                    {
                        if(unit.IsLocal)
                            hero = unit;
                        else if(unit.animationHandler.HasAnimation("BossEntrance"))
                            boss = unit;
                    }
                }

                // Second pass fills only a role still empty, taking the first local unit or first
                // remote unit with the entrance animation, and tags that fallback "Boss", the hero
                // included.
                foreach(Unit unit in Logic.units.Values)
                {
                    if(unit != null)
                    {
                        if(unit.IsLocal)
                        {
                            if(hero == null)
                            {
                                hero = unit;
                                hero.AddTag("Boss");
                            }
                        }
                        else if(boss == null && unit.animationHandler.HasAnimation("BossEntrance"))
                        {
                            boss = unit;
                            boss.AddTag("Boss");
                        }
                    }
                }

                // Heroes are set before base.StateStart runs and the boss is activated after it.
                if(hero != null && boss != null)
                {
                    Logic.LocalPlayer.Hero = hero;
                    Logic.OpponentPlayer.Hero = boss;
                    base.StateStart();

                    boss.Activate(true);
                }
                else
                {
                    // Without both a hero and a boss the entrance is skipped by popping this
                    // state.
                    Logic.PopState();
                }
            }
        }
    }
}
