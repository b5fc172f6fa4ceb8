using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

namespace PrivoTro.DragonFire
{
	/// <summary>
	/// Class to assist in managing contents of the reward list shown after battle. List contains all rewards of the latest play status
	/// for player to collect.
	/// </summary>
	public class RewardListHandler : MonoBehaviour
	{

		/// <summary>
		/// Layout RectTransform of the reward list containing the loot item prefabs
		/// </summary>
		public RectTransform itemList;

		/// <summary>
		/// RectTransform to reward list root (disabled when loading and enabled when loading finishes
		/// </summary>
		public RectTransform rewardsRoot;

		/// <summary>
		/// RectTransform to loading screen root (disabled when loading and enabled when loading finish)
		/// </summary>
		public RectTransform loadingRoot;

		/// <summary>
		/// Text component to set to loading text.
		/// </summary>
		public DragonFireText loadingText;

		/// <summary>
		/// Holder of pre battle prefab items for rewraps
		/// </summary>
		public RewardItemPreBattle[] prebattleRewards;

		// Game object to show if no rewards are left to be retrieved.
		public GameObject collectedAllMarker;

		/// <summary>
		/// List of all rewards in the scene, used to update reward status when they are retrieved.
		/// </summary>
		private List<RewardItem> rewardList = new List<RewardItem>();

		#region Unity

		/// <summary>
		/// Reset component on awake
		/// </summary>
		private void Awake()
		{
			// The loading view shows until the level status is loaded.
			Reset();
		}

		#endregion

		#region Implementation

		/// <summary>
		/// Init the list with a given level Id
		/// </summary>
		/// <param name="lvlId">Level id</param>
		public void Init(int lvlId, bool waitForLevelStatusUpdate = false)
		{
			if(!waitForLevelStatusUpdate)
			{
				// Without waiting, the current status from LootManager is shown right away as a
				// success.
				OnLevelStatusLoaded(true);
			}
			else
			{
				Reset();
			}
		}

		#endregion

		#region Event handling

		/// <summary>
		/// Register for level status changed events from LootManager.
		/// </summary>
		private void OnEnable()
		{
			Messenger<bool>.AddListener("LevelStatusLoaded", OnLevelStatusLoaded);
			Messenger<int>.AddListener("RewardLockerOpened", OnRewardLockerOpened);
		}
		
		/// <summary>
		/// Remove listeners on disable
		/// </summary>
		private void OnDisable()
		{
			Messenger<bool>.RemoveListener("LevelStatusLoaded", OnLevelStatusLoaded);
			Messenger<int>.RemoveListener("RewardLockerOpened", OnRewardLockerOpened);
		}

		/// <summary>
		/// Request call for level status changed event (LootManager). 
		/// </summary>
		/// <param name="success">If loading level status info was successful (or if pervious).</param>
		private void OnLevelStatusLoaded(bool success)
		{
			if (success)
			{
				UpdateRewards();
			}

			// On failure the loading view stays up and the list is not rebuilt.
			loadingRoot.gameObject.SetActive(!success);
			rewardsRoot.gameObject.SetActive(success);
		}

		private void OnRewardLockerOpened(int lockerIndex)
		{
			// Find and update the reward rendering.
			LootManager.RewardInfo rewards = OnDemandSingletonMonoBehaviour<LootManager>.Instance.GetRewardForLocker(lockerIndex);

			RewardItem item = rewardList.Find(r =>
			{
				// Matches by reward equality, so two identical rewards always resolve to the first
				// listed one.
				return (r.reward.IsEqual(rewards));
			});

			if (item != null)
			{
				item.Init(rewards, false, true);
			}
		}

		#endregion

		#region Rendering

		/// <summary>
		/// Update the reward list using information from LootManager
		/// </summary>
		private void UpdateRewards()
		{
			// With no pre-battle slots set, items are built dynamically; otherwise the fixed slots
			// are reused.
			if(prebattleRewards == null || prebattleRewards.Length == 0)
			{
				UpdateRewardsLoot();
			}
			else
			{
				UpdateRewardsPreBattle();
			}
		}

		private void UpdateRewardsLoot()
		{
			ClearRewards();
			List<LootManager.RewardInfo> rewards = OnDemandSingletonMonoBehaviour<LootManager>.Instance.GetRewards();

			if (rewards != null)
			{
				int count = 0;

				foreach (LootManager.RewardInfo reward in rewards)
				{
					AddReward(reward, true);

					count++;

					// The dynamic list shows the first three rewards at most.
					if (count == 3)
						break;
				}
			}		
		}

		private void UpdateRewardsPreBattle()
		{
			List<LootManager.RewardInfo> rewards = OnDemandSingletonMonoBehaviour<LootManager>.Instance.GetRewards();

			int shownRewards = 0;

			if (rewards != null)
			{
				foreach (LootManager.RewardInfo reward in rewards)
				{
					AddPreBattleRewards(shownRewards, reward, true);
					prebattleRewards[shownRewards].gameObject.SetActive(true);

					shownRewards++;

					// Stops when slots run out; any slots left over are hidden below.
					if (shownRewards == prebattleRewards.Length)
						break;
				}
			}
			
			for(int i = shownRewards; i < prebattleRewards.Length; i++)
			{
				prebattleRewards[i].gameObject.SetActive(false);
			}

			// Activate collect maked if shown rewards were zero.
			if (shownRewards == 0)
			{
				collectedAllMarker.gameObject.SetActive(true);
			}
			else
			{
				collectedAllMarker.gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// Clear all rewards rendered in the list.
		/// </summary>
		private void ClearRewards()
		{
			rewardList.Clear();

			while(itemList.childCount > 0)
			{
				Transform t = itemList.GetChild(0);

				// Detach before Destroy because Destroy is deferred, and the loop would otherwise
				// never end.
				t.SetParent(null);
				Destroy(t.gameObject);
			}
		}

		/// <summary>
		/// Add reward item to the list
		/// </summary>
		/// <param name="rewardData">RewardData</param>
		/// <param name="init">Init called on creation</param>
		private void AddReward(LootManager.RewardInfo rewardData, bool init)
		{
			AssetConfig config = OnDemandSingletonMonoBehaviour<GameManagers>.Instance.AssetConfigs.FindAssetConfig("Reward");
			GameObject original = OnDemandSingletonMonoBehaviour<AssetManagement>.Instance.AssetCache.GetAsset<GameObject>(config.Bundle, config.Name);

			GameObject item = GameObject.Instantiate(original);

			// Keeping world position, then resetting local values, keeps the prefab from
			// inheriting the cache asset's transform.
			item.transform.SetParent(itemList, true);

			item.transform.localPosition = Vector3.zero;
			item.transform.localScale = Vector3.one;

			RewardItem rewardItem = item.GetComponent<RewardItem>();

			rewardItem.Init(rewardData, init, true);

			// Only uncollected rewards are tracked, since only they can change when a locker
			// opens.
			if (!rewardData.hasReward)
			{
				rewardList.Add(rewardItem);
			}
		}

		/// <summary>
		/// Add pre battle reward item to the list
		/// </summary>
		/// <param name="index">Index in list</param>
		/// <param name="rewardData">RewardData</param>
		/// <param name="init">Init called on creation</param>
		private void AddPreBattleRewards(int index, LootManager.RewardInfo rewardData, bool init)
		{
			prebattleRewards[index].Init(rewardData, init, true);
		}

		#endregion

		/// <summary>
		/// Reset rewards
		/// </summary>
		public void Reset()
		{
			loadingRoot.gameObject.SetActive(true);
			rewardsRoot.gameObject.SetActive(false);
		}
	}
}
