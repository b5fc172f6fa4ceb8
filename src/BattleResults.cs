/*
 * Immutable outcome of a finished battle, filled once through the constructor.
 */
namespace PrivoTro.DragonFire
{
    public class BattleResults
    {
        public Team winner { get; private set; }

        public Team localPlayer { get; private set; }

        public Level level { get; private set; }

        public string winnerName { get; private set; }

        public bool draw { get; private set; }

        /// <summary>
        /// A draw is never a victory, even when the winner is the local player's team.
        /// </summary>
        public bool victory { get { return ((winner == localPlayer) && (draw == false)); } }

        public BattleResults(Team winner, Team localPlayer, Level level, string winnerName, bool draw = false)
        {
            this.winner = winner;
            this.level = level;
            this.localPlayer = localPlayer;
            this.winnerName = winnerName;
            this.draw = draw;
        }
    }
}
