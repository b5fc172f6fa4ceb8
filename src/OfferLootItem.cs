/*
 * Displays one reward as an icon and amount through the base class visualization, and IsItemSet
 * reports whether Init has run.
 */
using UnityEngine;
using UnityEngine.UI;

namespace PrivoTro.DragonFire
{
    public class OfferLootItem : LootItemBase
    {
        public Image itemIcon;
        public DragonFireText itemAmountText;

        private bool initialized = false;

        public bool IsItemSet { get { return initialized; } }

        public virtual void Init(LootManager.RewardInfo item)
        {
            this.UpdateRewardVisualization(item, itemIcon, itemAmountText, 0.0f, false);
            initialized = true;
        }
    }
}
