/*
 * Defines a level for test battles. It never reports finished, has no environment, places heroes
 * at their unscrolled start position and uses card 1 as boss. Its boss opponent mirrors the local
 * player's own card collection.
 */
using System;
using UnityEngine;

namespace PrivoTro.DragonFire
{
    [Serializable]
    public class TestLevel : Level
    {
        public TestLevel(BattleLogic logic) : base(logic, config) { }

        /// <summary>
        /// A static initializer runs before any instance is built, so the config is ready when the
        /// constructor passes it to the base class.
        /// </summary>
        private static readonly LevelConfig config = new LevelConfig("TestLevel");

        public override bool Finished
        {
            get
            {
                return false;
            }
        }

        public override string environment
        {
            get
            {
                return null;
            }
        }

        public override float ScrollOffset { get; set; }

        public override Vector3 GetInitialHeroPositionWithScroll(Team team)
        {
            return GetInitialHeroPosition(team);
        }

        public override Card Boss
        {
            get
            {
                // Each read builds a new Card, so two reads give distinct objects.
                return new Card(CardConfigs.GetCardById(1));
            }
        }

        private MetaPlayer bossMetaPlayer;

        public override MetaPlayer BossMetaPlayer
        {
            get
            {
                // Built once on first read, from the local player's cards at that moment; later
                // changes are not picked up.
                if (bossMetaPlayer == null)
                {
                    var cardIds = ClientMetaGame.MetaPlayer.Cards.ConvertAll(card => card.config.Id);
                    // The same id list is passed for both arguments.
                    bossMetaPlayer = new MetaPlayer(cardIds, cardIds);
                }
                return bossMetaPlayer;
            }
        }
    }
}
