using System;
using UnityEngine;

namespace PrivoTro.DragonFire
{
	/// <summary>
	/// Static relay for the mobile account service: the accounts found on the device and the login
	/// ticket of one of them, as JSON strings, or an error text.
	/// </summary>
	public class VallaraMobileEventManager
	{
		public static event Action<string> AccountQueryEvent;
		public static event Action<string> AccountQueryErrorEvent;
		public static event Action<string> LoginCompletedEvent;
		public static event Action<string> LoginErrorEvent;

		public static void OnAccountQuery(string json)
		{
			if (AccountQueryEvent != null)
			{
				AccountQueryEvent(json);
			}
		}

		public static void OnAccountQueryError(string error)
		{
			Debug.Log("OnAccountQueryError : " + error);
			if (AccountQueryErrorEvent != null)
			{
				AccountQueryErrorEvent(error);
			}
		}

		public static void OnLoginCompleted(string json)
		{
			if (LoginCompletedEvent != null)
			{
				LoginCompletedEvent(json);
			}
		}

		public static void OnLoginError(string error)
		{
			Debug.Log("OnLoginError : " + error);
			if (LoginErrorEvent != null)
			{
				LoginErrorEvent(error);
			}
		}
	}
}
