/*
 * Asks the daily shop service to refresh one shop type with a POST carrying an empty JSON body. On
 * success, the response goes to the store client's catalog parser under the DailyShop category
 * before the caller's callback runs.
 */
namespace PrivoTro.DragonFire
{
    using System.Collections.Generic;
    using UnityEngine;
    using FullSerializer;
    using UnityEngine.Networking;

    public class RDVDailyShop : RDVService
	{
		public RDVDailyShop() : base("dailyshop")
		{
		}

		public OnlineError RequestRefreshItems(CallBackDelegate callback, StoreConstants.DailyShopType type)
		{
			// The shop type is sent as its enum's integer value.
			string requestUrl = GetServiceURL() + "/refresh/" + (int)type;
			return OnDemandSingletonMonoBehaviour<Online>.Instance.request.RunWebRequestRDV(OnlineRequestManager.CreateVallaraPOSTRequest(requestUrl, true, "{}"), OnItemsRefreshReceived, callback, false);
		}

		private void OnItemsRefreshReceived(UnityWebRequest request, object requestData)
		{
			ParseResponse(request, requestData, ParseDailyCatalog, (CallBackDelegate)requestData);
		}

		private void ParseDailyCatalog(Dictionary<string, fsData> dict)
		{
			OnDemandSingletonMonoBehaviour<Online>.Instance.rdvStoreClient.ParseCatalog(dict, StoreConstants.Category.DailyShop);
		}
	}
}
