/*
 * Client for the level service: it fetches a single level's status and parses the level and
 * episode progress lists that other responses contain, writing into the per-level and per-episode
 * data on ClientMetaGame.MetaPlayer. RequestLevelStatus wraps the callback and level id in an
 * RDVLevelStatusRequest so the handler knows which level the response belongs to. Loot rewards
 * inside a status response are passed on to the loot client.
 */
using System.Collections.Generic;
using FullSerializer;
using UnityEngine;
using UnityEngine.Networking;

namespace PrivoTro.DragonFire
{
	public class RDVLevel : RDVService
	{
		public RDVLevel() : base("level") { }
		public delegate void OnLevelStatusReceivedDelegate(Error error, int status);

		/// <summary>
		/// Carries the callback and level id through the request runner as requestData.
		/// </summary>
		class RDVLevelStatusRequest
		{
			public OnLevelStatusReceivedDelegate callback;
			public int levelId;
		}

		public void RequestLevelStatus(OnLevelStatusReceivedDelegate callback, int levelId)
		{
			string endpoint = GetServiceURL() + "/status/" + levelId;
			var request = OnlineRequestManager.CreateVallaraGETRequest(endpoint, true);
			RDVLevelStatusRequest myRequest = new RDVLevelStatusRequest();
			myRequest.callback = callback;
			myRequest.levelId = levelId;
			OnDemandSingletonMonoBehaviour<Online>.Instance.request.RunServiceRequestRDV(request, OnLevelStatusReceived, myRequest, retry:false);
		}

		public void OnLevelStatusReceived(UnityWebRequest request, object requestData)
		{
			Error error = GetServiceErrorFromResponse(request);
			// The cast assumes requestData is an RDVLevelStatusRequest, which RequestLevelStatus
			// always supplies.
			RDVLevelStatusRequest myRequest = (RDVLevelStatusRequest)requestData;
			if (error == Error.NoError)
			{
				var dict = ParseAsDictionary(request.downloadHandler.text);
				if (dict != null)
				{
					ParseLevelStatus(dict, myRequest.levelId);
				}
			}
			// The callback runs on failure too, with the level id as its second argument.
			if (myRequest.callback != null)
			{
				myRequest.callback(error, myRequest.levelId);
			}
		}

		public void ParseLevelStatus(Dictionary<string, fsData> dict, int levelId)
		{
			var levelData = ClientMetaGame.MetaPlayer.GetLevelData(levelId);
			// Marks the level valid and clears its special loot even when the response has no
			// "loot" section.
			levelData.valid = true;
			levelData.lootRewards.Clear();
			if (dict.ContainsKey("loot"))
			{
				var loot = dict["loot"].AsDictionary;
				levelData.lootRewardStatus = JSONUtils.ParseInt("claimed", loot);
				if (loot.ContainsKey("rewards"))
				{
					var rewards = loot["rewards"].AsList;
					OnDemandSingletonMonoBehaviour<Online>.Instance.rdvLootClient.ParseSpecialLootRewards(rewards, levelId);
				}
			}
		}

		public void ParseLevelStatusList(List<fsData> list)
		{
			foreach (fsData data in list)
			{
				var dict = data.AsDictionary;
				int levelId = JSONUtils.ParseInt("id", dict);
				var levelData = ClientMetaGame.MetaPlayer.GetLevelData(levelId);
				// Counters use the short keys w (completed), s (started), l (lost) and a (play
				// attempts).
				levelData.amountLevelCompleted = JSONUtils.ParseInt("w", dict);
				levelData.amountLevelStarted = JSONUtils.ParseInt("s", dict);
				levelData.amountLevelLost = JSONUtils.ParseInt("l", dict);
				levelData.levelPlayAttemptCount = JSONUtils.ParseInt("a", dict);
			}
		}

		public void ParseEpisodeStatusList(List<fsData> list)
		{
			int maxEpisodeId = 0;
			foreach (fsData item in list)
			{
				var episode = item.AsDictionary;
				// A missing id gives -1, and only ids above 0 are processed.
				int episodeId = JSONUtils.ParseInt("id", episode, -1);
				if (episodeId > 0)
				{
					if (JSONUtils.ContainsNotNull("levels", episode))
					{
						var levels = episode["levels"].AsList;
						ParseLevelStatusList(levels);
					}

					if (maxEpisodeId < episodeId)
						maxEpisodeId = episodeId;

					int node = JSONUtils.ParseInt("node", episode, -1);
					int state = JSONUtils.ParseInt("state",episode, 0);
					if (node != -1) // it is also valid if the node is 0, which means that you haven't finished even the first map
					{
						var container = new ClientMetaPlayer.EpisodeMetaDataContainer();
						ClientMetaGame.MetaPlayer.EpisodeNodeMetaData[episodeId] = container;
						// The episode's container is rebuilt: every node before "node" is started
						// and completed, e.g. node 3 gives nodes 0 to 2 done.
						for (int i = 0; i < node; i++)
						{
							AddNodeToEpisode(container, i, true, true);
						}
						// For the current node, bit 0 of state means started and bit 1 completed,
						// so node 3 with state 1 is started but not completed.
						AddNodeToEpisode(container, node, ((state & 1) != 0), ((state & 2) != 0));
					}
					else 
					{
						// check it exists
						if (!ClientMetaGame.MetaPlayer.EpisodeNodeMetaData.ContainsKey(episodeId))
						{
							var container = new ClientMetaPlayer.EpisodeMetaDataContainer();
							//add new empty container
							ClientMetaGame.MetaPlayer.EpisodeNodeMetaData[episodeId] = container;
							
						}
					}
					// Every processed episode ends with a container, so this lookup cannot miss;
					// star_level defaults to 1.
					ClientMetaGame.MetaPlayer.EpisodeNodeMetaData[episodeId].starLevel = JSONUtils.ParseInt("star_level", episode, 1);
				}
			}
			// ActiveEpisode is only lowered, to the highest valid episode id seen; an empty list
			// lowers it to 0.
			if (ClientMetaGame.MetaPlayer.gameValues.GetValue(GameValueId.ActiveEpisode) > maxEpisodeId)
			{
				ClientMetaGame.MetaPlayer.gameValues.SetValue(GameValueId.ActiveEpisode, maxEpisodeId);
			}
		}
		
		void AddNodeToEpisode(ClientMetaPlayer.EpisodeMetaDataContainer episode, int node, bool started, bool completed)
		{
			ClientMetaPlayer.EpisodeMetaDataContainer.NodeData data = new ClientMetaPlayer.EpisodeMetaDataContainer.NodeData();
			// Each node index is added once per rebuilt container, so it appears once in nodeData;
			// syncOnline starts false.
			episode.nodeData.Add(node,data);
			data.started = started;
			data.completed = completed;
			data.syncOnline = false;
		}
	}
}
