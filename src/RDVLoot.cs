/*
 * Client for the loot service: claiming ad rewards and unlocking lockers, then parsing the reward
 * lists those and other responses carry into a level's LevelMetaData. Both claim requests share
 * OnRewardClaimed, which reports how many rewards were parsed. ParseLootReward is the broader
 * parser that handles ad locker state, the available special rewards and the regular reward list,
 * shuffling the regular rewards after appending them.
 */
using System.Collections.Generic;
using FullSerializer;
using UnityEngine;
using UnityEngine.Networking;

namespace PrivoTro.DragonFire
{
	public class RDVLoot : RDVService
	{
		public RDVLoot() : base("loot") { }
		public delegate void OnLootClaimedDelegate(Error error, int levelId, int lockers);
		/// <summary>
		/// Carries the callback and level id through the request runner as requestData.
		/// </summary>
		class RDVLootClaimRequest
		{
			public OnLootClaimedDelegate callback;
			public int levelId;
		}

		public void RequestClaimAdRewards(OnLootClaimedDelegate callback,int levelId,string checkSum)
		{
			string endpoint = GetServiceURL() + "/loot/ad_reward";
			// The body is {"key":"..."} with the checksum inserted by string concatenation.
			string postData = "{\"key\":\"" + checkSum + "\"}";
			
			RDVLootClaimRequest myRequest = new RDVLootClaimRequest();
			myRequest.callback = callback;
			myRequest.levelId = levelId;

			OnDemandSingletonMonoBehaviour<Online>.Instance.request.RunServiceRequestRDV(OnlineRequestManager.CreateVallaraPOSTRequest(endpoint, true, postData), OnRewardClaimed, myRequest);
		}

		public void RequestUnlockLocker(OnLootClaimedDelegate callback, int levelId)
		{
			string endpoint = GetServiceURL() + "/loot/unlock";
			RDVLootClaimRequest myRequest = new RDVLootClaimRequest();
			myRequest.callback = callback;
			myRequest.levelId = levelId;
			OnDemandSingletonMonoBehaviour<Online>.Instance.request.RunServiceRequestRDV(OnlineRequestManager.CreateVallaraPOSTRequest(endpoint, true, "{}"), OnRewardClaimed, myRequest);
		}

		/// <summary>
		/// Both claim requests end here; with a null requestData nothing is parsed and no callback
		/// runs.
		/// </summary>
		void OnRewardClaimed(UnityWebRequest request, object requestData)
		{
			if (requestData != null)
			{
				Error error = GetServiceErrorFromResponse(request);
				RDVLootClaimRequest myRequest = (RDVLootClaimRequest)requestData;

				int rewardId = 0;
				if (error == Error.NoError)
				{
					var dict = ParseAsDictionary(request.downloadHandler.text);
					// The value passed on is the count of parsed rewards, or 0 on error or when
					// "rewards" is absent.
					rewardId = ParseExtraRewards(dict, myRequest.levelId);
				}
				myRequest.callback(error, myRequest.levelId, rewardId);
			}
		}

		int ParseExtraRewards(Dictionary<string, fsData> dict, int levelId)
		{
			if (dict.ContainsKey("rewards"))
			{
				var rewardList = dict["rewards"].AsList;
				return ParseRewardList(rewardList, levelId);
			}
			return 0;
		}

		public int ParseRewardList(List<fsData> rewardList, int levelId)
		{
			// Rewards are appended to rewardIndices without clearing, so callers clear first when
			// they need a fresh list.
			LevelMetaData levelData = ClientMetaGame.MetaPlayer.GetLevelData(levelId);
			foreach (fsData item in rewardList)
			{
				var rewardData = item.AsDictionary;
				ItemList itemList = new ItemList();
				int rewardId = JSONUtils.ParseInt("id", rewardData,-1);
				// Every entry must have "contents", since the indexer is used without a check; a
				// missing "id" is stored as -1.
				OnDemandSingletonMonoBehaviour<Online>.Instance.rdvStoreClient.ParseItemListData(rewardData["contents"].AsDictionary, itemList);
				// RewardData is a struct, so the copy filled here is what ends up in the list.
				LevelMetaData.RewardData reward;
				reward.id = rewardId;
				reward.itemList = itemList;
				levelData.rewardIndices.Add(reward);
				Debug.Log("adding loot reward: "+rewardId);
			}
			// Broadcast once after the whole list, even when it is empty.
			Messenger.Broadcast("OnLootDataReceived");
			return rewardList.Count;
		}

		public int ParseLootReward(Dictionary<string, fsData> dict, int levelId, bool reset = false)
		{
			LevelMetaData levelData = ClientMetaGame.MetaPlayer.GetLevelData(levelId);
			// Without reset, rewards from earlier calls stay, and the shuffle below mixes them
			// with the new ones.
			if (reset)
			{
				levelData.rewardIndices.Clear();
			}

			if (dict.ContainsKey("loot"))
			{
				var loot = dict["loot"].AsDictionary;
				if (JSONUtils.ContainsNotNull("ad_rewards",loot))
				{
					var ad_rewards = loot["ad_rewards"].AsDictionary;
					ParseAdLockerRewards(ad_rewards);
				}
				// The available section sets the claimed status and rebuilds the level's special
				// loot list.
				if (JSONUtils.ContainsNotNull("available", loot))
				{
					var available = loot["available"].AsDictionary;
					levelData.lootRewardStatus = JSONUtils.ParseInt("claimed", available);
					if (available.ContainsKey("rewards"))
					{
						var rewards = available["rewards"].AsList;
						ParseSpecialLootRewards(rewards, levelId);
					}
				}
				if (loot.ContainsKey("rewards"))
				{
					var rewardList = loot["rewards"].AsList;
					int count = ParseRewardList(rewardList, levelId);
					//nice shuffle of loot
					for (int i = 0; i < 10 && levelData.rewardIndices.Count > 0; ++i)
					{
						// Ten random swaps, where index and index2 may be equal. An empty list
						// is skipped, since Random.Range(0, 0) would return 0 and the indexer throw.
						int index = Random.Range(0, levelData.rewardIndices.Count);
						int index2 = Random.Range(0, levelData.rewardIndices.Count);
						var tempReward = levelData.rewardIndices[index];
						levelData.rewardIndices[index] = levelData.rewardIndices[index2];
						levelData.rewardIndices[index2] = tempReward;
					}
					// Returns only the number of rewards from this response, not the total list
					// size.
					return count;
				}
			}
			return 0;
		}

		public void ParseAdLockerRewards(Dictionary<string, fsData> dict)
		{
			// unlock_time is read as a long and narrowed to uint; missing values give 0.
			uint lockerTimeStamp = (uint)JSONUtils.ParseLong("unlock_time",dict,0);
			int lockers = JSONUtils.ParseInt("lockers",dict,0);

			// Locker ads count as enabled whenever the ad_rewards object has any entries, even if
			// they are zeros.
			ClientMetaGame.MetaPlayer.rewardedAdsData.lockerAdsData.isEnabled = !(dict.Values.Count == 0);
			ClientMetaGame.MetaPlayer.rewardedAdsData.lockerAdsData.nextLockerRewardedAdsTimeStamp = lockerTimeStamp;
			ClientMetaGame.MetaPlayer.rewardedAdsData.lockerAdsData.numOfRewardedAdsLockerGiven = (uint)lockers;
			// A missing seed is stored as an empty string.
			ClientMetaGame.MetaPlayer.rewardedAdsData.lockerAdsData.checkSumSeed = JSONUtils.ParseString("seed", dict, string.Empty);
		}

		public void ParseSpecialLootRewards(List<fsData> rewardList, int levelId)
		{
			LevelMetaData levelData = ClientMetaGame.MetaPlayer.GetLevelData(levelId);
			// The list is rebuilt from scratch on every call.
			levelData.lootRewards.Clear();
			int index = 0;
			foreach (fsData item in rewardList)
			{
				ItemList itemList = new ItemList();
				OnDemandSingletonMonoBehaviour<Online>.Instance.rdvStoreClient.ParseItemListData(item.AsDictionary, itemList);
				LootConfig loot = null;
				// A pack becomes one loot entry; otherwise only the first card, or failing that
				// the first item pile, is used.
				if (itemList.IsPackItem())
				{
					loot = new LootConfig(itemList, 0);
				}
				else
					if (itemList.cards.Count > 0)
					{
						var c = itemList.cards[0];
						loot = new LootConfig((ItemId)c.cardId, itemList.cards[0].amount);
					}
					else
						if (itemList.items.Count > 0)
						{
							var itemPile = itemList.items[0];
							loot = new LootConfig(itemPile.id, itemList.items[0].amount);
						}
				// Entries giving no loot are skipped without using an index, so specialIndex stays
				// contiguous: pack, empty, card gives 0 and 1.
				if (loot != null)
				{
					loot.specialIndex = index;
					levelData.lootRewards.Add(loot);
					index++;
				}
			}
		}
	}
}
