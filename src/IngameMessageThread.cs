/*
 * A message thread read from JSON, where list order is playback order. NextMessage and
 * ResetSequence walk that order, and the playNext flags link runs of messages into one sequence.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace PrivoTro.DragonFire
{
	[Serializable]
	public class IngameMessageThread
	{
		public int id;

		public string actorId;

		public string threadTitle;

		public List<IngameMessage> messages = new List<IngameMessage>();

		public static IngameMessageThread MessageThreadFromJson(string json)
		{
			IngameMessageThread thread = JsonUtility.FromJson<IngameMessageThread>(json);
			foreach (IngameMessage message in thread.messages)
			{
				// A missing or zero delay becomes 8 seconds, the same value as
				// IngameMessage.defaultDelay.
				if (message.delay == 0f)
				{
					message.delay = 8f;
				}
			}
			return thread;
		}

		public IngameMessage GetMessageWithId(int id)
		{
			return messages.Find((IngameMessage x) => x.id == id);
		}

		public IngameMessage NextMessage(IngameMessage fromMessage = null)
		{
			// Matches by reference. A null or unknown fromMessage gives index -1 and so returns
			// the first message, and an empty list returns null.
			int nextIndex = messages.FindIndex((IngameMessage x) => x == fromMessage) + 1;
			if (nextIndex >= messages.Count)
			{
				return null;
			}
			return messages[nextIndex];
		}

		public void ResetSequence(int messageId)
		{
			// Resets the starting message and each next one while playNext holds, stopping after
			// the first message whose playNext is false.
			for (IngameMessage message = GetMessageWithId(messageId); message != null; message = ((!message.playNext) ? null : NextMessage(message)))
			{
				if (message.hasBeenRead)
				{
					message.Reset();
				}
			}
		}
	}
}
