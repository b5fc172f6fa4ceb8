// Stand-in for the games services plugin (GooglePlayGames): the player is never signed in, so every request answers "sign in required".
using System;

namespace GooglePlayGames.BasicApi
{
	public enum CommonStatusCodes
	{
		SuccessCached = -1,
		Success = 0,
		ServiceMissing = 1,
		SignInRequired = 4,
		InvalidAccount = 5,
		NetworkError = 7,
		InternalError = 8,
		Canceled = 16
	}

	public class PlayerStats
	{
	}
}

namespace GooglePlayGames
{
	using GooglePlayGames.BasicApi;

	public class PlayGamesPlatform
	{
		public static PlayGamesPlatform Instance { get; } = new PlayGamesPlatform();

		public static bool DebugLogEnabled { get; set; }

		public static PlayGamesPlatform Activate()
		{
			return Instance;
		}

		public void GetPlayerStats(Action<CommonStatusCodes, PlayerStats> callback)
		{
			callback(CommonStatusCodes.SignInRequired, new PlayerStats());
		}

		public void GetServerAuthCode(Action<CommonStatusCodes, string> callback)
		{
			callback(CommonStatusCodes.SignInRequired, null);
		}

		public void SignOut()
		{
		}

		public string GetUserDisplayName()
		{
			return string.Empty;
		}
	}
}
