// Stand-in for the networking library's PhotonView, PhotonStream, PhotonMessageInfo, [PunRPC], PhotonPlayer and Room.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using ExitGames.Client.Photon;
using ExitGames.Client.Photon.LoadBalancing;
using UnityEngine;

[System.AttributeUsage(System.AttributeTargets.Method)]
public class PunRPC : System.Attribute
{
}

public struct PhotonMessageInfo
{
	public readonly double timestamp;

	internal PhotonMessageInfo(double timestamp)
	{
		this.timestamp = timestamp;
	}
}

public class PhotonStream
{
	internal readonly List<object> data;
	private int readIndex;

	internal PhotonStream(bool write, IEnumerable<object> incoming)
	{
		isWriting = write;
		data = incoming == null ? new List<object>() : incoming.ToList();
	}

	public bool isWriting { get; private set; }

	internal int Count { get { return data.Count; } }

	public void SendNext(object obj)
	{
		if (!isWriting)
		{
			Debug.LogError("Error: you cannot write/send to a stream that is being read!");
			return;
		}
		data.Add(obj);
	}

	public object ReceiveNext()
	{
		if (isWriting)
		{
			Debug.LogError("Error: you cannot read this stream that you are writing!");
			return null;
		}
		return data[readIndex++];
	}
}

public class PhotonView : MonoBehaviour
{
	[SerializeField]
	private int viewIdField;
	public int ownerId;

	/// <summary>
	/// Setting the id also sets the owner: the actor number is the id divided by 1000.
	/// </summary>
	public int viewID
	{
		get { return viewIdField; }
		set
		{
			ownerId = value / 1000;
			viewIdField = value;
		}
	}

	public bool isMine { get { return ownerId == PhotonNetwork.player.ID || (ownerId == 0 && PhotonNetwork.isMasterClient); } }

	public void RPC(string methodName, PhotonTargets target, params object[] parameters)
	{
		PhotonNetwork.RPC(this, methodName, target, parameters);
	}

	/// <summary>
	/// The opponent in this process does not object, so the view is taken over at once.
	/// </summary>
	public void RequestOwnership()
	{
		ownerId = PhotonNetwork.player.ID;
	}

	/// <summary>
	/// Runs OnPhotonSerializeView of each component of this object that has one, in order, on the
	/// same stream.
	/// </summary>
	internal void Serialize(PhotonStream stream, PhotonMessageInfo info)
	{
		foreach (MonoBehaviour mb in GetComponents<MonoBehaviour>())
		{
			MethodInfo method = mb.GetType().GetMethod("OnPhotonSerializeView", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new[] { typeof(PhotonStream), typeof(PhotonMessageInfo) }, null);
			if (method != null)
			{
				try
				{
					method.Invoke(mb, new object[] { stream, info });
				}
				catch (TargetInvocationException e)
				{
					Debug.LogException(e.InnerException ?? e);
				}
			}
		}
	}
}

public static class PhotonGameObjectExtensions
{
	public static PhotonView GetPhotonView(this GameObject go)
	{
		return go.GetComponent<PhotonView>();
	}
}

public class PhotonPlayer
{
	private readonly bool isLocal;

	internal PhotonPlayer(bool isLocal, int actorId)
	{
		this.isLocal = isLocal;
		ID = actorId;
	}

	public int ID { get; internal set; }

	public bool IsLocal { get { return isLocal; } }

	public bool IsMasterClient { get { return PhotonNetwork.room != null && PhotonNetwork.room.masterClientId == ID; } }

	public Hashtable CustomProperties { get; set; } = new Hashtable();

	/// <summary>
	/// Merges the given properties into this player's (a null value removes its key). The local
	/// player's changes reach the opponent a frame later.
	/// </summary>
	public void SetCustomProperties(Hashtable propertiesToSet, Hashtable expectedValues = null, bool webForward = false)
	{
		if (propertiesToSet == null)
		{
			return;
		}
		Hashtable changed = new Hashtable();
		foreach (KeyValuePair<object, object> entry in propertiesToSet)
		{
			changed[entry.Key] = entry.Value;
		}
		Merge(CustomProperties, changed);
		if (isLocal && PhotonNetwork.inRoom)
		{
			PhotonNetwork.MirrorToOpponent(changed);
		}
	}

	internal static void Merge(Hashtable target, Hashtable changes)
	{
		foreach (KeyValuePair<object, object> entry in changes.ToList())
		{
			if (entry.Value == null)
			{
				target.Remove(entry.Key);
			}
			else
			{
				target[entry.Key] = entry.Value;
			}
		}
	}

	public override string ToString()
	{
		return string.Format("#{0:00}{1}", ID, IsMasterClient ? "(master)" : "");
	}
}

public class Room
{
	internal readonly List<PhotonPlayer> players = new List<PhotonPlayer>();
	internal int masterClientId;
	internal int nextActorId = 1;

	internal Room(string name, RoomOptions options)
	{
		Name = name;
		IsOpen = options.IsOpen;
		IsVisible = options.IsVisible;
		MaxPlayers = options.MaxPlayers;
	}

	public string Name { get; private set; }

	public bool IsOpen { get; set; }

	public bool IsVisible { get; set; }

	internal byte MaxPlayers { get; private set; }

	public int PlayerCount { get { return players.Count; } }
}

namespace Photon
{
	public class MonoBehaviour : UnityEngine.MonoBehaviour
	{
		public PhotonView photonView { get { return GetComponent<PhotonView>(); } }
	}
}
