/*
 * Fetches the server clock from the time service and records how far the device clock is from it.
 * The stored offset lives in OnlineConfiguration.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using FullSerializer;

namespace PrivoTro.DragonFire {
	public class RDVTimeService : RDVService {
		public RDVTimeService() : base("timeservice") {
		}

		public delegate void OnTimeReceovedDelegate(OnlineError error, uint time);

		public void RequestTime(OnTimeReceovedDelegate callback) {
			string funcURL = GetServiceURL() + "/time";
			OnDemandSingletonMonoBehaviour<Online>.Instance.request.RunServiceRequestRDV(OnlineRequestManager.CreateVallaraGETRequest(funcURL, false), OnTimeReceived, callback, false);
		}

		/// <summary>
		/// Uses request-manager errors rather than service errors. time stays 0 when the request
		/// fails or the body is not a JSON object.
		/// </summary>
		public void OnTimeReceived(UnityWebRequest request, object requestData) {			
			OnlineError error = OnlineRequestManager.GetErrorFromResponse(request);
			uint time = 0;
			if ( error == OnlineError.ErrorNone ) {
				fsData data = fsJsonParser.Parse(request.downloadHandler.text);
				if (data != null && data.IsDictionary) {
					Dictionary<string, fsData> dict = data.AsDictionary;
					time = ParseTime(dict);
				}
			}

			if( requestData != null ) {
				((OnTimeReceovedDelegate)requestData)(error, time);
			}
		}

		/// <summary>
		/// Adds 2 seconds to the server time, then stores device minus server time as the delta. It
		/// broadcasts OnOnLineTimeUpdated only when the delta changed. For example, device 1000 and
		/// server 995 give 997 and a delta of 3. A time of 0 leaves the delta alone.
		/// </summary>
		public uint ParseTime(Dictionary<string, fsData> dict) {
			DateTime UTCBaseTime = new DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
			uint deviceTime = (uint)(DateTime.UtcNow - UTCBaseTime).TotalSeconds;
			uint time = (uint)JSONUtils.ParseInt("time", dict, 0);
			if (time > 0) {
				time += 2;
				int deltaTime = (int)(deviceTime - time);
				if (OnlineConfiguration.vallaraServerTimeDelta != deltaTime) {
					OnlineConfiguration.vallaraServerTimeDelta = deltaTime;
					Messenger.Broadcast("OnOnLineTimeUpdated");
				}
			}

			return time;
		}
	}
}
