/*
 * Registers the device with the mobile profile service and stores the access token and federated
 * id it returns in OnlineConfiguration.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using FullSerializer;

namespace PrivoTro.DragonFire {
	public class VallaraMobileProfile : RDVService {
		public VallaraMobileProfile() {
		}

		/// <summary>
		/// Calls made inside this class bind to this fixed base address instead of the inherited
		/// GetServiceURL.
		/// </summary>
		string GetServiceURL() {
			return "https://dev-gamecfg-mob.example/profile/";
		}

		public void RequestAuthentication(CallBackDelegate callback) {
			// The query string is action=register, with a product id and the local profile id sent
			// as the device uid.
			string funcURL = string.Format("?action={0}&productid={1}&deviceuid={2}", "register", "YOUR_PRODUCT_ID", OnlineConfiguration.vallaraProfileId);
			string url = GetServiceURL() + funcURL;
			UnityWebRequest request = OnlineRequestManager.CreateVallaraGETRequest(url);
			OnDemandSingletonMonoBehaviour<Online>.Instance.request.RunWebRequest(request, OnAuthentication, callback);
		}

		/// <summary>
		/// Each value defaults to an empty string when the device entry lacks it. The callback gets
		/// the error either way.
		/// </summary>
		void OnAuthentication(UnityWebRequest request, object requestData) {
			Error error = GetServiceErrorFromResponse(request);
			if (error == Error.NoError) {
				Dictionary<string, fsData> dict = ParseAsDictionary( request.downloadHandler.text );
				if( dict.ContainsKey("device") ) {
					Dictionary<string, fsData> deviceDict = dict["device"].AsDictionary;
					OnlineConfiguration.VallaraMobileAccessToken = JSONUtils.ParseString("ubimobi_access_token", deviceDict, "");
					OnlineConfiguration.VallaraMobileFederatedId = JSONUtils.ParseString("federated_id", deviceDict, "");
				}
			}

			if (requestData != null) {
				((RDVService.CallBackDelegate)requestData)(error);
			}
		}
	}
}
