using UnityEngine;
using UnityEngine.UI;

namespace PrivoTro.DragonFire
{
	/// <summary>
	/// Extended reward list item to include uncollected status display. 
	/// </summary>
	public class RewardItemPreBattle : RewardItem
	{
		/// <summary>
		/// Initialize item based on reward data
		/// </summary>
		/// <param name="rewardData">RewardInfo of the item</param>
		/// <param name="init">Data is set on Initialize (true), set on update (false)</param>
        public override void Init(LootManager.RewardInfo rewardData, bool init = false, bool simplified = false)
		{
			// Destroy all child items (e.g. reused card needs destroy)
			while(rewardIcon.transform.childCount > 0)
			{
				// Each child is detached before Destroy, because Destroy is deferred and
				// childCount would not drop, leaving the loop stuck.
				Transform t = rewardIcon.transform.GetChild(0);

				t.SetParent(null);
				Destroy(t.gameObject);
			}

            base.Init(rewardData, init, simplified);
		}
	}
}
