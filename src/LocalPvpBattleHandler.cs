using System.Collections.Generic;
using UnityEngine;

namespace PrivoTro.DragonFire
{
    /// <summary>
    /// A PvP match played offline: the local player meets an AI that plays the opponent profile
    /// from the settings catalog, or in async PvP the league opponent, under the PvP match rules.
    /// </summary>
    public class LocalPvpBattleHandler : LocalBattleHandler
    {
        /// <summary>
        /// The opponent's profile as JSON, read from the "localpvp_opponent" settings file.
        /// </summary>
        public static string opponentMetaplayer;

        public static void ReadOpponentMetaplayer(string json)
        {
            opponentMetaplayer = json;
        }

        protected override void SetBattleLogic()
        {
            // The logic is set before base runs, so base finds it instead of adding its own.
            Logic = gameObject.GetOrAddComponent<LocalPvpBattleLogic>();
            base.SetBattleLogic();
        }

        /// <summary>
        /// An async PvP match sets its two players up as the local battle does.
        /// </summary>
        public override void Setup()
        {
            if (battleData.gameMode == GameMode.AsyncPVP)
            {
                base.Setup();
                return;
            }
            GameObject localPlayerPrefab = Instantiate(Resources.Load("LocalPlayerPrefab", typeof(GameObject))) as GameObject;
            GameObject aiPlayerPrefab = Instantiate(Resources.Load("AIPlayerPrefab", typeof(GameObject))) as GameObject;

            localPlayerPrefab.GetComponent<Player>().Setup(Logic, LevelLoader.gameSettings.PlayerA, Team.PlayerA);
            aiPlayerPrefab.GetComponent<Player>().Setup(Logic, CreateOpponent(), Team.PlayerB);
        }

        /// <summary>
        /// Without a configured profile the level's boss plays. A profile without a hero card
        /// borrows the local player's hero.
        /// </summary>
        private MetaPlayer CreateOpponent()
        {
            if (string.IsNullOrEmpty(opponentMetaplayer))
            {
                return Logic.Level.BossMetaPlayer;
            }

            MetaPlayer opponent = new MetaPlayer();
            opponent.FromJSON(opponentMetaplayer);
            if (opponent.FindCardByNameKey("Hero") == null)
            {
                var hero = new CardSerializedData { cardId = ClientMetaGame.MetaPlayer.FindCardByNameKey("Hero").config.Id };
                opponent.Cards.Add(hero.getCard());
            }
            return opponent;
        }

        /// <summary>
        /// PvP match states with the local battle phase.
        /// </summary>
        public class LocalPvpBattleLogic : PvPBattleLogic
        {
            protected override Dictionary<int, GameState> PopulateStates()
            {
                var states = new Dictionary<int, GameState>();
                states.Add((int)GameState.State.Starting, new GameStateStarting(this));
                states.Add((int)GameState.State.Battle, new LocalPvpGameStateBattle(this));
                states.Add((int)GameState.State.AdvanceLevel, new GameStateAdvanceLevel(this));
                states.Add((int)GameState.State.Paused, new GameStatePaused(this));
                states.Add((int)GameState.State.Finished, new PVPGameStateFinished(this));
                return states;
            }
        }
    }
}
