/*
 * Holds the PvP leaderboard; PVP sets its context to the season id.
 */
using UnityEngine;

namespace PrivoTro.DragonFire
{
    public class PVPLeaderboardManager
    {
        public OnlineLeaderBoard    legendsLeaderBoard     = new OnlineLeaderBoard("pvp_leaderboard", string.Empty, 50, 20);
    }
}
