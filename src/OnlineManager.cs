/*
 * Declares the callback signature for a Vallara Mobile init result, which takes a success flag,
 * plus enums for online errors, connection state and login type. ErrorNone is zero, so a default
 * OnlineError reads as no error.
 */
using UnityEngine;

namespace PrivoTro.DragonFire
{
	public delegate void OnVallaraMobileInit(bool successful);
	public enum OnlineError
	{
		ErrorNone = 0,
		ErrorNoConnection = 1,
		ErrorNoAuthentication = 2,
		ErrorInvalidOperation = 3,
		ErrorNotFound = 4,
		ErrorIllegalOperation = 5,
        ErrorServerError = 6,

		ErrorUnknown = 6
	}

	public enum OnlineState
	{
		StateNone,
		StateConnecting,
		StateConnected
	}
	
	public enum VallaraLoginType
	{
		LoginNone,
		LoginEditor,
		LoginGameCenter,
		LoginGooglePlayGames,
		LoginVallaraMobile
	}
}
