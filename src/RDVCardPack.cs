/*
 * Requests free card packs and ad-reward card packs from the card pack service. Both request
 * methods post an empty JSON object, and both handlers follow the same path. On success a handler
 * parses "contents" into an ItemList, adds it to the inventory under its own source, and refreshes
 * the player's next-available timestamp, plus the ad counter for ad packs. When a key is missing
 * from the reply, the stored value is kept. The callback always receives the error and the list,
 * and the list is empty on failure.
 */
using FullSerializer;
using System.Collections.Generic;
using UnityEngine.Networking;

namespace PrivoTro.DragonFire
{
    public class RDVCardPack : RDVService
    {
        public delegate void OnCardPackReceivedDelegate(RDVService.Error error, ItemList list);

        public RDVCardPack() : base("cardpack")
        {
        }
        public void RequestFreeCardPack(RDVCardPack.OnCardPackReceivedDelegate callback)
        {
            string serviceURL = this.GetServiceURL() + "/cardpacks/free";
            UnityWebRequest request = OnlineRequestManager.CreateVallaraPOSTRequest(serviceURL, true, "{}");
            Online.OnWebRequestResponse onResponse = new Online.OnWebRequestResponse(this.OnFreeCardPackReceived);
            OnDemandSingletonMonoBehaviour<Online>.Instance.request.RunServiceRequestRDV(request, onResponse, callback, false);
        }
        public void OnFreeCardPackReceived(UnityWebRequest request, object requestData)
        {
            RDVService.Error serviceErrorFromResponse = RDVService.GetServiceErrorFromResponse(request);
            ItemList list = new ItemList();
            if (serviceErrorFromResponse == RDVService.Error.NoError)
            {
                Dictionary<string, fsData> dictionary = base.ParseAsDictionary(request.downloadHandler.text);
                if (JSONUtils.ContainsNotNull("contents", dictionary))
                {
                    OnDemandSingletonMonoBehaviour<Online>.Instance.rdvStoreClient.ParseItemListData(dictionary["contents"].AsDictionary, list);
                }
                // The inventory add runs even when "contents" is absent, in which case the list is
                // empty.
                list.AddItemsToInventory(EventTrackingManager.InventorySource.FreeCardPack, 1);
                // The default is the current value, so a missing "next_timestamp" leaves it
                // unchanged; a stored 1000 goes through ulong to long and comes back as 1000.
                ClientMetaGame.MetaPlayer.freeCardPack.nextCardPackTimeStamp = (uint)JSONUtils.ParseLong("next_timestamp", dictionary, (long)((ulong)ClientMetaGame.MetaPlayer.freeCardPack.nextCardPackTimeStamp));
            }
            ((RDVCardPack.OnCardPackReceivedDelegate)requestData)(serviceErrorFromResponse, list);
        }

        public void RequestStoreAdCardPack(RDVCardPack.OnCardPackReceivedDelegate callback)
        {
            string serviceURL = this.GetServiceURL() + "/cardpacks/ad_pack";
            UnityWebRequest request = OnlineRequestManager.CreateVallaraPOSTRequest(serviceURL, true, "{}");
            Online.OnWebRequestResponse onResponse = new Online.OnWebRequestResponse(this.OnStoreAdCardPackReceived);
            OnDemandSingletonMonoBehaviour<Online>.Instance.request.RunServiceRequestRDV(request, onResponse, callback, false);
        }
        /// <summary>
        /// Same flow as OnFreeCardPackReceived, but it tags inventory with AdsCardPack and updates
        /// the ad-pack timestamp and counter.
        /// </summary>
        public void OnStoreAdCardPackReceived(UnityWebRequest request, object requestData)
        {
            RDVService.Error serviceErrorFromResponse = RDVService.GetServiceErrorFromResponse(request);
            ItemList list = new ItemList();
            if (serviceErrorFromResponse == RDVService.Error.NoError)
            {
                Dictionary<string, fsData> dictionary = base.ParseAsDictionary(request.downloadHandler.text);
                if (JSONUtils.ContainsNotNull("contents", dictionary))
                {
                    OnDemandSingletonMonoBehaviour<Online>.Instance.rdvStoreClient.ParseItemListData(dictionary["contents"].AsDictionary, list);
                }
                list.AddItemsToInventory(EventTrackingManager.InventorySource.AdsCardPack, 1);
                ClientMetaGame.MetaPlayer.rewardedAdsData.cardPackAdsData.nextCardPackAdsTimeStamp = (uint)JSONUtils.ParseLong("next_timestamp", dictionary, (long)((ulong)ClientMetaGame.MetaPlayer.rewardedAdsData.cardPackAdsData.nextCardPackAdsTimeStamp));
                // "counter" overwrites the number of ad packs opened with the server's value
                // instead of incrementing it locally; when the key is missing, the current count
                // is kept.
                ClientMetaGame.MetaPlayer.rewardedAdsData.cardPackAdsData.numOfAdsCardPackOpened = (uint)JSONUtils.ParseLong("counter", dictionary, (long)((ulong)ClientMetaGame.MetaPlayer.rewardedAdsData.cardPackAdsData.numOfAdsCardPackOpened));
            }
            ((RDVCardPack.OnCardPackReceivedDelegate)requestData)(serviceErrorFromResponse, list);
        }
    }
}
