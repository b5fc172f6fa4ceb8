/*
 * Displays one PvP season reward and claims it. Claim adds the items to the inventory first. It
 * then opens a card-pack popup for pack rewards, or a simple card popup otherwise, as a child of
 * the enclosing MenuState. A coroutine waits until that popup closes and then pops the parent
 * state.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace PrivoTro.DragonFire
{
    public class PvPSeasonReward : MonoBehaviour
    {
        public RewardItem lootItem;
        /// <summary>
        /// Set by Init; Claim needs Init to have run first.
        /// </summary>
        private PVPReward reward;

        public void Init(PVPReward reward)
        {
            this.reward = reward;
            LootManager.RewardInfo rewardInfo = new LootManager.RewardInfo(reward);
            lootItem.UpdateRewardVisualization(rewardInfo, lootItem.rewardIcon, null, 1f, false);
        }

        public void Claim()
        {
            // Items go into the inventory, with the rank-reward source and a count of 1, before
            // any popup is shown.
            reward.AddItemsToInventory(EventTrackingManager.InventorySource.RankReward, 1);
            if (reward.IsPackItem()) //use claim coroutine for card pack. 
            {
                string stateAssetName = "CardPackPopupScene";
                // The pack popup starts from this entry's screen position.
                var data = new CardPackPopup.InitData { initialPosition = GetComponent<RectTransform>().InScreenSpacePosition(), product = reward, source = "PvPSeasonReward" };
                StartCoroutine(ClaimCoroutine(stateAssetName, data));
            }
            else
            {
                // Uses the first child of the reward icon as the card's start position.
                RectTransform cardPosition = lootItem.rewardIcon.transform.GetChild(0).GetComponent<RectTransform>();
                StartCoroutine(ClaimCoroutine("SimpleCardPopup", cardPosition));
            }
        }

        private System.Collections.IEnumerator ClaimCoroutine(string stateAssetName, object param)
        {
            MenuState parentMenuState = GetComponentInParent<MenuState>();
            // Waits for the child state to be pushed before looking it up by scene name.
            yield return parentMenuState.PushChildAndWait(stateAssetName, param, false);
            MenuState popup = MenuManager.instance.GetMenuStateBySceneName(stateAssetName);
            yield return popup.YieldUntilClosed();
            // Pops the enclosing state only after the claimed-reward popup has closed.
            parentMenuState.Pop();
        }
    }
}
