using UnityEngine;
using UnityEngine.UI;

namespace PrivoTro.DragonFire
{
	/// <summary>
	/// Extended reward list item to include uncollected status display. 
	/// </summary>
	public class RewardItem : LootItemBase
	{
		/// <summary>
		/// Reward Icon image of loot item
		/// </summary>
		public Image rewardIcon;

		/// <summary>
		/// Collected check rect transfrom (toggled active/inactive based on 'collected' status
		/// </summary>
		public RectTransform collectedCheck;

		/// <summary>
		/// Initialize item based on reward data
		/// </summary>
		/// <param name="rewardData">RewardInfo of the item</param>
		/// <param name="init">Data is set on Initialize (true), set on update (false)</param>
		public virtual void Init(LootManager.RewardInfo rewardData, bool init = false, bool simplified = false)
		{
			reward = rewardData;
            UpdateRewardVisualization(rewardData, rewardIcon, null, 0.0f, simplified);

            // Shows as collected at creation only; on updates the check is set without the stamp
            // sound, and subclasses animate it.
            bool isCollected = init && rewardData.hasReward;
			SetCollectedItem(isCollected, true);
		}

		public LootManager.RewardInfo reward;

		/// <summary>
		/// Change icon color and collected check status based on collected status.
		/// </summary>
		/// <param name="collected">If item is collected</param>
		/// <param name="init">Init if false</param>
		protected virtual void SetCollectedItem(bool collected, bool init = false)
		{
			// The stamp sound plays only for changes after creation.
			if (collected && !init)
			{
				DragonFireSound.PlaySoundEvent(this, "Play_LOOT_STAMP");
			}

			collectedCheck.gameObject.SetActive(collected);
		}
	}
}
