/*
 * Sends POST requests to the mobile game server, putting the action, access token, session id and
 * all parameters in the query string and always sending "{}" as the body. RequestStartSession's
 * reply stores the session id and cluster in OnlineConfiguration, and every later URL uses them;
 * until a start succeeds, those calls carry an empty session id and the default host. Each Request
 * method passes its callback to RunWebRequest as the request data, and the matching handler casts
 * it back and calls it with the error read from the response.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Networking;

namespace PrivoTro.DragonFire
{
	public class VallaraMobileSession : RDVService
	{
        public VallaraMobileSession()
        {
        }

        private string GetServiceURL()
        {
            if (string.IsNullOrEmpty(OnlineConfiguration.VallaraMobileCluster))
            {
                return "https://dev-gamesrv-mob.example/";
            }
            return string.Format("https://{0}/", OnlineConfiguration.VallaraMobileCluster);
        }

        /// <summary>
        /// For example, the action "get" with token T and session S gives
        /// "?action=get&amp;ubimobi_access_token=T&amp;game_session_id=S". The token and session id
        /// are inserted unescaped.
        /// </summary>
        private string CreateQuery(string action)
		{
			return "?" + string.Format("action={0}&ubimobi_access_token={1}&game_session_id={2}",
                                       action,
                                       OnlineConfiguration.VallaraMobileAccessToken,
                                       OnlineConfiguration.VallaraMobileSessionId);
        }

        public void RequestStartSession(CallBackDelegate callback)
		{
			string url = GetServiceURL() + CreateQuery("start") + "&productid=" + 682;
			UnityWebRequest request = OnlineRequestManager.CreatePOSTRequest(url, "{}");
			Online.Instance.request.RunWebRequest(request, OnSessionStarted, callback);
		}

		private void OnSessionStarted(UnityWebRequest request, object requestData)
		{
            // The error is computed either way, but configuration changes only on NoError, so a
            // failed start keeps the previous session id and cluster.
            Error error = RDVService.GetServiceErrorFromResponse(request);
			if (error == Error.NoError)
			{
				Dictionary<string, FullSerializer.fsData> sessionData = ParseAsDictionary(request.downloadHandler.text);
                OnlineConfiguration.VallaraMobileSessionId = JSONUtils.ParseString("game_session_id", sessionData, string.Empty);
                OnlineConfiguration.VallaraMobileCluster = JSONUtils.ParseString("cluster", sessionData, string.Empty);
            }
			if (requestData != null)
			{
				((CallBackDelegate)requestData)(error);
			}
		}

    	public void RequestWriteBucket(CallBackDelegate callback, string bucketName, string data)
		{
			// Only the data is URL-escaped; bucketName is inserted as given.
			string url = GetServiceURL() + CreateQuery("set") + "&bucket=" + bucketName + "&data=" + UnityWebRequest.EscapeURL(data);
            UnityWebRequest request = OnlineRequestManager.CreatePOSTRequest(url, "{}");
			Online.Instance.request.RunWebRequest(request, OnBucketWrite, callback);
		}

		private void OnBucketWrite(UnityWebRequest request, object requestData)
		{
			// Without a callback, the response is ignored.
			if (requestData != null)
			{
                Error error = RDVService.GetServiceErrorFromResponse(request);
				((CallBackDelegate)requestData)(error);
			}
		}

        public delegate void OnBucketReadDelegate(Error error, string content);

        /// <summary>
        /// A negative index, the default -1, omits its parameter. For example, startIndex 0 with
        /// endIndex -1 appends only "&amp;start=0".
        /// </summary>
        public void RequestReadBucket(OnBucketReadDelegate callback, string bucketName, int startIndex = -1, int endIndex = -1)
		{
			string url = GetServiceURL() + CreateQuery("get") + "&bucket=" + bucketName;
			if (startIndex >= 0)
				url = url + "&start=" + startIndex;
			if (endIndex >= 0)
				url = url + "&end=" + endIndex;
			UnityWebRequest request = OnlineRequestManager.CreatePOSTRequest(url, "{}");
			Online.Instance.request.RunWebRequest(request, OnBucketRead, callback);
		}

    	private void OnBucketRead(UnityWebRequest request, object requestData)
		{
			if (requestData != null)
			{
                // The raw response text is passed along even when an error is reported.
                Error error = RDVService.GetServiceErrorFromResponse(request);
				((OnBucketReadDelegate)requestData)(error, request.downloadHandler.text);
			}
		}

    	public void RequestCreateBucket(OnBucketReadDelegate callback, string bucketName)
		{
			// Creates a bucket of type "log". The callback reuses OnBucketReadDelegate, so it
			// receives the response text as well.
			string url = GetServiceURL() + CreateQuery("bucket_create") + "&bucket=" + bucketName + "&type=log";
            UnityWebRequest request = OnlineRequestManager.CreatePOSTRequest(url, "{}");
			Online.Instance.request.RunWebRequest(request, OnBucketCreate, callback);
		}

		private void OnBucketCreate(UnityWebRequest request, object requestData)
		{
			if (requestData != null)
			{
                Error error = RDVService.GetServiceErrorFromResponse(request);
				((OnBucketReadDelegate)requestData)(error, request.downloadHandler.text);
			}
		}
	}

}
