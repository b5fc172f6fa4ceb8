// Stand-in for the sound engine's AkSoundEngine: records the events posted and the states, switches and RTPC values set, keeps the loaded banks, and ends every event on the next frame (there is no audio).
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using UnityEngine;

public enum AKRESULT { AK_NotImplemented = 0, AK_Success = 1, AK_Fail = 2, AK_InvalidParameter = 31, AK_BankAlreadyLoaded = 54 }

[Flags]
public enum AkCallbackType { AK_EndOfEvent = 0x0001, AK_Duration = 0x0008 }

public static class AkSoundEngine
{
	public const int AK_DEFAULT_POOL_ID = -1;

	/// <summary>
	/// One event or trigger posted to the engine; triggers have playing id 0.
	/// </summary>
	public sealed class PostedEvent
	{
		public string eventName;
		public GameObject gameObject;
		public uint playingID;
		public bool stopped;
	}

	public static readonly List<PostedEvent> posted = new List<PostedEvent>();

	/// <summary>
	/// State group to state, switch group to switch and RTPC name to value; switches and
	/// per-object values are keyed "instanceId/name".
	/// </summary>
	public static readonly Dictionary<string, string> states = new Dictionary<string, string>();
	public static readonly Dictionary<string, string> switches = new Dictionary<string, string>();
	public static readonly Dictionary<string, float> rtpcValues = new Dictionary<string, float>();

	private static readonly HashSet<uint> loadedBanks = new HashSet<uint>();
	private static readonly Dictionary<IntPtr, uint> memoryBanks = new Dictionary<IntPtr, uint>();
	private static uint lastPlayingId;

	/// <summary>
	/// A new run starts with the engine empty.
	/// </summary>
	internal static void Reset()
	{
		posted.Clear();
		states.Clear();
		switches.Clear();
		rtpcValues.Clear();
		loadedBanks.Clear();
		memoryBanks.Clear();
		AkBankManager.Reset();
	}

	public static AKRESULT RegisterGameObj(GameObject gameObject, string name)
	{
		return AKRESULT.AK_Success;
	}

	public static AKRESULT RegisterGameObj(GameObject gameObject, string name, uint listenerMask)
	{
		return AKRESULT.AK_Success;
	}

	public static AKRESULT SetActiveListeners(GameObject gameObject, uint listenerMask)
	{
		return AKRESULT.AK_Success;
	}

	public static uint PostEvent(string eventName, GameObject gameObject, uint flags, AkCallbackManager.EventCallback callback, object cookie = null)
	{
		PostedEvent e = new PostedEvent { eventName = eventName, gameObject = gameObject, playingID = ++lastPlayingId };
		posted.Add(e);
		if (callback != null)
		{
			AkCallbackManager.Enqueue(() =>
			{
				if ((flags & (uint)AkCallbackType.AK_Duration) != 0)
				{
					callback(cookie, AkCallbackType.AK_Duration, new AkCallbackManager.AkDurationCallbackInfo { playingID = e.playingID, fDuration = 0f });
				}
				if ((flags & (uint)AkCallbackType.AK_EndOfEvent) != 0)
				{
					callback(cookie, AkCallbackType.AK_EndOfEvent, new AkCallbackManager.AkEventCallbackInfo { playingID = e.playingID });
				}
			});
		}
		return e.playingID;
	}

	public static AKRESULT PostTrigger(string trigger, GameObject gameObject)
	{
		posted.Add(new PostedEvent { eventName = trigger, gameObject = gameObject });
		return AKRESULT.AK_Success;
	}

	public static void StopPlayingID(uint playingId)
	{
		PostedEvent e = posted.Find(p => p.playingID == playingId && playingId != 0);
		if (e != null)
		{
			e.stopped = true;
		}
	}

	public static AKRESULT SetState(string stateGroup, string state)
	{
		states[stateGroup] = state;
		return AKRESULT.AK_Success;
	}

	public static AKRESULT SetSwitch(string switchGroup, string switchState, GameObject gameObject)
	{
		switches[Key(gameObject, switchGroup)] = switchState;
		return AKRESULT.AK_Success;
	}

	public static AKRESULT SetRTPCValue(string rtpcName, float value)
	{
		rtpcValues[rtpcName] = value;
		return AKRESULT.AK_Success;
	}

	public static AKRESULT SetRTPCValue(string rtpcName, float value, GameObject gameObject)
	{
		rtpcValues[Key(gameObject, rtpcName)] = value;
		return AKRESULT.AK_Success;
	}

	/// <summary>
	/// A bank from memory is known by a hash of its bytes.
	/// </summary>
	public static AKRESULT LoadBank(IntPtr inMemoryBankPtr, uint inMemoryBankSize, out uint bankId)
	{
		bankId = 0;
		if (inMemoryBankPtr == IntPtr.Zero || inMemoryBankSize == 0)
		{
			return AKRESULT.AK_InvalidParameter;
		}
		byte[] bytes = new byte[inMemoryBankSize];
		Marshal.Copy(inMemoryBankPtr, bytes, 0, bytes.Length);
		bankId = Hash(bytes);
		memoryBanks[inMemoryBankPtr] = bankId;
		return loadedBanks.Add(bankId) ? AKRESULT.AK_Success : AKRESULT.AK_BankAlreadyLoaded;
	}

	/// <summary>
	/// Queues the load of a bank by name; the callback gets the result on the next frame.
	/// </summary>
	public static AKRESULT LoadBank(string bankName, AkCallbackManager.BankCallback callback, object cookie, int memPoolId, out uint bankId)
	{
		uint id = Hash(System.Text.Encoding.UTF8.GetBytes(bankName.ToLowerInvariant()));
		bankId = id;
		AkCallbackManager.Enqueue(() =>
		{
			AKRESULT result = loadedBanks.Add(id) ? AKRESULT.AK_Success : AKRESULT.AK_BankAlreadyLoaded;
			if (callback != null)
			{
				callback(id, IntPtr.Zero, result, (uint)memPoolId, cookie);
			}
		});
		return AKRESULT.AK_Success;
	}

	public static AKRESULT UnloadBank(string bankName, IntPtr inMemoryBankPtr)
	{
		uint id;
		if (!memoryBanks.TryGetValue(inMemoryBankPtr, out id))
		{
			id = Hash(System.Text.Encoding.UTF8.GetBytes(bankName.ToLowerInvariant()));
		}
		memoryBanks.Remove(inMemoryBankPtr);
		return loadedBanks.Remove(id) ? AKRESULT.AK_Success : AKRESULT.AK_Fail;
	}

	private static string Key(GameObject gameObject, string name)
	{
		return gameObject == null ? name : gameObject.GetInstanceID() + "/" + name;
	}

	/// <summary>
	/// 32-bit FNV-1, the engine's way of turning names into ids.
	/// </summary>
	private static uint Hash(byte[] bytes)
	{
		uint hash = 2166136261;
		foreach (byte b in bytes)
		{
			hash = unchecked(hash * 16777619) ^ b;
		}
		return hash;
	}
}
