// Stand-in for the networking library's client types: Hashtable, PhotonPeer with custom type registration, the debug level, and the lobby and room option types.
using System;
using System.Collections.Generic;

namespace ExitGames.Client.Photon
{
	public enum DebugLevel : byte { OFF = 0, ERROR = 1, WARNING = 2, INFO = 3, ALL = 5 }

	public delegate byte[] SerializeMethod(object customObject);

	public delegate object DeserializeMethod(byte[] serializedCustomObject);

	/// <summary>
	/// Property table whose indexer answers null for a missing key, as the library's does.
	/// </summary>
	public class Hashtable : Dictionary<object, object>
	{
		public new object this[object key]
		{
			get
			{
				object value;
				TryGetValue(key, out value);
				return value;
			}
			set { base[key] = value; }
		}
	}

	public class PhotonPeer
	{
		private sealed class CustomType
		{
			public byte code;
			public SerializeMethod serialize;
			public DeserializeMethod deserialize;
		}

		private static readonly Dictionary<Type, CustomType> customTypes = new Dictionary<Type, CustomType>();

		internal PhotonPeer()
		{
		}

		public int RoundTripTime { get; internal set; }

		public int TimePingInterval { get; set; } = 1000;

		public DebugLevel DebugOut { get; set; } = DebugLevel.ERROR;

		public static bool RegisterType(Type customType, byte code, SerializeMethod serializeMethod, DeserializeMethod constructor)
		{
			if (customTypes.ContainsKey(customType))
			{
				return false;
			}
			foreach (CustomType registered in customTypes.Values)
			{
				if (registered.code == code)
				{
					return false;
				}
			}
			customTypes[customType] = new CustomType { code = code, serialize = serializeMethod, deserialize = constructor };
			return true;
		}

		/// <summary>
		/// What the other side receives for a value: registered custom types go through their
		/// serialize and deserialize methods, as they would over the wire.
		/// </summary>
		internal static object Transfer(object value)
		{
			CustomType type;
			if (value != null && customTypes.TryGetValue(value.GetType(), out type))
			{
				return type.deserialize(type.serialize(value));
			}
			return value;
		}
	}
}

namespace ExitGames.Client.Photon.LoadBalancing
{
	public enum LobbyType : byte { Default = 0, SqlLobby = 2, AsyncRandomLobby = 3 }

	public enum MatchmakingMode : byte { FillRoom = 0, SerialMatching = 1, RandomMatching = 2 }

	public class TypedLobby
	{
		public static readonly TypedLobby Default = new TypedLobby();

		public string Name;
		public LobbyType Type;

		public TypedLobby()
		{
			Name = string.Empty;
			Type = LobbyType.Default;
		}

		public TypedLobby(string name, LobbyType type)
		{
			Name = name;
			Type = type;
		}
	}

	public class RoomOptions
	{
		public bool IsVisible = true;
		public bool IsOpen = true;
		public byte MaxPlayers;
		public Hashtable CustomRoomProperties;
		public string[] CustomRoomPropertiesForLobby;
	}
}
