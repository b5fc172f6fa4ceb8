/*
 * PVP is the singleton that holds the PvP sub-managers and brings PvP online in one step. Init
 * sends an init request through the online PvP client, but only when the control bit is set and a
 * session has started. The reply callback marks PVP ready, looks up the unlock product and
 * broadcasts "PVPLoaded". It then sets the leaderboard context to the season id. PVPPlayerManager
 * reads the static unlock product to price early card-pack unlocks.
 */
using System.Collections.Generic;
using UnityEngine;
using FullSerializer;

namespace PrivoTro.DragonFire
{
    public class PVP : OnDemandSingletonMonoBehaviour<PVP> 
    {
        /// <summary>
        /// Filled in only by a successful init reply, and still null if the store has no such
        /// product; readers must handle null.
        /// </summary>
        public static StoreProduct cardPackUnlockPrice;

        protected override bool DestroyOnLoad { get { return false; } }

        private enum PVPState
        {
            Uninited,
            Initing,
            Ready
        }

        public PVPLeaderboardManager leaderboards       = new PVPLeaderboardManager();
        public PVPPlayerManager     player              = new PVPPlayerManager();
        public PVPSeasonManger      season              = new PVPSeasonManger();
        public PVPReward            cardPackReward      = new PVPReward();

        /// <summary>
        /// Searched by GetRankingReward, where the first entry with a matching rank wins.
        /// </summary>
        public List<PVPReward>      rankingReward       = new List<PVPReward>();
        public PVPConfiguration     configuration       = new PVPConfiguration();

        private PVPState            state;

		public PVP()
		{	
		}

        protected override void OnAwake()
        {
        }

        public bool IsAvailable()
        {
            return OnlineConfiguration.TestRDVControlBit(OnlineConfiguration.RDVControlBit.EnablePVP);
        }


        /// <summary>
        /// The request goes out only from Uninited, so repeated calls never resend it. Returns true
        /// only after a successful reply. A failed reply returns the state to Uninited, so a later
        /// call sends a new request.
        /// </summary>
        public bool Init()
        {
            // An unmet condition leaves the state as it is, so callers can poll Init each frame
            // until it returns true.
            if (IsAvailable() && state == PVPState.Uninited && Online.Instance.onlineSession.HasStarted())
            {
                Online.Instance.rdvPvPClient.RequestInitPvP(OnInitDelegate);
                state = PVPState.Initing;
            }
            
            return state == PVPState.Ready;            
        }

        void Update()
        {
        }

        void OnInitDelegate(RDVService.Error error)
        {
            if (error == RDVService.Error.NoError)
            {
                state = PVPState.Ready;
                // The early unlock of the card pack is priced by the session's expense offer.
                cardPackUnlockPrice = Store.Instance.products.GetProductByName("UnlockPvPCardPack");
                if (cardPackUnlockPrice != null)
                {
                    BoardGameStoreManager.cardPackUnlockPrice = cardPackUnlockPrice.GetActivePrice();
                }

                Messenger.Broadcast("PVPLoaded");

                // Runs after the "PVPLoaded" broadcast, so listeners still see the old context;
                // season id 7 becomes "7".
                leaderboards.legendsLeaderBoard.context           = string.Empty + season.data.seasondId.ToString();
            }
            else
            {
                state = PVPState.Uninited;
            }
        }


        /// <summary>
        /// Linear scan returning the first reward whose rank matches, or null when none does.
        /// </summary>
        public PVPReward GetRankingReward(int rank)
        {
            foreach (PVPReward reward in rankingReward)
            {
                if (reward.rank == rank)
                {
                    return reward;
                }
            }
            return null;
        }

        /// <summary>
        /// Replaces the player's reward outright, so an unmatched rank leaves it null.
        /// </summary>
        public void AddRankingReward(int rank)
        {
            player.data.reward = GetRankingReward(rank);
        }
    }
}
