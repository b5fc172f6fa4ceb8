/*
 * Wraps the achievement service: claiming one achievement, fetching the claimed set, resetting
 * achievements and posting numeric stats. Each Request method appends a path suffix to the service
 * URL, builds a POST or GET request and passes it to the shared Online request runner with a
 * response handler and a requestData object. The handlers cast requestData back to the delegate
 * type the matching Request method passed in, so those two types must stay in step. Claimed items
 * go into the inventory, and claimed ids go into the PhoneUIData achievement list.
 */
using FullSerializer;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine.Networking;

namespace PrivoTro.DragonFire
{
    public class RDVAchievement : RDVService
    {
        public delegate void AchievementReceivedDelegate(RDVService.Error error, ItemList list);

        public RDVAchievement()
            : base("achievement")
        {
        }
        /// <summary>
        /// Posts the achievement id to the claim endpoint; the granted items come back to the
        /// callback as an ItemList.
        /// </summary>
        public void RequestClaimAchievement(RDVAchievement.AchievementReceivedDelegate callback, string achievementId)
        {
            string serviceURL = this.GetServiceURL() + "/claim";
            // The JSON body is built by string concatenation, so an id of "a1" produces
            // {"achievement_id":"a1"}.
            string postData = "{\"achievement_id\":\"" + achievementId + "\"}";
            UnityWebRequest request = OnlineRequestManager.CreateVallaraPOSTRequest(serviceURL, true, postData);
            Online.OnWebRequestResponse onResponse = new Online.OnWebRequestResponse(this.OnAchievementClaim);
            OnDemandSingletonMonoBehaviour<Online>.Instance.request.RunServiceRequestRDV(request, onResponse, callback, false);
        }
        /// <summary>
        /// The callback is invoked on every outcome: on error it gets an empty ItemList, and on
        /// success it gets the parsed items after they have been added to the inventory.
        /// </summary>
        private void OnAchievementClaim(UnityWebRequest request, object requestData)
        {
            RDVService.Error serviceErrorFromResponse = RDVService.GetServiceErrorFromResponse(request);
            ItemList list = new ItemList();
            // NoError is the value this code treats as success: the body is parsed and items
            // are granted only in this branch.
            if (serviceErrorFromResponse == RDVService.Error.NoError)
            {
                Dictionary<string, fsData> dict = base.ParseAsDictionary(request.downloadHandler.text);
                OnDemandSingletonMonoBehaviour<Online>.Instance.rdvStoreClient.ParseItemListData(dict, list);
                list.AddItemsToInventory(EventTrackingManager.InventorySource.Achievement, 1);
            }
            ((RDVAchievement.AchievementReceivedDelegate)requestData)(serviceErrorFromResponse, list);
        }
        public void RequestAhievementStatus(RDVService.CallBackDelegate callback)
        {
            string serviceURL = this.GetServiceURL() + "/status";
            UnityWebRequest request = OnlineRequestManager.CreateVallaraGETRequest(serviceURL, true);
            Online.OnWebRequestResponse onResponse = new Online.OnWebRequestResponse(this.OnAchievementStatus);
            OnDemandSingletonMonoBehaviour<Online>.Instance.request.RunServiceRequestRDV(request, onResponse, callback, true);
        }
        /// <summary>
        /// The local claimed set is replaced only when the reply succeeds and contains a non-null
        /// "claimed" array; in any other case the existing set is left as it was.
        /// </summary>
        private void OnAchievementStatus(UnityWebRequest request, object requestData)
        {
            RDVService.Error serviceErrorFromResponse = RDVService.GetServiceErrorFromResponse(request);
            if (serviceErrorFromResponse == RDVService.Error.NoError)
            {
                Dictionary<string, fsData> response = base.ParseAsDictionary(request.downloadHandler.text);
                if (JSONUtils.ContainsNotNull("claimed", response))
                {
                    List<fsData> claimed = response["claimed"].AsList;
                    // Clearing the set first makes it mirror the server list exactly, so an id the
                    // server no longer reports is dropped, and an empty array leaves the set
                    // empty.
                    Singleton<PhoneUIData>.Instance.achievements.Reset();
                    using (List<fsData>.Enumerator enumerator = claimed.GetEnumerator())
                    {
                        while (enumerator.MoveNext())
                        {
                            fsData current = enumerator.Current;
                            Singleton<PhoneUIData>.Instance.achievements.AddClaimedAchievement(current.AsString);
                        }
                    }
                }
            }
            ((RDVService.CallBackDelegate)requestData)(serviceErrorFromResponse);
        }
        /// <summary>
        /// Sends an empty JSON object to the reset path, and the generic response handler deals
        /// with the reply.
        /// </summary>
        public void RequestResetAchievements(RDVAchievement.AchievementReceivedDelegate callback)
        {
            string serviceURL = this.GetServiceURL() + "/cheat/reset";
            UnityWebRequest request = OnlineRequestManager.CreateVallaraPOSTRequest(serviceURL, true, "{}");
            Online.OnWebRequestResponse onResponse = new Online.OnWebRequestResponse(this.DefaultResponseHandler);
            OnDemandSingletonMonoBehaviour<Online>.Instance.request.RunServiceRequestRDV(request, onResponse, callback, true);
        }
        /// <summary>
        /// Does nothing unless the EnableAchievementStats control bit is set, so callers can call
        /// it unconditionally.
        /// </summary>
        public void RequestWriteAchievementStat(string key, double value)
        {
            if (!OnlineConfiguration.TestRDVControlBit(OnlineConfiguration.RDVControlBit.EnableAchievementStats))
            {
                return;
            }
            string serviceURL = this.GetServiceURL() + "/stats/" + key;
            // InvariantCulture keeps the decimal point a dot, so 2.5 becomes {"value":2.5}; under
            // a comma-decimal culture it would become 2,5, which is not valid JSON.
            string postData = "{\"value\":" + value.ToString(CultureInfo.InvariantCulture) + "}";
            UnityWebRequest request = OnlineRequestManager.CreateVallaraPOSTRequest(serviceURL, true, postData);
            Online.OnWebRequestResponse onResponse = new Online.OnWebRequestResponse(this.DefaultResponseHandler);
            // A null callback is passed, so the caller gets no notification of the result.
            OnDemandSingletonMonoBehaviour<Online>.Instance.request.RunServiceRequestRDV(request, onResponse, null, false);
        }
        /// <summary>
        /// Only logs each stat as a double; it changes no state.
        /// </summary>
        public void ParseStats(Dictionary<string, fsData> stats)
        {
            foreach (KeyValuePair<string, fsData> current in stats)
            {
                UnityEngine.Debug.Log("Achievement stat: " + current.Key + ": " + current.Value.AsDouble);
            }
        }
    }
}
