using System;
using UnityEngine;

namespace PrivoTro.DragonFire
{
	/// <summary>
	/// Static relay for the Game Center identity signature; the payloads are JSON strings.
	/// </summary>
	public class GameCenterEventManager
	{
		public static event Action<string> SignatureReceivedEvent;
		public static event Action<string> SignatureErrorEvent;

		public static void OnSignatureReceived(string json)
		{
			if (SignatureReceivedEvent != null)
			{
				SignatureReceivedEvent(json);
			}
		}

		public static void OnSignatureError(string json)
		{
			Debug.Log("OnSignatureError : " + json);
			if (SignatureErrorEvent != null)
			{
				SignatureErrorEvent(json);
			}
		}
	}
}
