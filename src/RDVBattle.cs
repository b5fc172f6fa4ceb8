using FullSerializer;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

namespace PrivoTro.DragonFire
{
    /// <summary>
    /// Client for the "battle" service: starts a battle to get checksum seed data and finishes it
    /// to report the result and collect rewards.
    /// </summary>
    public class RDVBattle : RDVService
    {
        /// <summary>
        /// The callback is wrapped in this class because the response handler receives it only
        /// through the untyped requestData.
        /// </summary>
        private class RDVStartBattleRequest
        {
            public RDVService.CallBackDelegate callback;
        }

        /// <summary>
        /// The level and event ids are kept so the response handler can apply rewards and star
        /// changes to the right level and event.
        /// </summary>
        private class RDVFinishBattleRequest
        {
            public RDVService.CallBackDelegate callback;

            public int levelId;

            public int eventId;
        }
        public RDVBattle()
            : base("battle")
        {
        }
        
        public void RequestStartBattle(RDVService.CallBackDelegate callback, int mode, int levelId, string opponent)
        {
            string serviceURL = this.GetServiceURL() + "/start";
            RDVBattle.RDVStartBattleRequest rDVStartBattleRequest = new RDVBattle.RDVStartBattleRequest();
            rDVStartBattleRequest.callback = callback;
            fsData fsData = fsData.CreateDictionary();
            fsData.AsDictionary.Add("mode", new fsData((long)mode));
            fsData.AsDictionary.Add("level_id", new fsData((long)levelId));
            // "opponent" is left out entirely when null, not sent as a JSON null.
            if (opponent != null)
            {
                fsData.AsDictionary.Add("opponent", new fsData(opponent));
            }
            string postData = fsJsonPrinter.CompressedJson(fsData);
            UnityWebRequest request = OnlineRequestManager.CreateVallaraPOSTRequest(serviceURL, true, postData);
            Online.OnWebRequestResponse onResponse = new Online.OnWebRequestResponse(this.OnBattleStarted);
            OnDemandSingletonMonoBehaviour<Online>.Instance.request.RunServiceRequestRDV(request, onResponse, rDVStartBattleRequest, false);
        }
        
        private void OnBattleStarted(UnityWebRequest request, object requestData)
        {
            RDVBattle.RDVStartBattleRequest rDVStartBattleRequest = (RDVBattle.RDVStartBattleRequest)requestData;
            base.ParseResponse(request, requestData, new RDVService.JsonDictionaryDelegate(this.ParseBattleInitData), rDVStartBattleRequest.callback);
        }

        public void RequestFinishBattle(RDVService.CallBackDelegate callback, OnlineBattleData data, string checksum)
        {
            string serviceURL = this.GetServiceURL() + "/finish";
            RDVBattle.RDVFinishBattleRequest rDVFinishBattleRequest = new RDVBattle.RDVFinishBattleRequest();
            rDVFinishBattleRequest.callback = callback;
            rDVFinishBattleRequest.levelId = data.levelId;
            rDVFinishBattleRequest.eventId = data.eventId;
            fsData fsData = fsData.CreateDictionary();
            // This always stays 0, so "deck" is always sent as 0.
            int value = 0;
            if (data.mode == GameMode.MultiPlayer)
            {
                if (data.perfectWin)
                {
                    fsData.AsDictionary.Add("perfect", new fsData(true));
                }
                // The local win streak flag is cleared when the finish request is sent, before any
                // response comes back.
                OnDemandSingletonMonoBehaviour<PVP>.Instance.player.data.winStreak = false;
            }
            else if (data.mode == GameMode.Event)
            {
                fsData.AsDictionary.Add("hp", new fsData((long)data.eventHp));
                fsData.AsDictionary.Add("event_id", new fsData((long)data.eventId));
            }
            fsData.AsDictionary.Add("platform", new fsData((long)(int)OnlineConstants.GetPlatform()));
            fsData.AsDictionary.Add("mode", new fsData((long)((int)data.mode)));
            fsData.AsDictionary.Add("result", new fsData((long)((int)data.result)));
            fsData.AsDictionary.Add("deck", new fsData((long)value));
            fsData.AsDictionary.Add("level_id", new fsData((long)data.levelId));
            fsData.AsDictionary.Add("checksum", new fsData(checksum));
            fsData.AsDictionary.Add("opponent", new fsData(data.opponenProfileId));
            fsData fsData2 = fsData.CreateList();
            fsData.AsDictionary.Add("cards", fsData2);
            // Each card becomes {"id":..,"kills":[],"data":[insertTime,killTime]}; "kills" is
            // always sent as an empty list.
            using (List<OnlineBattleData.CardData>.Enumerator enumerator = data.battleCards.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    OnlineBattleData.CardData current = enumerator.Current;
                    fsData fsData3 = fsData.CreateDictionary();
                    fsData3.AsDictionary.Add("id", new fsData((long)current.id));
                    fsData fsData4 = fsData.CreateList();
                    fsData3.AsDictionary.Add("kills", fsData4);
                    fsData fsData5 = fsData.CreateList();
                    fsData5.AsList.Add(new fsData((long)current.insertTime));
                    fsData5.AsList.Add(new fsData((long)current.killTime));
                    fsData3.AsDictionary.Add("data", fsData5);
                    fsData2.AsList.Add(fsData3);
                }
            }
            fsData fsData6 = fsData.CreateDictionary();
            fsData6.AsDictionary.Add("hero_attacks", new fsData((long)data.heroAttackCount));
            fsData.AsDictionary.Add("stats", fsData6);
            string postData = fsJsonPrinter.CompressedJson(fsData);
            UnityWebRequest request = OnlineRequestManager.CreateVallaraPOSTRequest(serviceURL, true, postData);
            Online.OnWebRequestResponse onResponse = new Online.OnWebRequestResponse(this.OnBattleFinished);
            OnDemandSingletonMonoBehaviour<Online>.Instance.request.RunServiceRequestRDV(request, onResponse, rDVFinishBattleRequest, false);
        }

        private void OnBattleFinished(UnityWebRequest request, object requestData)
        {
            RDVService.Error serviceErrorFromResponse = RDVService.GetServiceErrorFromResponse(request);
            RDVBattle.RDVFinishBattleRequest rDVFinishBattleRequest = (RDVBattle.RDVFinishBattleRequest)requestData;
            if (serviceErrorFromResponse == RDVService.Error.NoError)
            {
                Dictionary<string, fsData> dictionary = base.ParseAsDictionary(request.downloadHandler.text);
                // Loot is parsed before the pvp and pve sections, on every success.
                OnDemandSingletonMonoBehaviour<Online>.Instance.rdvLootClient.ParseLootReward(dictionary, rDVFinishBattleRequest.levelId, true);
                if (JSONUtils.ContainsNotNull("pvp", dictionary))
                {
                    Dictionary<string, fsData> pvpJSON = dictionary["pvp"].AsDictionary;
                    OnDemandSingletonMonoBehaviour<Online>.Instance.rdvPvPClient.ParsePlayerData(pvpJSON, false);
                }
                if (JSONUtils.ContainsNotNull("pve", dictionary))
                {
                    this.ParseSinglePlayerData(dictionary["pve"].AsDictionary, rDVFinishBattleRequest.levelId);
                }
                else
                {
                    LevelConfig levelForId = LevelConfigs.GetLevelForId(rDVFinishBattleRequest.levelId);
                    if (levelForId != null)
                    {
                        int episodeIndex = levelForId.episodeIndex;
                        if (ClientMetaGame.MetaPlayer.EpisodeNodeMetaData.ContainsKey(episodeIndex))
                        {
                            ClientMetaGame.MetaPlayer.EpisodeNodeMetaData[episodeIndex].starLevelUpdated = false;
                        }
                    }
                }
                if (JSONUtils.ContainsNotNull("instant_rewards", dictionary))
                {
                    // Instant rewards are stored on the event only when the event is known
                    // locally; otherwise they are dropped.
                    EventData @event = Singleton<Event>.Instance.events.GetEvent(rDVFinishBattleRequest.eventId);
                    if (@event != null)
                    {
                        Dictionary<string, fsData> dictionary2 = dictionary["instant_rewards"].AsDictionary;
                        if (JSONUtils.ContainsNotNull("contents", dictionary2))
                        {
                            Dictionary<string, fsData> dictionary3 = dictionary2["contents"].AsDictionary;
                            // The pending reward is reset only when new contents arrive, so it is
                            // replaced, not added to.
                            @event.pendingInstantReward.Reset();
                            OnDemandSingletonMonoBehaviour<Online>.Instance.rdvStoreClient.ParseItemListData(dictionary3, @event.pendingInstantReward);
                        }
                    }
                }
            }
            // Unlike the other handlers, a null callback is allowed here.
            if (rDVFinishBattleRequest.callback != null)
            {
                rDVFinishBattleRequest.callback(serviceErrorFromResponse);
            }
        }

        private void ParseSinglePlayerData(Dictionary<string, fsData> singlePlayerData, int levelId)
        {
            LevelConfig levelForId = LevelConfigs.GetLevelForId(levelId);
            if (levelForId != null)
            {
                int episodeIndex = levelForId.episodeIndex;
                if (ClientMetaGame.MetaPlayer.EpisodeNodeMetaData.ContainsKey(episodeIndex))
                {
                    int num = ClientMetaGame.MetaPlayer.EpisodeNodeMetaData[episodeIndex].starLevel;
                    // The current star level is the default, so a missing "star_level" gives equal
                    // values and starLevelUpdated ends up false.
                    int num2 = JSONUtils.ParseInt("star_level", singlePlayerData, num);
                    // The flag is true only when the server value differs, e.g. 2 stars locally
                    // and 3 from the server.
                    ClientMetaGame.MetaPlayer.EpisodeNodeMetaData[episodeIndex].starLevelUpdated = (num != num2);
                }
            }
        }
        
        /// <summary>
        /// Without a "battle" key the battle manager keeps its previous state.
        /// </summary>
        private void ParseBattleInitData(Dictionary<string, fsData> dict)
        {
            if (dict.ContainsKey("battle"))
            {
                // Reset comes first so checksum values from an earlier battle are not mixed into
                // this one.
                OnDemandSingletonMonoBehaviour<Online>.Instance.battleManager.Reset();
                Dictionary<string, fsData> dictionary = dict["battle"].AsDictionary;
                // The time is read as a long and cut to 32 bits; a missing "time" gives 0.
                OnDemandSingletonMonoBehaviour<Online>.Instance.battleManager.battleData.startTime = (uint)JSONUtils.ParseLong("time", dictionary, 0L);
                // "data" is read without a check, so a "battle" object lacking it throws here.
                List<fsData> asList = dictionary["data"].AsList;
                using (List<fsData>.Enumerator enumerator = asList.GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        fsData current = enumerator.Current;
                        OnDemandSingletonMonoBehaviour<Online>.Instance.battleManager.battleData.checksumData.Add((int)current.AsInt64);
                    }
                }
            }
        }
    }
}
