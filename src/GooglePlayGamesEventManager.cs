/*
 * Relays Google Play Games sign-in results through static events. Each On method logs a line and
 * raises its event, and does nothing more when there are no subscribers. Because the events are
 * static, handlers stay attached until they unsubscribe.
 */
using System;
using UnityEngine;
using GooglePlayGames.BasicApi;

namespace PrivoTro.DragonFire
{
public class GooglePlayGamesEventManager
{
	public static event Action<string> AccessTokenReceivedEvent;
    public static event Action<string> AuthCodeReceivedEvent;
    public static event Action<CommonStatusCodes> GooglePlayGamesLoginErrorEvent;

    public static void OnGooglePlayGamesLoginError(CommonStatusCodes error)
    {
        Debug.Log("OnGooglePlayGamesAccessTokenError : error = " + error);
        if (GooglePlayGamesLoginErrorEvent != null)
        {
            GooglePlayGamesLoginErrorEvent(error);
        }
    }

    public static void OnGooglePlayGamesAccessTokenReceived(string accessToken)
	{
		// Only the arrival is logged, never the token value itself.
		Debug.Log("OnGooglePlayGamesAccessTokenReceived");
		if(AccessTokenReceivedEvent != null)
		{
			AccessTokenReceivedEvent(accessToken);
		}
	}

    public static void OnGooglePlayGamesAuthCodeReceived(string authCode)
    {
        Debug.Log("OnGooglePlayGamesAuthCodeReceived");
        if (AuthCodeReceivedEvent != null)
        {
            AuthCodeReceivedEvent(authCode);
        }
    }
}
}
