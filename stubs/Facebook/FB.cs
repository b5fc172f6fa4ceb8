// Stand-in for the social SDK's Facebook.Unity: the SDK initializes, but with no network nobody can log in and every request answers with an error.
using System;
using System.Collections.Generic;

namespace Facebook.Unity
{
	public delegate void InitDelegate();

	public delegate void HideUnityDelegate(bool isUnityShown);

	public delegate void FacebookDelegate<T>(T result) where T : IResult;

	public enum HttpMethod { GET, POST, DELETE }

	public interface IResult
	{
		string Error { get; }
		bool Cancelled { get; }
		string RawResult { get; }
	}

	public interface ILoginResult : IResult
	{
	}

	public interface IGraphResult : IResult
	{
		UnityEngine.Texture2D Texture { get; }
	}

	public interface IShareResult : IResult
	{
	}

	public interface IAppInviteResult : IResult
	{
	}

	public interface IAppRequestResult : IResult
	{
	}

	public class AccessToken
	{
		public static AccessToken CurrentAccessToken { get; private set; }

		public string UserId { get; private set; }

		public IEnumerable<string> Permissions { get; private set; }
	}

	public static class AppEventName
	{
		public const string ActivatedApp = "fb_mobile_activate_app";
		public const string CompletedRegistration = "fb_mobile_complete_registration";
		public const string SpentCredits = "fb_mobile_spent_credits";
		public const string AchievedLevel = "fb_mobile_level_achieved";
		public const string UnlockedAchievement = "fb_mobile_achievement_unlocked";
		public const string CompletedTutorial = "fb_mobile_tutorial_completion";
		public const string InitiatedCheckout = "fb_mobile_initiated_checkout";
		public const string Purchased = "fb_mobile_purchase";
	}

	public static class AppEventParameterName
	{
		public const string RegistrationMethod = "fb_registration_method";
		public const string ContentType = "fb_content_type";
		public const string Success = "fb_success";
		public const string Level = "fb_level";
		public const string Description = "fb_description";
		public const string ContentID = "fb_content_id";
		public const string Currency = "fb_currency";
	}

	public static class FB
	{
		private sealed class FailedResult : ILoginResult, IGraphResult, IShareResult, IAppInviteResult, IAppRequestResult
		{
			public string Error { get { return "No network connection"; } }
			public bool Cancelled { get { return false; } }
			public string RawResult { get { return "{\"error\":\"" + Error + "\"}"; } }
			public UnityEngine.Texture2D Texture { get { return null; } }

			public override string ToString()
			{
				return RawResult;
			}
		}

		public static class Mobile
		{
			public static void AppInvite(Uri appLinkUrl, Uri previewImageUrl = null, FacebookDelegate<IAppInviteResult> callback = null)
			{
				callback?.Invoke(new FailedResult());
			}
		}

		public static bool IsInitialized { get; private set; }

		public static bool IsLoggedIn { get { return AccessToken.CurrentAccessToken != null; } }

		public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
		{
			IsInitialized = true;
			onInitComplete?.Invoke();
		}

		/// <summary>
		/// Sends nothing, where the SDK reports the app activation to Facebook.
		/// </summary>
		public static void ActivateApp()
		{
		}

		public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
		{
			callback?.Invoke(new FailedResult());
		}

		public static void LogInWithPublishPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
		{
			callback?.Invoke(new FailedResult());
		}

		/// <summary>
		/// Does nothing, and no one is ever logged in here; the SDK's LogOut clears the current
		/// access token.
		/// </summary>
		public static void LogOut()
		{
		}

		public static void ShareLink(Uri contentURL = null, string contentTitle = "", string contentDescription = "", Uri photoURL = null, FacebookDelegate<IShareResult> callback = null)
		{
			callback?.Invoke(new FailedResult());
		}

		/// <summary>
		/// Records nothing, where the SDK sends the event to Facebook's app events.
		/// </summary>
		public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null)
		{
		}

		public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
		{
			callback?.Invoke(new FailedResult());
		}

		public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback, UnityEngine.WWWForm formData)
		{
			callback?.Invoke(new FailedResult());
		}

		public static void AppRequest(string message, IEnumerable<string> to = null, IEnumerable<object> filters = null, IEnumerable<string> excludeIds = null, int? maxRecipients = null, string data = "", string title = "", FacebookDelegate<IAppRequestResult> callback = null)
		{
			callback?.Invoke(new FailedResult());
		}
	}
}
