/*
 * Switches the popup between two views based on the parameter type. A Transform shows the ranks
 * panel and the season-rewards list. A PVPReward shows the single reward and the player's current
 * rank badge. Any other parameter leaves all three views hidden.
 */
using UnityEngine;

namespace PrivoTro.DragonFire
{
    public class PvPSeasonRewardsPopup : Popup
    {
        public PvPSeasonReward reward;
        public RankBadge rewardRanksUI;
        public PvPSeasonRewards rewards;
        public BoardGameStorePVPRanksUI ranksUI;

        public override void OnActivate(object param)
        {
            // Everything is hidden first, so only the view chosen below is visible.
            reward.gameObject.SetActive(false);
            rewards.gameObject.SetActive(false);
            ranksUI.gameObject.SetActive(false);

            if (param is Transform)
            {
                ranksUI.gameObject.SetActive(true);
                rewards.gameObject.SetActive(true);
                rewards.Init(param);
            } 
            else if (param is PVPReward)
            {
                reward.gameObject.SetActive(true);
                reward.Init(param as PVPReward);

                PVPPlayer.PVPRank currentRank = PVP.Instance.player.data.currentRank;
                // The arguments are the current stars, the rank number and the stars available on
                // that rank.
                rewardRanksUI.Setup(currentRank.stars, currentRank.rank, currentRank.starsOnRank);
            }
        }

        public override void OnClosed()
        {
            // Only the list view holds entries that need clearing.
            if (rewards.gameObject.activeInHierarchy) 
                rewards.OnClosed();
        }

        public void Close()
        {
            // Close pops the popup only while the list view is showing. In the single-reward view
            // it does nothing.
            if (rewards.gameObject.activeInHierarchy) 
                Pop();
        }
    }
}
