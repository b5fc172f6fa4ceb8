/*
 * Client for the "session" service. It starts or resumes a player session, fetches server time,
 * checks and links progress, and applies the start-session payload across the other online
 * clients. Each Request method builds a URL with GetServiceURL, hands a POST or GET to the shared
 * request runner on the Online singleton, and names a private handler. Where a callback is given,
 * it travels as the request data and the handler casts it back. A successful start flows through
 * ParseSession, which reloads player data, then time, store and configuration, and finally the
 * session identifiers kept in OnlineConfiguration.
 */
using System;
using System.Collections.Generic;
using FullSerializer;
using UnityEngine;
using UnityEngine.Networking;

namespace PrivoTro.DragonFire
{
    public class RDVSession : RDVService
    {
        public RDVSession()
            : base("session")
        {
        }

        /// <summary>
        /// Sends device model and id, game version, profile name, a fixed "en" language and the
        /// platform as compact JSON. Backslashes in the profile name are doubled before the name
        /// goes into the payload. The long casts select fsData's integer form, so version and
        /// platform serialise as numbers. The returned OnlineError covers only the send itself; the
        /// service result arrives later through callback.
        /// </summary>
        public OnlineError RequestStartSession(CallBackDelegate callback)
        {
            var url = GetServiceURL() + "/start";

            fsData rawData = fsData.CreateDictionary();

            var deviceModel = SystemInfo.deviceModel;
            var language = "en";
            var deviceId = SystemInfo.deviceUniqueIdentifier;
            var profileName = OnlineConfiguration.vallaraPlayername.Replace("\\", "\\\\");
            rawData.AsDictionary.Add("device_type", new fsData(deviceModel));
            rawData.AsDictionary.Add("device_id", new fsData(deviceId));
            rawData.AsDictionary.Add("version", new fsData((long)OnlineConfiguration.gameVersion));
            rawData.AsDictionary.Add("name", new fsData(profileName));
            rawData.AsDictionary.Add("language", new fsData(language));
            rawData.AsDictionary.Add("platform", new fsData((long)(int)OnlineConstants.GetPlatform()));
            var jsonData = fsJsonPrinter.CompressedJson(rawData);

            return OnDemandSingletonMonoBehaviour<Online>.Instance.request.RunWebRequestRDV(OnlineRequestManager.CreateVallaraPOSTRequest(url, true, jsonData), OnSessionStartReceived, callback, false);
        }

        /// <summary>
        /// requestData is the callback given to RequestStartSession. ParseResponse runs
        /// ParseSession before invoking it, so listeners see the loaded session data.
        /// </summary>
        private void OnSessionStartReceived(UnityWebRequest request, object requestData)
        {
            var error = ParseResponse(request, requestData, ParseSession, (CallBackDelegate)requestData);

            if (error != Error.NoError)
            {
                Debug.Log("sessions start fail");
            }
        }

        /// <summary>
        /// Resume sends an empty object and reuses the time handler, so only the time part of the
        /// reply is applied. No callback is passed.
        /// </summary>
        public void RequestResumeSession()
        {
            var url = GetServiceURL() + "/resume";

            OnDemandSingletonMonoBehaviour<Online>.Instance.request.RunServiceRequestRDV(OnlineRequestManager.CreateVallaraPOSTRequest(url, true, "{}"), OnSessionTimeReceived, null, false);
        }

        public void RequestSessionTime()
        {
            var url = GetServiceURL() + "/time";

            OnDemandSingletonMonoBehaviour<Online>.Instance.request.RunServiceRequestRDV(OnlineRequestManager.CreateVallaraGETRequest(url, false), OnSessionTimeReceived, null, false);
        }

        /// <summary>
        /// Failures are dropped without notifying anyone. On success, the whole body goes to the
        /// time client.
        /// </summary>
        private void OnSessionTimeReceived(UnityWebRequest request, object requestData)
        {
            var requestError = GetServiceErrorFromResponse(request);
            if (requestError == Error.NoError)
            {
                var dict = ParseAsDictionary(request.downloadHandler.text);
                OnDemandSingletonMonoBehaviour<Online>.Instance.rdvTimeServiceClient.ParseTime(dict);
            }
        }

        public OnlineError RequestCheckProgress(CallBackDelegate callback)
        {
            var url = GetServiceURL() + "/progress/check";

            return OnDemandSingletonMonoBehaviour<Online>.Instance.request.RunWebRequestRDV(OnlineRequestManager.CreateVallaraGETRequest(url, true), OnProgressCheckReceived, callback, false);
        }

        /// <summary>
        /// true is passed as the fallback for "result", so a reply without that field counts as
        /// success, while an explicit false becomes NotFound. The callback is invoked without a
        /// null check, so callers must pass one.
        /// </summary>
        private void OnProgressCheckReceived(UnityWebRequest request, object requestData)
        {
            var error = GetServiceErrorFromResponse(request);
            if (error == Error.NoError)
            {
                var dict = ParseAsDictionary(request.downloadHandler.text);
                if (!JSONUtils.ParseBool("result", dict, true))
                {
                    error = Error.NotFound;
                }
            }

            ((CallBackDelegate)requestData)(error);
        }

        public OnlineError RequestLinkProgress(CallBackDelegate callback, string targetProfileId)
        {
            // targetProfileId is appended to the path as given.
            var url = GetServiceURL() + "/progress/link/" + targetProfileId;
            return OnDemandSingletonMonoBehaviour<Online>.Instance.request.RunWebRequestRDV(OnlineRequestManager.CreateVallaraPOSTRequest(url, true, "{}"), OnProgressLinkReceived, callback, false);
        }

        /// <summary>
        /// Same result handling as OnProgressCheckReceived: a false "result" turns success into
        /// NotFound before the callback runs.
        /// </summary>
        private void OnProgressLinkReceived(UnityWebRequest request, object requestData)
        {
            var error = GetServiceErrorFromResponse(request);
            if (error == Error.NoError)
            {
                var dict = ParseAsDictionary(request.downloadHandler.text);
                if (!JSONUtils.ParseBool("result", dict, true))
                {
                    error = Error.NotFound;
                }
            }

            ((CallBackDelegate)requestData)(error);
        }

        public void RequestSetVallaraMobileIdentifier(CallBackDelegate callback, string identifer)
        {
            var url = GetServiceURL() + "/profiles/ubimobile";
            // identifer is spliced into the JSON text directly. DefaultResponseHandler then
            // reports only the status code to callback.
            string jsonData = "{\"identifier\":\"" + identifer + "\"}";

            Debug.Log("JSON: " + jsonData);

            OnDemandSingletonMonoBehaviour<Online>.Instance.request.RunServiceRequestRDV(OnlineRequestManager.CreateVallaraPOSTRequest(url, true, jsonData), DefaultResponseHandler, callback, false);
        }

        public void RequestCheatResetSession()
        {
            var url = GetServiceURL() + "/cheat/reset";

            OnDemandSingletonMonoBehaviour<Online>.Instance.request.RunServiceRequestRDV(OnlineRequestManager.CreateVallaraPOSTRequest(url, true, "{}"), OnSessionResetReceived, null, false);
        }

        /// <summary>
        /// The log line prints on every result, but the application quits only on success. Errors
        /// are otherwise ignored.
        /// </summary>
        private void OnSessionResetReceived(UnityWebRequest request, object requestData)
        {
            var error = GetServiceErrorFromResponse(request);
            Debug.Log("progress reset");
            if (error == Error.NoError)
            {
                Application.Quit();
            }
        }

        /// <summary>
        /// Order matters here. Player data is applied first, which clears the deck, then time,
        /// store and configuration are read from the same top-level dictionary. Session fields are
        /// read from the top level and then again from a nested "session" object, so nested values
        /// overwrite top-level ones. Control falls back to a constant rather than its current
        /// value, so the nested read also decides it when "session" lacks "control".
        /// </summary>
        private void ParseSession(Dictionary<string, fsData> dict)
        {
            ParsePlayerData(dict, true);
            OnDemandSingletonMonoBehaviour<Online>.Instance.rdvTimeServiceClient.ParseTime(dict);
            OnDemandSingletonMonoBehaviour<Online>.Instance.rdvStoreClient.ParseStore(dict, StoreConstants.Category.Expense);
            OnDemandSingletonMonoBehaviour<Online>.Instance.rdvConfigurationClient.ParseConfiguration(dict);
            ParseSessionData(dict);

            if (JSONUtils.ContainsNotNull("session", dict))
            {
                ParseSessionData(dict["session"].AsDictionary);
            }
        }

        /// <summary>
        /// With resetData set, the deck is emptied even if "player_data" is absent. Each optional
        /// section is applied only when it is present and non-null, and inventory always uses Reset
        /// mode. The progress and battle managers are reset after all sections, and only when
        /// player data was present.
        /// </summary>
        private void ParsePlayerData(Dictionary<string, fsData> dict, bool resetData)
        {
            if (resetData)
            {
                ClientMetaGame.MetaPlayer.Deck.Clear();
            }
            if (JSONUtils.ContainsNotNull("player_data", dict))
            {
                Dictionary<string, fsData> playerData = dict["player_data"].AsDictionary;

                OnDemandSingletonMonoBehaviour<Online>.Instance.rdvInventoryClient.ParseInventory(playerData, DataParseMode.Reset);
                if (JSONUtils.ContainsNotNull("state", playerData))
                {
                    List<fsData> stateData = playerData["state"].AsList;
                    OnDemandSingletonMonoBehaviour<Online>.Instance.rdvGameStateClient.ParseGameValueList(stateData, true);
                }
                if (JSONUtils.ContainsNotNull("episodes", playerData))
                {
                    List<fsData> episodesData = playerData["episodes"].AsList;
                    OnDemandSingletonMonoBehaviour<Online>.Instance.rdvGameStateClient.ParseEpisodes(episodesData, true);
                }
                if (JSONUtils.ContainsNotNull("active_gear", playerData))
                {
                    List<fsData> gearData = playerData["active_gear"].AsList;
                    OnDemandSingletonMonoBehaviour<Online>.Instance.rdvGameStateClient.ParseActiveGear(gearData);
                }
                if (JSONUtils.ContainsNotNull("avatar", playerData))
                {
                    Dictionary<string, fsData> avatarData = playerData["avatar"].AsDictionary;
                    OnDemandSingletonMonoBehaviour<Online>.Instance.rdvGameStateClient.ParseAvatar(avatarData);
                }
                if (JSONUtils.ContainsNotNull("messages", playerData))
                {
                    Dictionary<string, fsData> messagesData = playerData["messages"].AsDictionary;
                    OnDemandSingletonMonoBehaviour<Online>.Instance.rdvGameStateClient.ParseMessages(messagesData);
                }
                if (JSONUtils.ContainsNotNull("episode", playerData))
                {
                    OnDemandSingletonMonoBehaviour<Online>.Instance.rdvLevelClient.ParseEpisodeStatusList(playerData["episode"].AsList);
                }
                if (JSONUtils.ContainsNotNull("common", playerData))
                {
                    OnDemandSingletonMonoBehaviour<Online>.Instance.rdvGameStateClient.ParseCommon(playerData["common"].AsDictionary);
                }
                if (JSONUtils.ContainsNotNull("stats", playerData))
                {
                    OnDemandSingletonMonoBehaviour<Online>.Instance.rdvStatisticClient.ParseStatistics(playerData["stats"].AsDictionary, Singleton<PhoneUIData>.Instance.statistics);
                    // Statistics are marked initialised only when the stats section arrived.
                    Singleton<PhoneUIData>.Instance.statistics.SetInited();
                }

                if (JSONUtils.ContainsNotNull("store", playerData))
                {
                    var storeData = playerData["store"].AsDictionary;
                    OnDemandSingletonMonoBehaviour<Online>.Instance.rdvStoreClient.ParsePlayerStoreData(storeData);
                }
                if (JSONUtils.ContainsNotNull("achievement_stats", playerData))
                {
                    OnDemandSingletonMonoBehaviour<Online>.Instance.rdvAchievementClient.ParseStats(playerData["achievement_stats"].AsDictionary);
                }
                OnDemandSingletonMonoBehaviour<Online>.Instance.progressManager.Reset();
                OnDemandSingletonMonoBehaviour<Online>.Instance.battleManager.Reset();
            }
        }

        private void ParseSessionData(Dictionary<string, fsData> dict)
        {
            // Every field except control passes its current value as the fallback, so those keys
            // can be missing without changing the stored values.
            OnlineConfiguration.rdvControlBits = JSONUtils.ParseInt("control", dict, 0xFFFF);
            OnlineConfiguration.rdvDeviceID = (uint)JSONUtils.ParseLong("device", dict, OnlineConfiguration.rdvDeviceID);
            OnlineConfiguration.countryCode = JSONUtils.ParseString("country", dict, OnlineConfiguration.countryCode);
            OnlineConfiguration.playerId = (uint)JSONUtils.ParseLong("player_id", dict, OnlineConfiguration.playerId);
            OnlineConfiguration.vallaraRandomValue = JSONUtils.ParseFloat("random", dict, OnlineConfiguration.vallaraRandomValue);
            // The event-tracking playerID attribute gets the id, or the text "null" when the id is
            // 0.
            if (OnlineConfiguration.playerId != 0)
            {
                OnDemandSingletonMonoBehaviour<EventTrackingManager>.Instance.SetUserAttributesString("playerID", OnlineConfiguration.playerId.ToString());
            }
            else
            {
                OnDemandSingletonMonoBehaviour<EventTrackingManager>.Instance.SetUserAttributesString("playerID", "null");
            }
        }
    }
}
