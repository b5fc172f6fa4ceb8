/*
 * Builds the season-rewards scroll list from the PVP ranking rewards and shows the reward for the
 * player's current rank in a badge and a top image. Init fills the list once and then sets onInit
 * to false, so repeated Init calls do nothing until OnClosed clears the list and resets the flag.
 * After the list is built, a coroutine waits waitBeforeAutoScroll seconds and then scrolls to the
 * entry chosen while filling. An optional Transform parameter places the current-rank marker at
 * that position; any other parameter hides the marker.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace PrivoTro.DragonFire
{
    public class PvPSeasonRewards : MonoBehaviour
    {
        public ScrollList rewardsList;
        public RankBadge finalRewadRank;
        public UnityEngine.UI.Image topRewardImage;
        public DragonFireText titleText;
        public DragonFireText topRewardTex;
        public GameObject currentRankObj;
        public float waitBeforeAutoScroll;

        private GameObject scrollToObj;
        /// <summary>
        /// Guards Init so that it builds the list only once per opening. OnClosed sets it back to
        /// true.
        /// </summary>
        private bool onInit = true;

        public void Init(object param)
        {
            if (!onInit)
                return;

            titleText.Text = LocalizationManager.Instance.GetText("DF_POPUP_PVPRE_SEASON_REWARD");
            List<PVPReward> rewards = PVP.Instance.rankingReward;

            if (param is Transform)
            {
                currentRankObj.SetActive(true);
                currentRankObj.transform.position = (param as Transform).position;
            }
            else currentRankObj.SetActive(false);

            int pvpRank = PVP.Instance.player.data.rank;
            bool scrolled = false;
            if (rewards.Count > 0)
            {
                // The current rank is 1-based and is clamped into the reward list. For example,
                // with 3 rewards, rank 0 gives index 0 and rank 5 gives index 2.
                int showingIndex = Mathf.Clamp(PVP.Instance.player.data.currentRank.rank - 1, 0, rewards.Count - 1);
                PVPReward currentRankReward = rewards[showingIndex];
                PVPConfiguration.RankConfiguration rankConfig = PVP.Instance.configuration.GetRankConfiguration(currentRankReward.rank);
                // The reward's requiredWins are passed as the filled-star count, rank + 1 as the
                // shown number, and the configured stars as the badge size.
                finalRewadRank.Setup(currentRankReward.requiredWins, currentRankReward.rank + 1, rankConfig.stars);
                
                // The reward picture and text are filled only when a LootItemBase sits on this
                // same GameObject.
                LootItemBase lootItemBase = GetComponent<LootItemBase>();
                if (lootItemBase != null)
                {
                    LootManager.RewardInfo info = new LootManager.RewardInfo(currentRankReward);
                    lootItemBase.UpdateRewardVisualization(info, topRewardImage, topRewardTex);
                }

                GameObject titleObj = rewardsList.AddListTitle(titleData: false);
                // Rewards are added from last to first. Entries added before the first reward
                // ranked below pvpRank each overwrite scrollToObj. At that reward a second title
                // is inserted. For example, with ranks [0,1,2,3] and pvpRank 2, entries 3 and 2
                // are added, then a title, then 1 and 0, and the list scrolls to entry 2.
                for (int i = rewards.Count - 1; i >= 0; i--)
                {
                    if (!scrolled && rewards[i].rank < pvpRank)
                    {
                        rewardsList.AddListTitle(titleData: true);
                        scrolled = true;
                    }
                    GameObject gObj = rewardsList.AddListEntry(rewards[i]);
                    if (!scrolled)
                    {
                        scrollToObj = gObj;
                    }
                }
            }

            if (scrollToObj != null)
                StartCoroutine(ScrollToCurrent());
            onInit = false;
        }

        private IEnumerator ScrollToCurrent()
        {
            // The delay lets the list lay out its entries before scrolling.
            yield return new WaitForSeconds(waitBeforeAutoScroll);
            if (rewardsList != null)
                rewardsList.ScrollToObj(scrollToObj);
        }

        public void OnClosed() 
        { 
            rewardsList.Clear();
            // Lets the next Init rebuild the list from scratch.
            onInit = true;
        }
    }
}
