/*
 * Registers and unregisters for push through Upsight. It stores the uri an opened notification
 * delivers, such as the one LocalNotificationManager builds, and loads its SceneName scene when
 * the current scene allows it. The scene must be one of three names.
 */
using System;
using System.Collections.Specialized;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace PrivoTro.DragonFire
{
	public class PushNotificationManager  : OnDemandSingletonMonoBehaviour <PushNotificationManager>
	{
		protected override bool DestroyOnLoad { get { return false; } }

		private string deepLinkUri = string.Empty;
		
		protected override void OnAwake ()
		{
			base.OnAwake ();
		}
		
		public void RegisterForPushNotifications()
		{
			Upsight.registerForPushNotifications ();
		}
		
		public void UnRegisterForPushNotifications()
		{
			Upsight.unregisterForPushNotifications ();
		}
		
		public void OnAppOpenedFromPush(string msg)
		{
			deepLinkUri = msg;
			// If the load is blocked now, the uri stays stored for a later LoadDeepLink call.
			if (CanLoadDeepLink ()) {
				LoadDeepLink ();
			}
		}
		
		public void LoadDeepLink()
		{
			string deepLinkScene = GetNotificationDeepLink ();
			if (!string.IsNullOrEmpty(deepLinkScene)) {
				// Only these three scenes can be opened from a link; any other name is ignored.
				if (deepLinkScene.Equals("DailyShopScene") 
				    || deepLinkScene.Equals("DeckBuilder") 
				    ||deepLinkScene.Equals("BoardGameStoreScene")) {
					LevelLoader.LoadScene (deepLinkScene,true);

				}
			}
			// Cleared even when nothing loaded, so a stored uri is acted on at most once.
			ClearNotificationDeepLink ();
		}
		
		private string GetNotificationDeepLink()
		{
			string deepLink = string.Empty;
			Uri parsedUri;
			// A string that does not parse as an absolute uri gives an empty scene name.
			if (!string.IsNullOrEmpty (deepLinkUri) && Uri.TryCreate (deepLinkUri, UriKind.Absolute, out parsedUri)) {
				// A string that is not an absolute uri gives no scene name.
				NameValueCollection uriQueryParams = Utilities.ParseQueryString(parsedUri.Query);
				if (uriQueryParams.Get ("SceneName") != null) {
					deepLink = uriQueryParams.Get ("SceneName");
				}
			}
			return deepLink;
		}
		
		public void ClearNotificationDeepLink ()
		{
			deepLinkUri = string.Empty;
		}

		public bool CanLoadDeepLink()
		{
			Scene scene = SceneManager.GetActiveScene();
			// Blocks loading during the splash and loading scenes and while BattleScene is loaded.
			if (scene.name == "SplashScene" || 
				SceneManager.GetActiveScene().name == "LoadingScene"
			    || Utilities.isSceneLoaded("BattleScene"))
			{
				return false;
			}
			return true;
		}
	}
}
