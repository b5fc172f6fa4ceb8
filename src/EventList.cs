using System.Collections.Generic;

namespace PrivoTro.DragonFire
{
	/// <summary>
	/// The known events, by event id.
	/// </summary>
	public class EventList
	{
		private Dictionary<int, EventData> events = new Dictionary<int, EventData>();

		/// <summary>
		/// Null for an id that was never added.
		/// </summary>
		public EventData GetEvent(int eventId)
		{
			EventData eventData;
			events.TryGetValue(eventId, out eventData);
			return eventData;
		}

		/// <summary>
		/// An id already known keeps its data, player progress included, so a new definition only
		/// overwrites the fields it sets.
		/// </summary>
		public EventData AddEvent(int eventId)
		{
			EventData eventData = GetEvent(eventId);
			if (eventData == null)
			{
				eventData = new EventData(eventId);
				events[eventId] = eventData;
			}
			return eventData;
		}
	}
}
