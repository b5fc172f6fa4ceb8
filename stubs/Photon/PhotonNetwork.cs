// Stand-in for the networking library's PhotonNetwork: an in-process game server with a lobby, the player's own room, an opponent who joins it, and RPCs and serialized views delivered in this process over a link without delay unless a test's own call gives it one.
using System;
using IEnumerator = System.Collections.IEnumerator;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using ExitGames.Client.Photon;
using ExitGames.Client.Photon.LoadBalancing;
using UnityEngine;

public enum CloudRegionCode { eu = 0, us = 1, asia = 2, jp = 3, none = 4, au = 5, usw = 6, sa = 7, cae = 8, kr = 9, @in = 10, ru = 11, rue = 12 }

public enum ConnectionState { Disconnected, Connecting, Connected, Disconnecting, InitializingApplication }

public enum DisconnectCause { ExceptionOnConnect = 1023, DisconnectByServerTimeout = 1041, DisconnectByClientTimeout = 1040, InternalReceiveException = 1039 }

public enum PhotonTargets { All, Others, MasterClient, AllBuffered, OthersBuffered, AllViaServer, AllBufferedViaServer }

public class ServerSettings
{
	public enum HostingOption { NotSet = 0, PhotonCloud = 1, SelfHosted = 2, OfflineMode = 3, BestRegion = 4 }

	public HostingOption HostType = HostingOption.NotSet;
	public CloudRegionCode PreferredRegion;
}

public class NetworkingPeer : PhotonPeer
{
	internal NetworkingPeer()
	{
	}

	public List<CloudRegionCode> AvailableRegions { get; internal set; }

	public CloudRegionCode CloudRegion { get; internal set; }
}

/// <summary>
/// The hidden object whose Update runs the client: it delivers the server's answers and sends
/// the serialized views.
/// </summary>
public class PhotonHandler : MonoBehaviour
{
	private const string BestRegionKey = "PUNCloudBestRegion";

	public static CloudRegionCode BestRegionCodeInPreferences
	{
		get
		{
			CloudRegionCode code;
			return Enum.TryParse(PlayerPrefs.GetString(BestRegionKey, ""), out code) ? code : CloudRegionCode.none;
		}
		set
		{
			if (value == CloudRegionCode.none)
			{
				PlayerPrefs.DeleteKey(BestRegionKey);
			}
			else
			{
				PlayerPrefs.SetString(BestRegionKey, value.ToString());
			}
		}
	}

	private void Update()
	{
		PhotonNetwork.Service();
	}
}

public static class PhotonNetwork
{
	private sealed class Pending
	{
		public int frames;
		public int session;
		public Action action;
	}

	private const int MaxViewIds = 1000;
	private const long ServerClockStartMs = 60000;

	private static readonly List<Pending> pending = new List<Pending>();
	private static readonly HashSet<int> allocatedViewIds = new HashSet<int>();
	private static PhotonHandler handler;
	private static int session;
	private static int roomCounter;
	private static int lastSubId;
	private static float nextSerializeTime;
	private static Opponent opponent;

	public static ServerSettings PhotonServerSettings = new ServerSettings();
	public static bool autoJoinLobby = true;
	public static bool autoCleanUpPlayerObjects = true;
	public static bool isMessageQueueRunning = true;
	public static int sendRate = 20;
	public static int sendRateOnSerialize = 10;

	public static NetworkingPeer networkingPeer { get; } = new NetworkingPeer();

	public static ConnectionState connectionState { get; private set; }

	public static bool connected { get { return connectionState == ConnectionState.Connected; } }

	public static Room room { get; private set; }

	public static bool inRoom { get { return room != null; } }

	public static TypedLobby lobby { get; private set; } = TypedLobby.Default;

	public static bool insideLobby { get; private set; }

	public static PhotonPlayer player { get; } = new PhotonPlayer(true, -1);

	public static PhotonPlayer[] playerList { get { return room == null ? new PhotonPlayer[0] : room.players.ToArray(); } }

	public static bool isMasterClient { get { return room != null && room.masterClientId == player.ID; } }

	/// <summary>
	/// The server's clock in seconds; it counts milliseconds in 32 bits, so it wraps like the real
	/// one. 0 while not connected.
	/// </summary>
	public static double time
	{
		get { return connected ? (uint)(ServerClockStartMs + (long)(Time.realtimeSinceStartup * 1000f)) / 1000.0 : 0.0; }
	}

	public static bool ConnectUsingSettings(string gameVersion)
	{
		if (connectionState != ConnectionState.Disconnected)
		{
			Debug.LogWarning("ConnectUsingSettings() failed. Can only connect while in state 'Disconnected'. Current state: " + connectionState);
			return false;
		}
		session++;
		connectionState = ConnectionState.Connecting;
		CloudRegionCode region = PhotonServerSettings.PreferredRegion;
		// No regions are pinged here. The stored best region, or else PreferredRegion, is used and
		// listed as the only available one, where the real client pings regions to choose.
		if (PhotonServerSettings.HostType == ServerSettings.HostingOption.BestRegion)
		{
			if (PhotonHandler.BestRegionCodeInPreferences != CloudRegionCode.none)
			{
				region = PhotonHandler.BestRegionCodeInPreferences;
			}
			PhotonHandler.BestRegionCodeInPreferences = region;
		}
		networkingPeer.CloudRegion = region;
		networkingPeer.AvailableRegions = PhotonServerSettings.HostType == ServerSettings.HostingOption.BestRegion ? new List<CloudRegionCode> { region } : null;
		Later(1, () =>
		{
			connectionState = ConnectionState.Connected;
			ArriveOnMaster();
		});
		return true;
	}

	public static void OverrideBestCloudServer(CloudRegionCode region)
	{
		PhotonHandler.BestRegionCodeInPreferences = region;
	}

	public static void Disconnect()
	{
		if (connectionState == ConnectionState.Disconnected)
		{
			return;
		}
		bool wasInRoom = room != null;
		LeaveRoomNow();
		insideLobby = false;
		connectionState = ConnectionState.Disconnected;
		session++;
		Later(1, () =>
		{
			if (wasInRoom)
			{
				Send("OnLeftRoom", null);
			}
			Send("OnDisconnectedFromPhoton", null);
		}, true);
	}

	public static bool JoinLobby(TypedLobby typedLobby)
	{
		if (!connected || inRoom)
		{
			Debug.LogError("JoinLobby() failed. Can only join a lobby when connected to the Master Server.");
			return false;
		}
		lobby = typedLobby ?? TypedLobby.Default;
		Later(1, JoinLobbyNow);
		return true;
	}

	public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
	{
		if (!connected || inRoom)
		{
			Debug.LogError("CreateRoom failed. Client is not on Master Server or is not yet ready to call operations.");
			return false;
		}
		RoomOptions options = roomOptions ?? new RoomOptions();
		string name = string.IsNullOrEmpty(roomName) ? "room-" + (++roomCounter) : roomName;
		Later(1, () =>
		{
			room = new Room(name, options);
			nextSerializeTime = 0f;
			room.players.Add(player);
			player.ID = room.nextActorId++;
			room.masterClientId = player.ID;
			insideLobby = false;
			Send("OnCreatedRoom", null);
			Send("OnJoinedRoom", null);
			// The real server adds no one. Here an opponent joins two ticks later if the room has
			// space and is still joined.
			Later(2, OpponentJoins);
		});
		return true;
	}

	/// <summary>
	/// The only rooms on this server are the player's own, so there is none to join: the answer
	/// is the server's "game does not exist".
	/// </summary>
	public static bool JoinRoom(string roomName)
	{
		if (!connected || inRoom)
		{
			Debug.LogError("JoinRoom failed. Client is not on Master Server or is not yet ready to call operations.");
			return false;
		}
		Later(1, () => Send("OnPhotonJoinRoomFailed", new object[] { (short)32758, "Game does not exist" }));
		return true;
	}

	public static bool JoinRandomRoom(Hashtable expectedCustomRoomProperties, byte expectedMaxPlayers, MatchmakingMode matchingType, TypedLobby typedLobby, string sqlLobbyFilter, string[] expectedUsers = null)
	{
		if (!connected || inRoom)
		{
			Debug.LogError("JoinRandomRoom failed. Client is not on Master Server or is not yet ready to call operations.");
			return false;
		}
		// Random matchmaking never finds a room here, where the real server joins an open one that
		// matches.
		Later(1, () => Send("OnPhotonRandomJoinFailed", new object[] { (short)32760, "No match found" }));
		return true;
	}

	public static bool LeaveRoom()
	{
		if (!inRoom)
		{
			Debug.LogWarning("PhotonNetwork.room is null. You don't have to call LeaveRoom() when you're not in one.");
			return false;
		}
		LeaveRoomNow();
		Later(1, () =>
		{
			Send("OnLeftRoom", null);
			ArriveOnMaster();
		});
		return true;
	}

	/// <summary>
	/// Anyone in the room may take the master role here, at once and with no
	/// OnMasterClientSwitched. In the real library only the master client can do this, through the
	/// server.
	/// </summary>
	public static bool SetMasterClient(PhotonPlayer masterClientPlayer)
	{
		if (!inRoom || masterClientPlayer == null || !room.players.Contains(masterClientPlayer))
		{
			return false;
		}
		room.masterClientId = masterClientPlayer.ID;
		return true;
	}

	/// <summary>
	/// Requests nothing; time comes from this device's own clock.
	/// </summary>
	public static void FetchServerTimestamp()
	{
	}

	public static int GetPing()
	{
		return networkingPeer.RoundTripTime;
	}

	/// <summary>
	/// Test hook: this device's link takes that many milliseconds there and back, so the
	/// round trip reads so and what the other device sends arrives half of it old. Nothing in the
	/// game or its start calls this.
	/// </summary>
	public static void testSetLinkDelay(int milliseconds)
	{
		networkingPeer.RoundTripTime = milliseconds;
	}

	/// <summary>
	/// The stamp of what arrives from the other device now: the server's time when it was sent.
	/// </summary>
	private static PhotonMessageInfo Arriving()
	{
		return new PhotonMessageInfo(time - networkingPeer.RoundTripTime / 2000.0);
	}

	public static int AllocateViewID()
	{
		for (int n = 0; n < MaxViewIds - 1; n++)
		{
			lastSubId = lastSubId % (MaxViewIds - 1) + 1;
			int id = player.ID * MaxViewIds + lastSubId;
			if (allocatedViewIds.Add(id))
			{
				return id;
			}
		}
		throw new Exception("AllocateViewID() failed. User " + player.ID + " is out of subIds, as all viewIDs are used.");
	}

	public static void UnAllocateViewID(int viewID)
	{
		allocatedViewIds.Remove(viewID);
	}

	public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, byte group)
	{
		if (!inRoom)
		{
			Debug.LogError("Failed to Instantiate prefab: " + prefabName + ". Client should be in a room.");
			return null;
		}
		GameObject prefab = Resources.Load<GameObject>(prefabName);
		if (prefab == null)
		{
			Debug.LogError("Failed to Instantiate prefab: " + prefabName + ". Verify the Prefab is in a Resources folder.");
			return null;
		}
		// Only this device gets the object and the opponent is sent nothing, where the real call
		// creates it on every client in the room.
		GameObject go = UnityEngine.Object.Instantiate(prefab, position, rotation);
		foreach (PhotonView view in go.GetComponentsInChildren<PhotonView>(true))
		{
			view.viewID = AllocateViewID();
		}
		return go;
	}

	internal static void RPC(PhotonView view, string methodName, PhotonTargets target, object[] parameters)
	{
		if (!inRoom)
		{
			Debug.LogError("RPC method '" + methodName + "' not sent: RPCs can only be sent and received by clients in a room.");
			return;
		}
		object[] args = parameters ?? new object[0];
		// AllViaServer runs at once like All, and buffered targets are kept for no later joiner.
		// The real server echoes ViaServer calls back and replays buffered ones.
		bool local = target != PhotonTargets.Others && target != PhotonTargets.OthersBuffered && (target != PhotonTargets.MasterClient || isMasterClient);
		bool remote = target != PhotonTargets.MasterClient || !isMasterClient;
		PhotonMessageInfo info = new PhotonMessageInfo(time);
		int viewId = view.viewID;
		if (local)
		{
			ExecuteRpc(view, methodName, args, info);
		}
		if (remote)
		{
			foreach (PhotonView copy in UnityEngine.Object.FindObjectsOfType<PhotonView>())
			{
				if (copy != view && copy.viewID == viewId)
				{
					ExecuteRpc(copy, methodName, args.Select(PhotonPeer.Transfer).ToArray(), info);
				}
			}
			Opponent other = opponent;
			if (other != null)
			{
				object[] sent = args.Select(PhotonPeer.Transfer).ToArray();
				Later(1, () => other.Receive(view, methodName, sent));
			}
		}
	}

	/// <summary>
	/// An RPC the opponent's device sent on one of the views: it runs on this device's copies.
	/// </summary>
	internal static void RemoteRpc(int viewId, string methodName, object[] args)
	{
		PhotonMessageInfo info = Arriving();
		foreach (PhotonView copy in UnityEngine.Object.FindObjectsOfType<PhotonView>().Where(v => v.viewID == viewId))
		{
			ExecuteRpc(copy, methodName, args.Select(PhotonPeer.Transfer).ToArray(), info);
		}
	}

	/// <summary>
	/// An object the opponent's device instantiated over the network: this device makes its copy
	/// with the view id the other device allocated.
	/// </summary>
	internal static PhotonView RemoteInstantiate(string prefabName, int viewId)
	{
		GameObject go = UnityEngine.Object.Instantiate(Resources.Load<GameObject>(prefabName), Vector3.zero, Quaternion.identity);
		PhotonView view = go.GetComponent<PhotonView>();
		view.viewID = viewId;
		return view;
	}

	private static void ExecuteRpc(PhotonView view, string methodName, object[] args, PhotonMessageInfo info)
	{
		bool found = false;
		foreach (MonoBehaviour mb in view.GetComponents<MonoBehaviour>())
		{
			foreach (MethodInfo method in mb.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
			{
				if (method.Name != methodName || !method.IsDefined(typeof(PunRPC), true))
				{
					continue;
				}
				ParameterInfo[] ps = method.GetParameters();
				object[] call = args;
				if (ps.Length == args.Length + 1 && ps[args.Length].ParameterType == typeof(PhotonMessageInfo))
				{
					call = args.Concat(new object[] { info }).ToArray();
				}
				else if (ps.Length != args.Length)
				{
					continue;
				}
				found = true;
				object result = Invoke(mb, method, call);
				if (result is IEnumerator)
				{
					mb.StartCoroutine((IEnumerator)result);
				}
			}
		}
		if (!found)
		{
			Debug.LogError("PhotonView with ID " + view.viewID + " has no method \"" + methodName + "\" marked with the [PunRPC] property that takes " + args.Length + " argument(s).");
		}
	}

	private static object Invoke(MonoBehaviour target, MethodInfo method, object[] args)
	{
		try
		{
			return method.Invoke(target, args);
		}
		catch (TargetInvocationException e)
		{
			Debug.LogException(e.InnerException ?? e);
		}
		catch (ArgumentException e)
		{
			Debug.LogException(e);
		}
		return null;
	}

	internal static void MirrorToOpponent(Hashtable changed)
	{
		Later(1, () =>
		{
			if (room == null)
			{
				return;
			}
			foreach (PhotonPlayer other in room.players)
			{
				if (!other.IsLocal)
				{
					PhotonPlayer.Merge(other.CustomProperties, changed);
				}
			}
		});
	}

	/// <summary>
	/// Runs once per frame from PhotonHandler: answers that are due, then the views' send tick.
	/// </summary>
	internal static void Service()
	{
		if (!isMessageQueueRunning)
		{
			return;
		}
		foreach (Pending p in pending.ToArray())
		{
			if (--p.frames > 0)
			{
				continue;
			}
			pending.Remove(p);
			if (p.session < 0 || p.session == session)
			{
				p.action();
			}
		}
		if (room != null && Time.realtimeSinceStartup >= nextSerializeTime)
		{
			nextSerializeTime = Time.realtimeSinceStartup + 1f / Mathf.Max(1, sendRateOnSerialize);
			SerializeViews();
		}
		if (opponent != null)
		{
			opponent.Tick();
		}
	}

	private static void SerializeViews()
	{
		PhotonView[] views = UnityEngine.Object.FindObjectsOfType<PhotonView>();
		foreach (PhotonView view in views)
		{
			PhotonMessageInfo info = new PhotonMessageInfo(time);
			PhotonStream written = new PhotonStream(true, null);
			if (view.viewID != 0 && opponent != null && view.ownerId == opponent.ID)
			{
				opponent.Write(view, written, info);
				if (written.Count > 0)
				{
					view.Serialize(new PhotonStream(false, written.data.Select(PhotonPeer.Transfer)), Arriving());
				}
				continue;
			}
			if (view.viewID == 0 || !view.isMine)
			{
				continue;
			}
			view.Serialize(written, info);
			if (written.Count == 0)
			{
				continue;
			}
			foreach (PhotonView copy in views)
			{
				if (copy != view && copy.viewID == view.viewID && !copy.isMine)
				{
					copy.Serialize(new PhotonStream(false, written.data.Select(PhotonPeer.Transfer)), info);
				}
			}
		}
	}

	private static void Later(int frames, Action action, bool anySession = false)
	{
		if (handler == null)
		{
			GameObject go = new GameObject("PhotonMono");
			go.hideFlags = HideFlags.HideInHierarchy;
			UnityEngine.Object.DontDestroyOnLoad(go);
			handler = go.AddComponent<PhotonHandler>();
		}
		pending.Add(new Pending { frames = frames, session = anySession ? -1 : session, action = action });
	}

	private static void Send(string callback, object argument)
	{
		PlayerLoop.BroadcastApplicationMessage(callback, argument);
	}

	private static void ArriveOnMaster()
	{
		if (autoJoinLobby)
		{
			JoinLobbyNow();
		}
		else
		{
			Send("OnConnectedToMaster", null);
		}
	}

	private static void JoinLobbyNow()
	{
		insideLobby = true;
		Send("OnJoinedLobby", null);
	}

	private static void LeaveRoomNow()
	{
		room = null;
		opponent = null;
		player.ID = -1;
	}

	private static void OpponentJoins()
	{
		if (room == null || (room.MaxPlayers != 0 && room.PlayerCount >= room.MaxPlayers))
		{
			return;
		}
		PhotonPlayer opponent = new PhotonPlayer(false, room.nextActorId++);
		PhotonPlayer.Merge(opponent.CustomProperties, player.CustomProperties);
		room.players.Add(opponent);
		PhotonNetwork.opponent = new Opponent(opponent);
		Send("OnPhotonPlayerConnected", opponent);
	}
}
