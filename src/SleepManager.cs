/*
 * Keeps the screen awake while at least one object holds a lock. The first Request saves the
 * current sleep timeout and starts a watchdog coroutine; the last Release restores the timeout and
 * stops it.
 */
namespace PrivoTro.DragonFire
{
	using UnityEngine;
	using System.Collections;
	using System.Collections.Generic;
	using System.Linq;


	public static class SleepManager
	{
		/// <summary>
		/// A set, so requesting twice with the same object needs only one Release.
		/// </summary>
		static HashSet<object>	locks = new HashSet<object>();

		public static void 		Request(object requestingObj)
		{
			locks.Add(requestingObj);
			if(coroutine == null)
			{
				defaultSleepTimeout = Screen.sleepTimeout;
				coroutine = CheckNulls();
				OnDemandSingletonMonoBehaviour<GameManagers>.Instance.StartCoroutine(coroutine);
			}

			// -1 is Unity's SleepTimeout.NeverSleep.
			Screen.sleepTimeout = -1;
		}
		public static void 		Release(object requestingObj)
		{
			locks.Remove(requestingObj);
			if(locks.Count == 0 && coroutine != null)
			{
				Screen.sleepTimeout = defaultSleepTimeout;
				OnDemandSingletonMonoBehaviour<GameManagers>.Instance.StopCoroutine(coroutine);
				coroutine = null;
			}
		}
				
		static IEnumerator	coroutine;
		static int 			defaultSleepTimeout;
		/// <summary>
		/// Every 300 seconds removes null entries from a copy of the set; the copy lets Release
		/// change locks during the loop.
		/// </summary>
		public static IEnumerator 	CheckNulls()
		{
			while(true)
			{
				foreach(var lock1 in locks.ToList())
				{
					if(lock1 == null)
						Release(lock1);
				}

				yield return new WaitForSeconds(300);
			}
		}
	}
}
