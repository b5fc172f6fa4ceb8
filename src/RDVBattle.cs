/*
 * Reports battle start and battle finish to the battle service and applies the server's replies to
 * client state. RequestStartBattle posts the mode, the level and an optional opponent; the reply's
 * "battle" block resets the battle manager and loads the start time and the checksum values.
 * RequestFinishBattle posts the result, per-card timings, stats and a checksum. On success its
 * handler passes the reply in turn to the loot client, the PvP client, the star-level flags and
 * the event's pending instant reward. Small private request classes carry the callback and ids
 * from request to handler, because the handler receives only the requestData object.
 */
using FullSerializer;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

namespace PrivoTro.DragonFire
{
    public class RDVBattle : RDVService
    {
        /// <summary>
        /// Carries only the caller's callback through to OnBattleStarted.
        /// </summary>
        private class RDVStartBattleRequest
        {
            public RDVService.CallBackDelegate callback;
        }

        /// <summary>
        /// Stores the level id and event id at request time, because OnBattleFinished needs them to
        /// find the level config and the event and the response alone does not supply them.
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
            RDVBattle.RDVStartBattleRequest startRequest = new RDVBattle.RDVStartBattleRequest();
            startRequest.callback = callback;
            fsData body = fsData.CreateDictionary();
            body.AsDictionary.Add("mode", new fsData((long)mode));
            body.AsDictionary.Add("level_id", new fsData((long)levelId));
            // When there is no opponent, the "opponent" key is left out of the body rather than
            // sent as null.
            if (opponent != null)
            {
                body.AsDictionary.Add("opponent", new fsData(opponent));
            }
            // Serialises the fsData tree as compact JSON with no whitespace.
            string postData = fsJsonPrinter.CompressedJson(body);
            UnityWebRequest request = OnlineRequestManager.CreateVallaraPOSTRequest(serviceURL, true, postData);
            Online.OnWebRequestResponse onResponse = new Online.OnWebRequestResponse(this.OnBattleStarted);
            OnDemandSingletonMonoBehaviour<Online>.Instance.request.RunServiceRequestRDV(request, onResponse, startRequest, false);
        }
        
        private void OnBattleStarted(UnityWebRequest request, object requestData)
        {
            RDVBattle.RDVStartBattleRequest startRequest = (RDVBattle.RDVStartBattleRequest)requestData;
            // Passes the reply to the shared ParseResponse, which receives ParseBattleInitData as
            // the dictionary parser along with the caller's stored callback.
            base.ParseResponse(request, requestData, new RDVService.JsonDictionaryDelegate(this.ParseBattleInitData), startRequest.callback);
        }

        public void RequestFinishBattle(RDVService.CallBackDelegate callback, OnlineBattleData data, string checksum)
        {
            string serviceURL = this.GetServiceURL() + "/finish";
            RDVBattle.RDVFinishBattleRequest finishRequest = new RDVBattle.RDVFinishBattleRequest();
            finishRequest.callback = callback;
            finishRequest.levelId = data.levelId;
            finishRequest.eventId = data.eventId;
            fsData body = fsData.CreateDictionary();
            // Nothing ever changes deck, so the body always sends "deck":0.
            int deck = 0;
            // Only some modes add extra fields: multiplayer adds "perfect" only for a perfect win,
            // and event mode adds "hp" and "event_id".
            if (data.mode == GameMode.MultiPlayer)
            {
                if (data.perfectWin)
                {
                    body.AsDictionary.Add("perfect", new fsData(true));
                }
                // The local PvP win streak flag is cleared before the request is sent, whatever
                // the result or the server's reply.
                OnDemandSingletonMonoBehaviour<PVP>.Instance.player.data.winStreak = false;
            }
            else if (data.mode == GameMode.Event)
            {
                body.AsDictionary.Add("hp", new fsData((long)data.eventHp));
                body.AsDictionary.Add("event_id", new fsData((long)data.eventId));
            }
            // Enum values are cast through int to long so that the integer fsData constructor is
            // used.
            body.AsDictionary.Add("platform", new fsData((long)(int)OnlineConstants.GetPlatform()));
            body.AsDictionary.Add("mode", new fsData((long)((int)data.mode)));
            body.AsDictionary.Add("result", new fsData((long)((int)data.result)));
            body.AsDictionary.Add("deck", new fsData((long)deck));
            body.AsDictionary.Add("level_id", new fsData((long)data.levelId));
            body.AsDictionary.Add("checksum", new fsData(checksum));
            body.AsDictionary.Add("opponent", new fsData(data.opponenProfileId));
            // The list is added to the body before it is filled; because fsData is a reference
            // type, the cards added later still appear in the body.
            fsData cards = fsData.CreateList();
            body.AsDictionary.Add("cards", cards);
            using (List<OnlineBattleData.CardData>.Enumerator enumerator = data.battleCards.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    OnlineBattleData.CardData current = enumerator.Current;
                    fsData card = fsData.CreateDictionary();
                    card.AsDictionary.Add("id", new fsData((long)current.id));
                    // "kills" is always sent empty, and "data" holds the pair [insertTime,
                    // killTime], for example [12, 30].
                    fsData kills = fsData.CreateList();
                    card.AsDictionary.Add("kills", kills);
                    fsData times = fsData.CreateList();
                    times.AsList.Add(new fsData((long)current.insertTime));
                    times.AsList.Add(new fsData((long)current.killTime));
                    card.AsDictionary.Add("data", times);
                    cards.AsList.Add(card);
                }
            }
            fsData stats = fsData.CreateDictionary();
            stats.AsDictionary.Add("hero_attacks", new fsData((long)data.heroAttackCount));
            body.AsDictionary.Add("stats", stats);
            string postData = fsJsonPrinter.CompressedJson(body);
            UnityWebRequest request = OnlineRequestManager.CreateVallaraPOSTRequest(serviceURL, true, postData);
            Online.OnWebRequestResponse onResponse = new Online.OnWebRequestResponse(this.OnBattleFinished);
            OnDemandSingletonMonoBehaviour<Online>.Instance.request.RunServiceRequestRDV(request, onResponse, finishRequest, false);
        }

        /// <summary>
        /// Response data is applied only on NoError, but the callback, when not null, is invoked on
        /// every outcome and only after all parsing has finished.
        /// </summary>
        private void OnBattleFinished(UnityWebRequest request, object requestData)
        {
            RDVService.Error serviceErrorFromResponse = RDVService.GetServiceErrorFromResponse(request);
            RDVBattle.RDVFinishBattleRequest finishRequest = (RDVBattle.RDVFinishBattleRequest)requestData;
            if (serviceErrorFromResponse == RDVService.Error.NoError)
            {
                Dictionary<string, fsData> response = base.ParseAsDictionary(request.downloadHandler.text);
                // Loot is parsed first, keyed by the level id stored at request time.
                OnDemandSingletonMonoBehaviour<Online>.Instance.rdvLootClient.ParseLootReward(response, finishRequest.levelId, true);
                if (JSONUtils.ContainsNotNull("pvp", response))
                {
                    Dictionary<string, fsData> pvpJSON = response["pvp"].AsDictionary;
                    OnDemandSingletonMonoBehaviour<Online>.Instance.rdvPvPClient.ParsePlayerData(pvpJSON, false);
                }
                // With "pve" present, the server star level is compared with the local one;
                // without it, the level's starLevelUpdated flag is cleared so that no star change
                // is reported.
                if (JSONUtils.ContainsNotNull("pve", response))
                {
                    this.ParseSinglePlayerData(response["pve"].AsDictionary, finishRequest.levelId);
                }
                else
                {
                    LevelConfig levelForId = LevelConfigs.GetLevelForId(finishRequest.levelId);
                    if (levelForId != null)
                    {
                        int episodeIndex = levelForId.episodeIndex;
                        if (ClientMetaGame.MetaPlayer.EpisodeNodeMetaData.ContainsKey(episodeIndex))
                        {
                            ClientMetaGame.MetaPlayer.EpisodeNodeMetaData[episodeIndex].starLevelUpdated = false;
                        }
                    }
                }
                // Instant rewards are applied only when the reply has them and the event with the
                // stored id still exists; the pending reward is emptied before the new contents
                // are parsed into it.
                if (JSONUtils.ContainsNotNull("instant_rewards", response))
                {
                    EventData @event = Singleton<Event>.Instance.events.GetEvent(finishRequest.eventId);
                    if (@event != null)
                    {
                        Dictionary<string, fsData> instantRewards = response["instant_rewards"].AsDictionary;
                        if (JSONUtils.ContainsNotNull("contents", instantRewards))
                        {
                            Dictionary<string, fsData> contents = instantRewards["contents"].AsDictionary;
                            @event.pendingInstantReward.Reset();
                            OnDemandSingletonMonoBehaviour<Online>.Instance.rdvStoreClient.ParseItemListData(contents, @event.pendingInstantReward);
                        }
                    }
                }
            }
            if (finishRequest.callback != null)
            {
                finishRequest.callback(serviceErrorFromResponse);
            }
        }

        /// <summary>
        /// Sets starLevelUpdated to true only when the server's star_level differs from the local
        /// value. For example, local 2 and server 3 give true, while a missing key defaults to the
        /// local value and gives false. The local starLevel itself is not changed here.
        /// </summary>
        private void ParseSinglePlayerData(Dictionary<string, fsData> singlePlayerData, int levelId)
        {
            LevelConfig levelForId = LevelConfigs.GetLevelForId(levelId);
            if (levelForId != null)
            {
                int episodeIndex = levelForId.episodeIndex;
                if (ClientMetaGame.MetaPlayer.EpisodeNodeMetaData.ContainsKey(episodeIndex))
                {
                    int localStarLevel = ClientMetaGame.MetaPlayer.EpisodeNodeMetaData[episodeIndex].starLevel;
                    int serverStarLevel = JSONUtils.ParseInt("star_level", singlePlayerData, localStarLevel);
                    ClientMetaGame.MetaPlayer.EpisodeNodeMetaData[episodeIndex].starLevelUpdated = (localStarLevel != serverStarLevel);
                }
            }
        }
        
        private void ParseBattleInitData(Dictionary<string, fsData> dict)
        {
            // When the reply has no "battle" key, the battle manager is neither reset nor filled.
            if (dict.ContainsKey("battle"))
            {
                OnDemandSingletonMonoBehaviour<Online>.Instance.battleManager.Reset();
                Dictionary<string, fsData> battle = dict["battle"].AsDictionary;
                // The long "time" value is truncated to uint and defaults to 0 when it is missing.
                OnDemandSingletonMonoBehaviour<Online>.Instance.battleManager.battleData.startTime = (uint)JSONUtils.ParseLong("time", battle, 0L);
                List<fsData> checksumData = battle["data"].AsList;
                using (List<fsData>.Enumerator enumerator = checksumData.GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        fsData current = enumerator.Current;
                        // Each checksum entry is read as a 64-bit value and narrowed to int before
                        // it is appended.
                        OnDemandSingletonMonoBehaviour<Online>.Instance.battleManager.battleData.checksumData.Add((int)current.AsInt64);
                    }
                }
            }
        }
    }
}
