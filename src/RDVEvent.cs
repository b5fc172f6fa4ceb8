/*
 * Drives the event service through init, start and finish calls, each a POST that carries the
 * caller's callback as request data. Init parses the event list and the player's progress into the
 * Event singleton, then issues a start for event 1 with no callback. Start updates the player's
 * ticket count in the inventory, and finish parses rewards into an ItemList passed to an
 * EventFinishedDelegate. Player progress can attach only to events added earlier in the same init
 * parse.
 */
namespace PrivoTro.DragonFire
{
	using System.Collections.Generic;
	using FullSerializer;
	using UnityEngine.Networking;

	public class RDVEvent : RDVService
	{
		public delegate void EventFinishedDelegate(Error error, ItemList rankingReward);

		public RDVEvent()
			: base("event")
		{
		}

		#region init event
		/// <summary>
		/// Init event service from server
		/// </summary>
		/// <param name="callback"></param>
		public void RequestInitEvent(CallBackDelegate callback)
		{
			string requestUrl = GetServiceURL() + "/init";
			OnDemandSingletonMonoBehaviour<Online>.Instance.request.RunWebRequestRDV(OnlineRequestManager.CreateVallaraPOSTRequest(requestUrl, true, "{}"), OnEventInit, callback, true);
		}


		private void OnEventInit(UnityWebRequest request, object requestData)
		{
			// Parsing and the caller's callback run first; the start request follows whether or
			// not init succeeded, and no caller receives its result.
			ParseResponse(request, requestData, ParseEventInitData, (CallBackDelegate)requestData);
			
			// Start event
			RequestStartEvent(null, 1);
		}

		#endregion

		#region start event
		/// <summary>
		/// Start given event
		/// </summary>
		/// <param name="callback"></param>
		/// <param name="eventId"></param>
		public void RequestStartEvent(CallBackDelegate callback, int eventId)
		{
			string requestUrl = GetServiceURL() + "/events/" + eventId + "/start";

			fsData data = fsData.CreateDictionary();
			// Every start request carries max_hp set to 100.
			data.AsDictionary.Add("max_hp", new fsData(100));
			string jsonData = fsJsonPrinter.CompressedJson(data);

			OnDemandSingletonMonoBehaviour<Online>.Instance.request.RunWebRequestRDV(OnlineRequestManager.CreateVallaraPOSTRequest(requestUrl, true, jsonData), OnEventStart, callback, true);
		}

		private void OnEventStart(UnityWebRequest request, object requestData)
		{
			ParseResponse(request, requestData, ParseEventStartData, (CallBackDelegate)requestData);
		}

		#endregion


		#region finish event
		/// <summary>
		/// Finish given event
		/// </summary>
		/// <param name="callback"></param>
		/// <param name="eventId"></param>
		public void RequestFinishEvent(EventFinishedDelegate callback, int eventId)
		{
			string requestUrl = GetServiceURL() + "/events/" + eventId + "/finish";
			OnDemandSingletonMonoBehaviour<Online>.Instance.request.RunWebRequestRDV(OnlineRequestManager.CreateVallaraPOSTRequest(requestUrl, true, "{}"), OnEventFinish, callback, true);
		}

		private void OnEventFinish(UnityWebRequest request, object requestData)
		{
			Error occurredError = GetServiceErrorFromResponse(request);
			// Stays null when the service reports an error, while a successful response without
			// rewards gives an empty ItemList.
			ItemList rewards = null;

			if (occurredError == Error.NoError)
			{
				Dictionary<string, fsData> responseData = ParseAsDictionary(request.downloadHandler.text);
				rewards = ParseEventFinishData(responseData);
			}

			if (requestData != null)
			{
				((EventFinishedDelegate)requestData)(occurredError, rewards);
			}
		}

		#endregion

		#region parsing
		private void ParseEventInitData(Dictionary<string, fsData> dict)
		{
			// parse all events
			if (dict.ContainsKey("events"))
			{
				List<fsData> eventData = dict["events"].AsList;
				foreach (fsData item in eventData)
				{
					ParseEventData(item.AsDictionary);
				}
			}

			// parse player specific data for events (if play has played any of these)
			if (dict.ContainsKey("player"))
			{
				Dictionary<string, fsData> playerData = dict["player"].AsDictionary;
				if (playerData.ContainsKey("events"))
				{
					List<fsData> playerEvents = playerData["events"].AsList;
					foreach (fsData item in playerEvents)
					{
						ParsePlayerEventData(item.AsDictionary);
					}

				}
			}
		}

		private void ParsePlayerEventData(Dictionary<string, fsData> dict)
		{
			int eventId = JSONUtils.ParseInt("event_id", dict, -1);

			// Progress for an event id that was not added earlier is ignored.
			EventData eventData = Singleton<Event>.Instance.events.GetEvent(eventId);

			if (eventData != null)
			{
				eventData.playerData.levelsBeat = JSONUtils.ParseInt("levels_beat", dict);
				eventData.playerData.lastLevelBeat = JSONUtils.ParseInt("last_beat_level", dict);
				eventData.playerData.hp = JSONUtils.ParseInt("hp", dict);
				eventData.playerData.tokens = JSONUtils.ParseInt("tokens", dict);
				eventData.playerData.finished = JSONUtils.ParseBool("finished", dict);
				// The event is marked as in progress for this player because progress data exists
				// for it.
				eventData.isPlaying = true;
			}
		}

		private void ParseEventData(Dictionary<string, fsData> dict)
		{
			int eventId = JSONUtils.ParseInt("event_id", dict, -1);

			// Entries whose event_id parses as -1 are skipped.
			if (eventId > -1)
			{

				EventData eventData = Singleton<Event>.Instance.events.AddEvent(eventId);
				// Times are read as long and narrowed to uint.
				eventData.startTime = (uint)JSONUtils.ParseLong("start_time", dict);
				eventData.endTime = (uint)JSONUtils.ParseLong("end_time", dict);
				eventData.maxFreeTickets = JSONUtils.ParseInt("max_free_tickets", dict);
				eventData.tickerRecharge = JSONUtils.ParseInt("ticket_recharge", dict);
			}
		}

		private void ParseEventStartData(Dictionary<string, fsData> dict)
		{
			if (dict.ContainsKey("tickets"))
			{
				Dictionary<string, fsData> tickets = dict["tickets"].AsDictionary;
				int itemId = JSONUtils.ParseInt("item_id", tickets);

				// The ticket count replaces the inventory amount rather than adding to it; an item
				// id of 0 or below leaves the inventory untouched.
				if (itemId > 0)
				{
					int count = JSONUtils.ParseInt("quantity", tickets);
					ClientMetaGame.MetaPlayer.inventory.SetItemAmount((ItemId)itemId, count);
				}
			}

		}
		#endregion

		#region event ranking parsing
		private ItemList ParseEventFinishData(Dictionary<string, fsData> dict)
		{
			ItemList itemList = new ItemList();

			//parse player specific data for events (if play has played any of these)
			if (dict.ContainsKey("rewards"))
			{
				// Reward parsing is delegated to the store client, which fills the list created
				// above.
				OnDemandSingletonMonoBehaviour<Online>.Instance.rdvStoreClient.ParseItemListData(dict["rewards"].AsDictionary, itemList);
			}

			return itemList;
		}
		#endregion
	}
}
