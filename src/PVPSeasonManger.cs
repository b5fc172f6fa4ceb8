/*
 * Sends season refresh and season finish requests to the online PvP client, and broadcasts
 * "PVPSeasonUpdated" when either reply arrives. On a finish reply it also logs a season-end event
 * with the player's rank.
 */
using System.Collections.Generic;
using UnityEngine;

namespace PrivoTro.DragonFire
{
    public class PVPSeasonManger
    {
        public PVPSeason            data                = new PVPSeason();

        public void UpdateSeason()
        {
            // Passes the current season id, which is -1 after Invalidate.
            Online.Instance.rdvPvPClient.RequestSeason(OnSeasonUpdated, data.seasondId);
        }

        void OnSeasonUpdated(RDVService.Error error)
        {
            Messenger.Broadcast("PVPSeasonUpdated");
        }

        public void FinishSeason()
        {
            Online.Instance.rdvPvPClient.RequestFinishSeason(OnSeasonFinished);
        }

        void OnSeasonFinished(RDVService.Error error)
        {
            // Both the broadcast and the logged event happen whatever the error.
            Messenger.Broadcast("PVPSeasonUpdated");


            Dictionary<string, object>  parameters  = new Dictionary<string, object>();
            // Values are read from the PVP singleton when the reply arrives.
            parameters.Add("seasonID", PVP.Instance.season.data.seasondId);
            parameters.Add("rank", PVP.Instance.player.data.rank);
            parameters.Add("highestRank", PVP.Instance.player.data.maxRank);

            EventTrackingManager.Instance.LogCustomEvent("custom.player.seasonEnd", parameters);
        }
	}
}
