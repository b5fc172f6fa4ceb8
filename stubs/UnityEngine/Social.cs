// Stand-in for the engine's Social API and UnityEngine.SocialPlatforms: no platform account is available, so authentication says so and answers false on the next frame.
using System;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
	public interface IUserProfile
	{
		string userName { get; }
		string id { get; }
	}

	public interface ILocalUser : IUserProfile
	{
		void Authenticate(Action<bool> callback);
		bool authenticated { get; }
	}

	public interface IAchievementDescription
	{
		string id { get; set; }
		string title { get; }
		string achievedDescription { get; }
		string unachievedDescription { get; }
		bool hidden { get; }
		int points { get; }
		Texture2D image { get; }
	}

	public interface IAchievement
	{
		void ReportProgress(Action<bool> callback);
		string id { get; set; }
		double percentCompleted { get; set; }
		bool completed { get; }
		bool hidden { get; }
		DateTime lastReportedDate { get; }
	}
}

namespace UnityEngine
{
	public static class Social
	{
		private sealed class LocalUser : ILocalUser
		{
			public string userName { get { return string.Empty; } }
			public string id { get { return string.Empty; } }
			public bool authenticated { get { return false; } }

			public void Authenticate(Action<bool> callback)
			{
				Debug.Log("[platform] sign-in: no account, not signed in");
				if (callback != null)
				{
					Pump.Later(() => callback(false));
				}
			}
		}

		private sealed class Pump : MonoBehaviour
		{
			private static readonly List<KeyValuePair<int, Action>> queued = new List<KeyValuePair<int, Action>>();
			private static Pump instance;

			internal static void Later(Action action)
			{
				if (instance == null)
				{
					queued.Clear();
					GameObject go = new GameObject("SocialPlatform");
					go.hideFlags = HideFlags.HideInHierarchy;
					DontDestroyOnLoad(go);
					instance = go.AddComponent<Pump>();
				}
				queued.Add(new KeyValuePair<int, Action>(Time.frameCount, action));
			}

			private void Update()
			{
				foreach (KeyValuePair<int, Action> entry in queued.ToArray())
				{
					if (entry.Key < Time.frameCount)
					{
						queued.Remove(entry);
						entry.Value();
					}
				}
			}
		}

		public static ILocalUser localUser { get; } = new LocalUser();

		/// <summary>
		/// The ID and progress are ignored and the callback always gets false; Unity hands the
		/// report to the active social platform.
		/// </summary>
		public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			if (callback != null)
			{
				Pump.Later(() => callback(false));
			}
		}

		public static void ShowAchievementsUI()
		{
		}
	}
}
