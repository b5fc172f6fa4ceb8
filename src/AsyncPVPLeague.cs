/*
 * Holds one asynchronous PvP league: its id, the local rank and score, a start and end time, a
 * card theme with a minimum themed-card count, and its roster of players. A factory builds a
 * league filled with generated players.
 */
using System;
using System.Collections.Generic;

namespace PrivoTro.DragonFire
{
    public class AsyncPVPLeague
    {
        public int leagueId;
        public int rank;
        public int score;
        public DateTime starting;
        public DateTime ending;
        public int theme = -1;
        public int minThemeCards = 10;

        public List<AsyncPVPPlayer> players = new List<AsyncPVPPlayer>();

        public string themeName
        {
            // Uses theme as an index into the theme list, so it must hold a valid index before
            // this is read; createMockLeague sets it to 1.
            get { return ThemeUtil.GetThemes()[theme]; }
        }

        public static AsyncPVPLeague createMockLeague()
        {
            AsyncPVPLeague league = new AsyncPVPLeague();
            league.theme = 1;
            league.starting = DateTime.Now;
            league.ending = DateTime.Now.AddDays(2);
            league.players = new List<AsyncPVPPlayer>();

            for (int i = 0; i < 10; i++)
            {
                league.players.Add(AsyncPVPPlayer.CreateMockUser());
            }

            return league;
        }
    }
}
