// Stand-in for the sound engine integration's AkCallbackManager, AkBankManager and the AkGameObj and AkEvent components: callbacks are delivered by a hidden object on the frame after they were queued.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class AkCallbackManager
{
	public delegate void EventCallback(object in_cookie, AkCallbackType in_type, object in_info);

	public delegate void BankCallback(uint in_bankID, IntPtr in_InMemoryBankPtr, AKRESULT in_eLoadResult, uint in_memPoolId, object in_Cookie);

	public class AkEventCallbackInfo
	{
		public uint playingID;
	}

	public class AkDurationCallbackInfo : AkEventCallbackInfo
	{
		/// <summary>
		/// In milliseconds.
		/// </summary>
		public float fDuration;
	}

	private sealed class Pump : MonoBehaviour
	{
		private void LateUpdate()
		{
			PostCallbacks();
		}
	}

	private static readonly List<KeyValuePair<int, Action>> queued = new List<KeyValuePair<int, Action>>();
	private static Pump pump;

	internal static void Enqueue(Action callback)
	{
		if (pump == null)
		{
			queued.Clear();
			GameObject go = new GameObject("AkCallbackManager");
			go.hideFlags = HideFlags.HideInHierarchy;
			UnityEngine.Object.DontDestroyOnLoad(go);
			pump = go.AddComponent<Pump>();
		}
		queued.Add(new KeyValuePair<int, Action>(Time.frameCount, callback));
	}

	private static void PostCallbacks()
	{
		foreach (KeyValuePair<int, Action> entry in queued.ToArray())
		{
			if (entry.Key >= Time.frameCount)
			{
				continue;
			}
			queued.Remove(entry);
			try
			{
				entry.Value();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
		}
	}
}

public class AkBankHandle
{
	public readonly string bankName;
	internal int refCount;

	internal AkBankHandle(string name)
	{
		bankName = name;
	}
}

/// <summary>
/// Counts the loads of each bank by name; the bank is unloaded from the engine when the count
/// returns to zero.
/// </summary>
public static class AkBankManager
{
	private static readonly Dictionary<string, AkBankHandle> banks = new Dictionary<string, AkBankHandle>();

	public static void LoadBankAsync(string name, AkCallbackManager.BankCallback callback = null)
	{
		AkBankHandle handle;
		if (!banks.TryGetValue(name, out handle))
		{
			handle = new AkBankHandle(name);
			banks.Add(name, handle);
			uint bankId;
			AkSoundEngine.LoadBank(name, callback, handle, AkSoundEngine.AK_DEFAULT_POOL_ID, out bankId);
		}
		handle.refCount++;
	}

	internal static void Reset()
	{
		banks.Clear();
	}

	public static void UnloadBank(string name)
	{
		AkBankHandle handle;
		if (banks.TryGetValue(name, out handle) && --handle.refCount <= 0)
		{
			banks.Remove(name);
			AkSoundEngine.UnloadBank(name, IntPtr.Zero);
		}
	}
}

public class AkGameObj : MonoBehaviour
{
	public int listenerMask = 1;
}

public class AkEvent : MonoBehaviour
{
	public List<int> triggerList = new List<int>();
}
