using System;
using System.Collections.Generic;

namespace PrivoTro.DragonFire
{
	public delegate void Callback();
	public delegate void Callback<T>(T arg1);
	public delegate void Callback<T, U>(T arg1, U arg2);
	public delegate void Callback<T, U, V>(T arg1, U arg2, V arg3);

	public enum MessengerMode
	{
		/// <summary>
		/// A message nobody listens to is dropped quietly.
		/// </summary>
		DONT_REQUIRE_LISTENER,
		/// <summary>
		/// A message nobody listens to is an error.
		/// </summary>
		REQUIRE_LISTENER,
	}

	/// <summary>
	/// Thrown by Broadcast: the message has listeners of another signature, or has none while
	/// REQUIRE_LISTENER was asked.
	/// </summary>
	public class BroadcastException : Exception
	{
		public BroadcastException(string message) : base(message)
		{
		}
	}

	/// <summary>
	/// Thrown by AddListener and RemoveListener when the listener's signature differs from the one
	/// the message already has.
	/// </summary>
	public class ListenerException : Exception
	{
		public ListenerException(string message) : base(message)
		{
		}
	}

	/// <summary>
	/// The message hub: listeners are kept by message name, and every form (no argument, one, two
	/// or three) shares one table, so a name carries one signature at a time. Removing a listener
	/// that is not there does nothing.
	/// </summary>
	public static class Messenger
	{
		private static readonly Dictionary<string, Delegate> eventTable = new Dictionary<string, Delegate>();

		/// <summary>
		/// Told the name of every message broadcast, listened to or not.
		/// </summary>
		public static event Callback<string> OnMessageSentMetaCallbacks;

		public static void AddListener(string eventType, Callback handler)
		{
			Add(eventType, handler);
		}

		public static void RemoveListener(string eventType, Callback handler)
		{
			Remove(eventType, handler);
		}

		public static void Broadcast(string eventType, MessengerMode mode = MessengerMode.DONT_REQUIRE_LISTENER)
		{
			Callback callback = Find<Callback>(eventType, mode);
			if (callback != null)
			{
				callback();
			}
			Sent(eventType);
		}

		internal static void Add(string eventType, Delegate handler)
		{
			Delegate current;
			eventTable.TryGetValue(eventType, out current);
			if (current != null && current.GetType() != handler.GetType())
			{
				throw new ListenerException("Listener for \"" + eventType + "\" has signature " + handler.GetType().Name + " but the message has " + current.GetType().Name);
			}
			eventTable[eventType] = Delegate.Combine(current, handler);
		}

		internal static void Remove(string eventType, Delegate handler)
		{
			Delegate current;
			if (!eventTable.TryGetValue(eventType, out current) || current == null)
			{
				return;
			}
			if (current.GetType() != handler.GetType())
			{
				throw new ListenerException("Removing a " + handler.GetType().Name + " listener from \"" + eventType + "\", whose listeners are " + current.GetType().Name);
			}
			Delegate rest = Delegate.Remove(current, handler);
			if (rest == null)
			{
				eventTable.Remove(eventType);
			}
			else
			{
				eventTable[eventType] = rest;
			}
		}

		/// <summary>
		/// The listeners of the message as type D, or null when there are none.
		/// </summary>
		internal static D Find<D>(string eventType, MessengerMode mode) where D : Delegate
		{
			Delegate current;
			if (!eventTable.TryGetValue(eventType, out current) || current == null)
			{
				if (mode == MessengerMode.REQUIRE_LISTENER)
				{
					throw new BroadcastException("Broadcasting \"" + eventType + "\" but nobody listens to it");
				}
				return null;
			}
			D callback = current as D;
			if (callback == null)
			{
				throw new BroadcastException("Broadcasting \"" + eventType + "\" as " + typeof(D).Name + " but its listeners are " + current.GetType().Name);
			}
			return callback;
		}

		internal static void Sent(string eventType)
		{
			Callback<string> meta = OnMessageSentMetaCallbacks;
			if (meta != null)
			{
				meta(eventType);
			}
		}
	}

	public static class Messenger<T>
	{
		public static void AddListener(string eventType, Callback<T> handler)
		{
			Messenger.Add(eventType, handler);
		}

		public static void RemoveListener(string eventType, Callback<T> handler)
		{
			Messenger.Remove(eventType, handler);
		}

		public static void Broadcast(string eventType, T arg1, MessengerMode mode = MessengerMode.DONT_REQUIRE_LISTENER)
		{
			Callback<T> callback = Messenger.Find<Callback<T>>(eventType, mode);
			if (callback != null)
			{
				callback(arg1);
			}
			Messenger.Sent(eventType);
		}
	}

	public static class Messenger<T, U>
	{
		public static void AddListener(string eventType, Callback<T, U> handler)
		{
			Messenger.Add(eventType, handler);
		}

		public static void RemoveListener(string eventType, Callback<T, U> handler)
		{
			Messenger.Remove(eventType, handler);
		}

		public static void Broadcast(string eventType, T arg1, U arg2, MessengerMode mode = MessengerMode.DONT_REQUIRE_LISTENER)
		{
			Callback<T, U> callback = Messenger.Find<Callback<T, U>>(eventType, mode);
			if (callback != null)
			{
				callback(arg1, arg2);
			}
			Messenger.Sent(eventType);
		}
	}

	public static class Messenger<T, U, V>
	{
		public static void AddListener(string eventType, Callback<T, U, V> handler)
		{
			Messenger.Add(eventType, handler);
		}

		public static void RemoveListener(string eventType, Callback<T, U, V> handler)
		{
			Messenger.Remove(eventType, handler);
		}

		public static void Broadcast(string eventType, T arg1, U arg2, V arg3, MessengerMode mode = MessengerMode.DONT_REQUIRE_LISTENER)
		{
			Callback<T, U, V> callback = Messenger.Find<Callback<T, U, V>>(eventType, mode);
			if (callback != null)
			{
				callback(arg1, arg2, arg3);
			}
			Messenger.Sent(eventType);
		}
	}
}
