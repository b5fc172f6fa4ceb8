/*
 * Scroll-list row for one PvP reward; any data that is not a PVPReward leaves the row untouched.
 * The badge shows the rank plus one, with the required wins and stars. Item image and name are
 * filled in only when a LootItemBase sits on the same object. The checkbox is on for ranks below
 * the player's rank: at player rank 3, ranks 0–2 are on and rank 3 and up are off.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace PrivoTro.DragonFire
{
    public class PvPSeasonRewardEntry : ScrollListEntry
    {
        public RankBadge rankBadge;
        public DragonFireText itemName;
        public Image itemImage;
        public Image checkBox;
        public Sprite checkBoxOn;
        public Sprite checkBoxOff;
        
        public override void Init(object data)
        {
            if (data is PVPReward)
            {
                var reward = (PVPReward)data;
                PVPConfiguration.RankConfiguration rankConfig = OnDemandSingletonMonoBehaviour<PVP>.Instance.configuration.GetRankConfiguration(reward.rank);
                rankBadge.Setup(reward.requiredWins, reward.rank + 1, rankConfig.stars);

                LootItemBase basy = GetComponent<LootItemBase>();
                if (basy != null)
                {
                    LootManager.RewardInfo rewardInfo = new LootManager.RewardInfo(reward);
                    basy.UpdateRewardVisualization(rewardInfo, itemImage, null, 1f, false);
                    itemName.Text = reward.GetItemLocalization();
                }
                checkBox.sprite = reward.rank >= OnDemandSingletonMonoBehaviour<PVP>.Instance.player.data.rank ? checkBoxOff : checkBoxOn;
            }
        }
    }
}
