/*
 * Claims a promo code with the promocode service and grants what it contains. RequestPromoCode
 * posts the code and passes the caller's delegate as requestData. OnRequestPromoCodeReceived
 * parses any "contents" into an ItemList, adds those items to the inventory, and then calls that
 * delegate.
 */
using System.Collections.Generic;
using UnityEngine;
using FullSerializer;
using UnityEngine.Networking;

namespace PrivoTro.DragonFire
{
  /// @ingroup Online
	/// <summary>
	/// Service for item codes
	/// </summary>
	public class RDVPromoCode : RDVService
  {
    public delegate void OnPromoCodeBundleReceived(RDVService.Error error, ItemList list);

    public RDVPromoCode() : base("promocode")
    {
    }

    public RDVService.Error RequestPromoCode(RDVPromoCode.OnPromoCodeBundleReceived callback, string code)
    {
      string url = GetServiceURL() + "/claim";
      string sendData = "{\"key\":\"" + code + "\"}";

      // NoConnection here means only that the request could not be started; server errors reach
      // the delegate later.
      if (OnDemandSingletonMonoBehaviour<Online>.Instance.request.RunWebRequestRDV(OnlineRequestManager.CreateVallaraPOSTRequest(url, true, sendData), OnRequestPromoCodeReceived, callback, false) != OnlineError.ErrorNone)
      {
        return RDVService.Error.NoConnection;
      }

      return RDVService.Error.NoError;
    }

    public void OnRequestPromoCodeReceived(UnityWebRequest request, object requestData)
    {
      RDVService.Error error = RDVService.GetServiceErrorFromResponse(request);
      // The list is created up front so the delegate gets a list even on error, empty when nothing
      // was parsed.
      ItemList list = new ItemList();

      if (error == RDVService.Error.NoError)
      {
        Dictionary<string, fsData> dict = ParseAsDictionary(request.downloadHandler.text);
        if (JSONUtils.ContainsNotNull("contents", dict))
        {
          OnDemandSingletonMonoBehaviour<Online>.Instance.rdvStoreClient.ParseItemListData(dict["contents"].AsDictionary, list);
          list.AddItemsToInventory(EventTrackingManager.InventorySource.PromoCode);
        }
      }

      ((OnPromoCodeBundleReceived)requestData)(error, list);
    }
  }
}
