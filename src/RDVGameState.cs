/*
 * Reads and writes the player's saved game state through the "gamestate" service. The Request
 * methods serialize parts of ClientMetaGame.MetaPlayer into compact JSON and post them: game
 * values, decks, episode progress, gear, avatar and read messages. The Parse methods take parsed
 * dictionaries or lists and write them back into the same player object. Several formats are
 * paired: game values travel as a flat id/value list, episode progress as a node index plus a
 * two-bit state, skin color as a packed RGB integer, and message receipts as a 64-bit id/timestamp
 * value, so a change to one side must match the other. UpdateValue expands special game value ids
 * into building unlocks and into tutorial, story and cutscene flags.
 */
using System.Collections.Generic;
using FullSerializer;

namespace PrivoTro.DragonFire
{
	public class RDVGameState : RDVService
	{
		public RDVGameState() : base("gamestate")
		{
			
		}

		/// <summary>
		/// Fetches all entries and returns the OnlineError from the request manager. On success the
		/// response is applied through ParseStateInternal.
		/// </summary>
		public OnlineError RequestGameState(RDVService.CallBackDelegate callback)
		{
			string url = GetServiceURL () + "/entries";

			return OnDemandSingletonMonoBehaviour<Online>.Instance.request.RunWebRequestRDV (
				OnlineRequestManager.CreateVallaraGETRequest (url, true),
				new Online.OnWebRequestResponse (this.OnGameStateReceived), callback, false);
		}

		/// <summary>
		/// On any error the response goes to the default handler, which reports it to the callback.
		/// </summary>
		void OnGameStateReceived(UnityEngine.Networking.UnityWebRequest request, object requestData)
		{
			RDVService.Error err = RDVService.GetServiceErrorFromResponse (request);

			if (err == RDVService.Error.NoError) 
			{
				// When the response has a "state" list, ParseStateInternal first resets local game
				// values and tutorial status, so the server state replaces the local one rather
				// than merging with it.
				ParseResponse (request, requestData, ParseStateInternal, (RDVService.CallBackDelegate)requestData);
			} 
			else
			{
				DefaultResponseHandler (request, requestData);
			}
		}
			
		public delegate void OnGameStateWriteDelegate (RDVService.Error error, Dictionary<GameValueId, int> writeValues);

		/// <summary>
		/// Holds the callback and a private copy of the written values until OnValueWrite runs.
		/// </summary>
		class RDVGameStateWriteRequest
		{			
			public OnGameStateWriteDelegate callback;
			public Dictionary<GameValueId, int> writeValues;
		}

		public OnlineError RequestWriteGameState(OnGameStateWriteDelegate callback, Dictionary<GameValueId, int> writeValues)
		{
			string url = GetServiceURL () + "/entries";

			fsData root = fsData.CreateDictionary ();

			// A null writeValues skips the "state" key, and the callback then receives null.
			if(writeValues != null)
			{
				// Each pair is flattened into two list items, id then value, so {ActiveEpisode: 3}
				// becomes [id, 3]. ParseGameValueList reads the list back two items at a time.
				fsData state = fsData.CreateList ();
				
				foreach(KeyValuePair<GameValueId, int> wv in writeValues)
				{
					state.AsList.Add (new fsData ((int)wv.Key));
					state.AsList.Add (new fsData (wv.Value));
				}

				root.AsDictionary.Add ("state", state);
			}

			string bodyStr = fsJsonPrinter.CompressedJson (root);

			RDVGameStateWriteRequest req = new RDVGameStateWriteRequest ();
			// Copies the dictionary so that later changes by the caller don't alter what the
			// callback receives.
			req.writeValues = writeValues != null ? new Dictionary<GameValueId, int> (writeValues) : null;
			req.callback = callback;

			return OnDemandSingletonMonoBehaviour<Online>.Instance.request.RunWebRequestRDV (
				OnlineRequestManager.CreateVallaraPOSTRequest (url, true, bodyStr), 
				new Online.OnWebRequestResponse (this.OnValueWrite), req, false);
		}

		void OnValueWrite(UnityEngine.Networking.UnityWebRequest request, object requestData)
		{
			RDVService.Error err = RDVService.GetServiceErrorFromResponse (request);
			RDVGameStateWriteRequest req = (RDVGameStateWriteRequest)requestData;

			// The callback is optional; without one the error is simply dropped.
			if(req.callback != null)
			{
				req.callback (err, req.writeValues);
			}
		}

		public void RequestWriteDeck(RDVService.CallBackDelegate callback, List<Card> deck, int deckIndex)
		{
			// The deck index goes into the path. The body is {"cards":[{"id":...},...]} in deck
			// order.
			string url = GetServiceURL () + "/decks/" + deckIndex;
			
			fsData root = fsData.CreateDictionary ();
			fsData state = fsData.CreateList ();
				
			foreach(Card card in deck)
			{
				fsData cardNode = fsData.CreateDictionary ();
				cardNode.AsDictionary.Add ("id", new fsData (card.config.Id));

				state.AsList.Add (cardNode);
			}
			
			root.AsDictionary.Add ("cards", state);

			string bodyStr = fsJsonPrinter.CompressedJson (root);
			
			OnDemandSingletonMonoBehaviour<Online>.Instance.request.RunServiceRequestRDV (
				OnlineRequestManager.CreateVallaraPOSTRequest (url, true, bodyStr), 
				new Online.OnWebRequestResponse (this.DefaultResponseHandler), callback, true);
		}

		public void RequestWriteEpisode(RDVService.CallBackDelegate callback, int episodeId, ClientMetaPlayer.EpisodeMetaDataContainer data)
		{
			string url = GetServiceURL () + "/episodes/" + episodeId;

			fsData root = fsData.CreateDictionary ();

			int latestNodeId = -1;
			int latestState = 0;
			bool sync = false;

			// Only nodes flagged syncOnline count. Of these, the one with the highest key is sent,
			// with state bit 1 for started and bit 2 for completed. For flagged nodes 2 (started)
			// and 5 (started and completed) the body is {"node":5,"state":3}.
			foreach(KeyValuePair<int, ClientMetaPlayer.EpisodeMetaDataContainer.NodeData> pair in data.nodeData)
			{
				if(pair.Value.syncOnline == true)
				{
					if(pair.Key > latestNodeId)
					{
						latestNodeId = pair.Key;
						latestState = 0;

						if(pair.Value.started)
						{
							latestState |= 1;
						}
						
						if(pair.Value.completed)
						{
							latestState |= 2;
						}
					}

					sync = true;
					// Every flagged node is cleared, not only the one sent, and this happens
					// before the request is made. ParseEpisodes later restores all nodes below the
					// sent one as started and completed.
					pair.Value.syncOnline = false;
				}
			}
			
			// With no flagged node nothing is posted and the callback is not called.
			if(sync)
			{
				root.AsDictionary.Add ("node", new fsData (latestNodeId));
				root.AsDictionary.Add ("state", new fsData (latestState));

				string bodyStr = fsJsonPrinter.CompressedJson (root);

				OnDemandSingletonMonoBehaviour<Online>.Instance.request.RunServiceRequestRDV (
					OnlineRequestManager.CreateVallaraPOSTRequest (url, true, bodyStr), 
					new Online.OnWebRequestResponse (this.DefaultResponseHandler), callback, true);	
			}
		}

		public void RequestWriteGear(RDVService.CallBackDelegate callback, List<GearConfig> activeGear)
		{
			string url = GetServiceURL () + "/gear";
			
			fsData root = fsData.CreateDictionary ();
			fsData state = fsData.CreateList ();
				
			foreach(GearConfig config in activeGear)
			{
				fsData cardNode = fsData.CreateDictionary ();
				cardNode.AsDictionary.Add ("id", new fsData ((int)config.itemId));

				// A "custom" object holding color items "a" and "b" is added only when the player
				// has customization data for this item.
				GearCustomizationData customData = null;
				if(ClientMetaGame.MetaPlayer.gearCustomizationData.TryGetValue(config.itemId, out customData))
				{
					fsData customizationNode = fsData.CreateDictionary ();
					cardNode.AsDictionary.Add ("custom", customizationNode);

					customizationNode.AsDictionary.Add ("a", new fsData( (int)customData.colorAItemId));
					customizationNode.AsDictionary.Add ("b", new fsData( (int)customData.colorBItemId));
				}

				state.AsList.Add (cardNode);
			}
			
			root.AsDictionary.Add ("gear", state);

			string bodyStr = fsJsonPrinter.CompressedJson (root);

			OnDemandSingletonMonoBehaviour<Online>.Instance.request.RunServiceRequestRDV (
				OnlineRequestManager.CreateVallaraPOSTRequest (url, true, bodyStr), 
				new Online.OnWebRequestResponse (this.DefaultResponseHandler), callback, true);
		}

		public void RequestWriteAvatar(RDVService.CallBackDelegate callback, System.Collections.Generic.List<AvatarPieceConfig> avatarConfig)
		{
			string url = GetServiceURL () + "/avatar";
			
			fsData root = fsData.CreateDictionary ();
			fsData avatarNode = fsData.CreateDictionary ();

			fsData state = fsData.CreateList ();
			
			foreach(AvatarPieceConfig config in avatarConfig)
			{
				fsData avatarPieceNode = fsData.CreateDictionary ();
				avatarPieceNode.AsDictionary.Add ("id", new fsData ((int)config.itemId));
				
				// "c" carries the color customization chosen for the piece's slot.
				ItemId customizationId = ClientMetaGame.MetaPlayer.GetAvatarPieceColorCustomization(config.slot);
				avatarPieceNode.AsDictionary.Add ("c", new fsData ((int)customizationId));
				
				state.AsList.Add (avatarPieceNode);
			}
			
			avatarNode.AsDictionary.Add ("outfit", state);
			avatarNode.AsDictionary.Add ("female", new FullSerializer.fsData (ClientMetaGame.MetaPlayer.gender == Gender.Female ? true : false ));
			avatarNode.AsDictionary.Add ("customized", new FullSerializer.fsData (ClientMetaGame.MetaPlayer.avatarCustomized));

			// Packs the skin color as 0xRRGGBB from channels in the 0 to 1 range. For example, r
			// 1, g 0.5 and b 0 give 255, 127 and 0 (the cast truncates 127.5), which packs to
			// 0xFF7F00. ParseAvatar unpacks the same layout.
			int color = ((int)(ClientMetaGame.MetaPlayer.skinColor.r*255) << 16) & 0xFF0000;
			color |= ((int)(ClientMetaGame.MetaPlayer.skinColor.g*255) << 8) & 0xFF00;
			color |= ((int)(ClientMetaGame.MetaPlayer.skinColor.b*255)) & 0xFF;

			avatarNode.AsDictionary.Add ("skin_color", new fsData (color));

			root.AsDictionary.Add ("avatar", avatarNode);

			string bodyStr = fsJsonPrinter.CompressedJson (root);

			OnDemandSingletonMonoBehaviour<Online>.Instance.request.RunServiceRequestRDV (
				OnlineRequestManager.CreateVallaraPOSTRequest (url, true, bodyStr), 
				new Online.OnWebRequestResponse (this.DefaultResponseHandler), callback, true);
		}

		public void RequestWriteMessages(RDVService.CallBackDelegate callback, IngameMessageThread thread)
		{
			string url = GetServiceURL () + "/messages";

			FullSerializer.fsData root = FullSerializer.fsData.CreateDictionary ();
			FullSerializer.fsData messageRoot = FullSerializer.fsData.CreateList ();

			foreach(IngameMessage message in thread.messages)
			{
				// Only read messages that are not yet synced are sent. Each one is marked synced
				// here, before the request completes, so a later call won't include it again.
				if(message.hasBeenRead && !message.hasBeenSynced)
				{
					// Puts the message id in the high 32 bits and the low 32 bits of the epoch
					// timestamp below it. Id 7 at timestamp 1000 gives (7 << 32) | 1000, and
					// ParseMessages splits the value the same way.
					long msgNode = (long)message.id << 32 | (TimeUtil.DateTimeToEpochTimeStamp(message.time) & 0xFFFFFFFFL);
					messageRoot.AsList.Add ( new FullSerializer.fsData (msgNode));

					message.hasBeenSynced = true;
				}
			}

			// A thread with nothing to sync still posts its id with an empty messages array.
			root.AsDictionary.Add ("thread_id", new FullSerializer.fsData (thread.id));
			root.AsDictionary.Add ("messages", messageRoot);
			
			string bodyStr = FullSerializer.fsJsonPrinter.CompressedJson (root);

			OnDemandSingletonMonoBehaviour<Online>.Instance.request.RunServiceRequestRDV (
				OnlineRequestManager.CreateVallaraPOSTRequest (url, true, bodyStr), 
				new Online.OnWebRequestResponse (this.DefaultResponseHandler), callback, true);
		}

		/// <summary>
		/// This single-argument form is the one used as the ParseResponse callback, and it always
		/// asks for a reset before values are applied.
		/// </summary>
		public void ParseStateInternal (System.Collections.Generic.Dictionary<string, fsData> dict)
		{
			this.ParseState (dict, true);
		}

		public void ParseState(System.Collections.Generic.Dictionary<string, fsData> dict, bool resetData)
		{
			// Without a non-null "state" entry nothing changes, and no reset happens either.
			if(JSONUtils.ContainsNotNull("state", dict))
			{
				ParseGameValueList(dict["state"].AsList, resetData);
			}
		}

		public void ParseGameValueList(System.Collections.Generic.List<fsData> valueList, bool resetData)
		{
			// The reset clears both game values and tutorial status, since UpdateValue only ever
			// sets tutorial, story and cutscene flags and never clears them.
			if (resetData) {
				ClientMetaGame.MetaPlayer.gameValues.Reset ();
				ClientMetaGame.MetaPlayer.tutorialStatus.Reset ();
			}

			// Items are read as id/value pairs, the layout that RequestWriteGameState writes.
			for(int i=0;i<valueList.Count;i+=2)
			{
				UpdateValue((int)valueList[i].AsInt64, (int)valueList[i+1].AsInt64);
			}

			// ActiveEpisode is raised to at least 1 after the values are applied, so a missing or
			// zero value becomes 1.
			if(ClientMetaGame.MetaPlayer.gameValues.GetValue (GameValueId.ActiveEpisode) < 1)
			{
				ClientMetaGame.MetaPlayer.gameValues.SetValue (GameValueId.ActiveEpisode, 1);
			}
		}

		public void ParseCommon(System.Collections.Generic.Dictionary<string, fsData> dict)
		{
			// Missing keys default to 0, and each value is truncated to uint.
			ClientMetaGame.MetaPlayer.freeCardPack.nextCardPackTimeStamp = (uint)JSONUtils.ParseLong ("card_pack_timestamp", dict, 0);
			ClientMetaGame.MetaPlayer.rewardedAdsData.cardPackAdsData.nextCardPackAdsTimeStamp = (uint)JSONUtils.ParseLong ("ad_card_pack_cool_down", dict, 0);
			ClientMetaGame.MetaPlayer.rewardedAdsData.cardPackAdsData.numOfAdsCardPackOpened = (uint)JSONUtils.ParseLong ("ad_card_pack_counter", dict, 0);
		}

		/// <summary>
		/// Creates a node record with syncOnline false, so RequestWriteEpisode won't send loaded
		/// progress back to the server.
		/// </summary>
		void AddNodeToEpisode(ClientMetaPlayer.EpisodeMetaDataContainer episode, int node, bool started, bool completed)
		{
			ClientMetaPlayer.EpisodeMetaDataContainer.NodeData data = new ClientMetaPlayer.EpisodeMetaDataContainer.NodeData ();
			episode.nodeData.Add (node, data);
			data.started = started;
			data.completed = completed;
			data.syncOnline = false;
		}

		public void ParseEpisodes(System.Collections.Generic.List<fsData> episodeList, bool resetData)
		{
			if (resetData)
				ClientMetaGame.MetaPlayer.ResetEpisodeMetaData ();

			// Tracks the highest episode id seen, starting at 1, so ActiveEpisode can be clamped
			// afterwards.
			int maxEpisode = 1;

			foreach (fsData rootNode in episodeList) 
			{
				Dictionary<string, fsData> dict = rootNode.AsDictionary;

				int id = JSONUtils.ParseInt("id", dict, 0);

				// Entries with a missing or non-positive id are skipped.
				if(id > 0)
				{
					if(id > maxEpisode)
						maxEpisode = id;

					ClientMetaPlayer.EpisodeMetaDataContainer metaData = new ClientMetaPlayer.EpisodeMetaDataContainer ();

					// Each listed episode gets a fresh container, which replaces any earlier one
					// for that id even when resetData is false.
					ClientMetaGame.MetaPlayer.EpisodeNodeMetaData[id] = metaData;

					int nodeId = JSONUtils.ParseInt("node", dict, -1);
					int nodeState = JSONUtils.ParseInt("state", dict, 0);

					if(nodeId != -1)
					{
						// The compact form stores only the latest node. Every earlier index counts
						// as started and completed, and the node itself takes state bits 1 and 2.
						// For example, node 3 with state 1 gives nodes 0 to 2 completed and node 3
						// started but not completed.
						for(int i=0;i<nodeId;++i)
						{
							AddNodeToEpisode (metaData, i, true, true);
						}

						AddNodeToEpisode (metaData, nodeId, (nodeState & 1) != 0, (nodeState & 2) != 0);
					}
					else
					{
						// Without "node", falls back to the per-node list format; its return value
						// is not used here.
						ParseEpisodesOLD(dict, metaData);
					}
				}
			}

			// ActiveEpisode is lowered to the highest episode id found, or to 1 when none was
			// found.
			if (ClientMetaGame.MetaPlayer.gameValues.GetValue (GameValueId.ActiveEpisode) > maxEpisode)
			{
				ClientMetaGame.MetaPlayer.gameValues.SetValue (GameValueId.ActiveEpisode, maxEpisode);
			}
		}

		/// <summary>
		/// Reads "nodes" as a list of {"id","s"} objects using the same started/completed bits, and
		/// returns whether the list was present.
		/// </summary>
		bool ParseEpisodesOLD(System.Collections.Generic.Dictionary<string, fsData> dict, ClientMetaPlayer.EpisodeMetaDataContainer metaData)
		{
			if(JSONUtils.ContainsNotNull("nodes", dict))
			{
				System.Collections.Generic.List<FullSerializer.fsData> nodeList = dict["nodes"].AsList;
				
				foreach(FullSerializer.fsData node in nodeList)
				{
					Dictionary<string, fsData> pair = node.AsDictionary;
					
					int id = JSONUtils.ParseInt("id", pair, 0);
					int state = JSONUtils.ParseInt("s", pair, 0);
					
					ClientMetaPlayer.EpisodeMetaDataContainer.NodeData data = new ClientMetaPlayer.EpisodeMetaDataContainer.NodeData();
					
					if((state & 0x1) != 0)
					{
						data.started = true;
					}
					
					if((state & 0x2) != 0)
					{
						data.completed = true;
					}
					
					data.syncOnline = false;
					
					metaData.nodeData.Add (id, data);
				}

				return true;
			}

			return false;
		}

		/// <summary>
		/// Filters by inventory, then installs the result as the player's active gear.
		/// </summary>
		public void ParseActiveGear (System.Collections.Generic.List<FullSerializer.fsData> gearList)
		{
			List<GearConfig> activeGear = ParseActiveGear (gearList, true);
			ClientMetaGame.MetaPlayer.SetActiveGear (activeGear);
		}

		public List<GearConfig> ParseActiveGear (System.Collections.Generic.List<FullSerializer.fsData> gearList, bool filterItemIds)
		{
			List<GearConfig> gear = new List<GearConfig> ();

			foreach(FullSerializer.fsData node in gearList)
			{
				Dictionary<string, fsData> dict = node.AsDictionary;

				ItemId itemId = (ItemId)JSONUtils.ParseInt("id", dict, 0);

				// With filtering on, ids the player holds none of are dropped. An id missing from
				// the node reads as 0.
				if(filterItemIds == false || ClientMetaGame.MetaPlayer.inventory.GetItemAmount(itemId) > 0)
				{
					// Every gear config with a matching item id is added, not just the first one.
					foreach(GearConfig config in HeroEquippableItemConfigs.Gear)
					{
						if(config.itemId == itemId)
						{
							gear.Add (config);
						}
					}
				}
			}

			return gear;
		}

		public void ParseAvatar (System.Collections.Generic.Dictionary<string, fsData> dict)
		{
			// Creates the color dictionary first, since the overload writes into it by slot.
			if (ClientMetaGame.MetaPlayer.avatarPieceColorCustomization == null)
				ClientMetaGame.MetaPlayer.avatarPieceColorCustomization = new Dictionary<GearType, ItemId> ();

			ClientMetaGame.MetaPlayer.avatarCustomized = JSONUtils.ParseBool ("customized", dict, false);

			ParseAvatar (dict, 
			             out ClientMetaGame.MetaPlayer.gender,
			             out ClientMetaGame.MetaPlayer.skinColor, 
			             ClientMetaGame.MetaPlayer.AvatarCustomization,
			             ClientMetaGame.MetaPlayer.avatarPieceColorCustomization,
			             true);
			
			// Runs after parsing, once the outfit list has been rebuilt.
			ClientMetaGame.MetaPlayer.EnsureDefaultAvatarPiecesAdded ();
		}

		public void ParseAvatar (System.Collections.Generic.Dictionary<string, fsData> dict, 
		                          out Gender gender,
		                          out UnityEngine.Color skinColor, 
		                          System.Collections.Generic.List<AvatarPieceConfig> avatarCustomization,
		                          System.Collections.Generic.Dictionary<GearType, ItemId> avatarPieceColorCustomization,
		                          bool filterItemIds)
		{
			// A missing "female" means Male, and a missing "skin_color" means white.
			gender = JSONUtils.ParseBool ("female", dict, false) ? Gender.Female : Gender.Male;

			int color = JSONUtils.ParseInt ("skin_color", dict, -1);
			if (color != -1) {
				// Unpacks 0xRRGGBB with full alpha, so 0xFF7F00 gives (255, 127, 0, 255).
				UnityEngine.Color32 tmpColor = new UnityEngine.Color32 ((byte)((color >> 16) & 0xFF), 
					(byte)((color >> 8) & 0xFF), 
					(byte)(color & 0xFF), 255);
				skinColor = tmpColor;
			} else {
				skinColor = UnityEngine.Color.white;
			}

			// The outfit list is rebuilt from scratch, but the color dictionary is not cleared;
			// its entries are only overwritten slot by slot.
			avatarCustomization.Clear ();

			if (JSONUtils.ContainsNotNull ("outfit", dict)) {
			
				foreach(FullSerializer.fsData node in dict["outfit"].AsList)
				{
					Dictionary<string, FullSerializer.fsData> pair = node.AsDictionary;
					ItemId itemId = (ItemId)JSONUtils.ParseInt("id", pair, 0);
					
					if(filterItemIds == false || ClientMetaGame.MetaPlayer.inventory.GetItemAmount(itemId) > 0)
					{
						HeroEquippableItemConfig itemConfig = HeroEquippableItemConfigs.GetEquippableItemConfig (itemId);
						
						// The exact-type check accepts only AvatarPieceConfig itself, not
						// subclasses. Anything else is logged and skipped.
						if(itemConfig != null && itemConfig.GetType() == typeof(AvatarPieceConfig))
						{
							avatarCustomization.Add(itemConfig as AvatarPieceConfig);
							
							ItemId customId = (ItemId)JSONUtils.ParseInt("c", pair, 0);
							
							// A color id that is 0 or absent leaves the slot's existing color as
							// it was. With filtering on, so does a color item the player doesn't
							// own.
							if(customId != 0)
							{
								if(filterItemIds == false || ClientMetaGame.MetaPlayer.inventory.GetItemAmount(customId) > 0)
								{
									avatarPieceColorCustomization [ itemConfig.slot ] = customId;
								}
							}
						}
						else
						{
							UnityEngine.Debug.LogError("Item " + itemId + " is not avatar piece!");
						}
					}
				}
			}
		}

		public void ParseMessages(System.Collections.Generic.Dictionary<string, fsData> dict)
		{
			// Keys are thread ids as strings. Keys that don't parse as an int, and threads unknown
			// locally, are skipped.
			foreach(KeyValuePair<string, fsData> threadNode in dict)
			{
				// threadNode.Key == thread id, threadNode.Value == message data

				int threadId = -1;
				if(int.TryParse(threadNode.Key, out threadId))
				{
					System.Collections.Generic.List<FullSerializer.fsData> msgData = threadNode.Value.AsList;

					IngameMessageThread thread = ClientMetaGame.MetaPlayer.ingameMessages.GetMessageThread(threadId);

					if(thread != null)
					{
						foreach(FullSerializer.fsData msgItem in msgData)
						{
							long value = msgItem.AsInt64;

							// Reverses the packing in RequestWriteMessages: the low 32 bits are
							// the timestamp, and the id is taken from the next 24 bits only.
							uint timeStamp = (uint)(value & 0xFFFFFFFFL);
							int msgId = (int)((value >> 32) & 0xFFFFFF);

							// Matches the message by id and creates it if the thread lacks it.
							// Either way it is marked synced, so RequestWriteMessages won't send
							// it again.
							IngameMessage msg = thread.messages.Find( (m) => { return m.id == msgId; } );

							if(msg == null)
							{
								msg = new IngameMessage();
								msg.id = msgId;
								thread.messages.Add ( msg );
							}

							msg.hasBeenSynced = true;
							msg.time = TimeUtil.EpochTimeStampToDateTime( timeStamp );
						}
					}
				}
			}
		}

		/// <summary>
		/// Stores the raw value first, then expands certain ids into per-object flags.
		/// </summary>
		void UpdateValue(int valueId, int value)
		{
			ClientMetaGame.MetaPlayer.gameValues.SetValue ((GameValueId)valueId, value);	

			if(valueId == (int)GameValueId.BuildingStatusUnlock)
			{
				List <BuildingData> buildings = ClientMetaGame.MetaPlayer.buildings;
				for(int i=0;i<buildings.Count;++i)
				{
					// Each building is unlocked by the bit at its config id, and locked otherwise.
					// A building with id 3 is unlocked when value & 8 is non-zero.
					int mask = 1 << buildings[i].config.id;
					buildings[i].SetUnlock ( (value & mask) != 0 );
				}
			}

			// Each id in this range holds 32 tutorial flags. The event index is (offset from
			// TutorialValues0) × 32 + bit, so bit 4 of TutorialValues0 + 1 means event 36. Only
			// bits that name a defined event are applied.
			if (valueId >= (int)GameValueId.TutorialValues0 && 
				valueId <= (int)GameValueId.TutorialValuesLast) {

				for (int i = 0; i < 32; ++i) {
					int eventVal = ((valueId - (int)GameValueId.TutorialValues0) * 32) + i;

					if (System.Enum.IsDefined (typeof(TutorialStatus.Event), (TutorialStatus.Event)eventVal)) {
						int bit = (value >> i) & 0x1;

						if ((bit & 0x1) != 0) {
							ClientMetaGame.MetaPlayer.tutorialStatus.SetTutorialCompleted ((TutorialStatus.Event)eventVal);
						}
					}
				}
			}

			// Story checkpoints use the same 32-flag layout, but without the defined-value check.
			if (valueId >= (int)GameValueId.StoryValues0 &&
			    valueId <= (int)GameValueId.StoryValuesLast) {

				for (int i = 0; i < 32; ++i) {
					int tutorialCheckpoint = ((valueId - (int)GameValueId.StoryValues0) * 32) + i;
					
					int bit = (value >> i) & 0x1;
					
					if ((bit & 0x1) != 0) {
						ClientMetaGame.MetaPlayer.tutorialStatus.SetCheckpointCompleted (tutorialCheckpoint);
					}
				}
			}

			// Cutscenes use the same layout and are also applied without the defined-value check.
			if (valueId >= (int)GameValueId.CutscenesValues0 &&
				valueId <= (int)GameValueId.CutscenesValuesLast) 
			{
				for (int i = 0; i < 32; ++i) {
					int cutsceneBit = ((valueId - (int)GameValueId.CutscenesValues0) * 32) + i;
					
					int bit = (value >> i) & 0x1;
					
					if ((bit & 0x1) != 0) {
						ClientMetaGame.MetaPlayer.tutorialStatus.SetCutsceneCompleted (cutsceneBit);
					}
				}
			}
		}
	}
}
