/*
 * Fetches the player's statistics and copies them into the shared PhoneUIStatistics object, which
 * the session start also fills from its "stats" section through ParseStatistics. The request's
 * callback travels as request data and receives the status after parsing. Parsing maps named JSON
 * counters into fixed array slots, and treats the numeric keys of sub-objects as array indices or
 * card ids.
 */
using System;
using System.Collections.Generic;
using FullSerializer;
using UnityEngine;

namespace PrivoTro.DragonFire
{
    public class RDVStatistic : RDVService
    {
        public RDVStatistic()
            : base("statistic")
        {
        }

        public void RequestStatistics(CallBackDelegate callback)
        {
            var url = GetServiceURL() + "/statistics";
            OnDemandSingletonMonoBehaviour<Online>.Instance.request.RunServiceRequestRDV(OnlineRequestManager.CreateVallaraGETRequest(url, true), OnStatistics, callback, true);
        }

        /// <summary>
        /// Statistics are updated before the callback runs. callback must be non-null, since it is
        /// invoked unconditionally.
        /// </summary>
        void OnStatistics(UnityEngine.Networking.UnityWebRequest request, object requestData)
        {
            var error = GetServiceErrorFromResponse(request);
            if (error == Error.NoError)
            {
                var dict = ParseAsDictionary(request.downloadHandler.text);
                ParseStatistics(dict, Singleton<PhoneUIData>.Instance.statistics);
            }
            
            ((CallBackDelegate)requestData)(error);
        }

        /// <summary>
        /// Sections absent from dict leave their fields unchanged. The top-level counters near the
        /// end are always assigned: to 0 when missing, or to 1 for pvp_rank and sessions.
        /// Everything runs in one try block, so an exception keeps whatever fields were already
        /// written and is only logged.
        /// </summary>
        public void ParseStatistics(Dictionary<string, fsData> dict, PhoneUIStatistics stats)
        {
            try
            {
                //shop
                if (JSONUtils.ContainsNotNull("shop", dict))
                {
                    var shopdata = dict["shop"].AsDictionary;
                    // Slots: 0 is CN, 1 is PVP, 2 is USD.
                    stats.currencyUsed[0] = JSONUtils.ParseInt("CN", shopdata, 0);
                    stats.currencyUsed[1] = JSONUtils.ParseInt("PVP", shopdata, 0);
                    stats.currencyUsed[2] = JSONUtils.ParseInt("USD", shopdata, 0);
                    stats.purchaseCount = JSONUtils.ParseInt("purchases", shopdata, 0);
                }

                //games played
                if (JSONUtils.ContainsNotNull("games", dict))
                {
                    var gamesData = dict["games"].AsDictionary;
                    stats.pvpMatchesStarted = JSONUtils.ParseInt("pvp", gamesData, 0);
                }
                //lost
                if (JSONUtils.ContainsNotNull("losses", dict))
                {
                    var lostData = dict["losses"].AsDictionary;
                    stats.pvpLosses = JSONUtils.ParseInt("pvp", lostData, 0);
                }
                //won
                if (JSONUtils.ContainsNotNull("wins", dict))
                {
                    var wonData = dict["wins"].AsDictionary;
                    // Slots: 0 pve, 1 pvp, 2 perfect pvp, 3 event.
                    stats.wins[0] = JSONUtils.ParseInt("pve", wonData, 0);
                    stats.wins[1] = JSONUtils.ParseInt("pvp", wonData, 0);
                    stats.wins[2] = JSONUtils.ParseInt("pvp_perfect", wonData, 0);
                    stats.wins[3] = JSONUtils.ParseInt("event", wonData, 0);
                }

                //openend
                if (JSONUtils.ContainsNotNull("card_packs", dict))
                {
                    var openedData = dict["card_packs"].AsDictionary;
                    // Slots: 0 free, 1 pvp, 2 pack_shop, 3 loot.
                    stats.cardPacksOpened[1] = JSONUtils.ParseInt("pvp", openedData, 0);
                    stats.cardPacksOpened[2] = JSONUtils.ParseInt("pack_shop", openedData, 0);
                    stats.cardPacksOpened[0] = JSONUtils.ParseInt("free", openedData, 0);
                    stats.cardPacksOpened[3] = JSONUtils.ParseInt("loot", openedData, 0);
                    // Slot 4 is derived rather than read: pvp wins plus perfect pvp wins plus free
                    // packs, for example 5 + 2 + 3 = 10. It uses wins set earlier in this call, or
                    // the old values when "wins" was absent, so the wins block must stay before
                    // this one.
                    stats.cardPacksOpened[4] = stats.wins[1] + stats.wins[2] + stats.cardPacksOpened[0];
                }
                //stickers placed
                if (JSONUtils.ContainsNotNull("stickers_placed", dict))
                {
                    var stickerData = dict["stickers_placed"].AsDictionary;
                    // Keys are array indices. Non-numeric keys and indices at or past the array
                    // end are skipped.
                    foreach (var key in stickerData)
                    {
                        int typeKey = 0;
                        if (int.TryParse(key.Key, out typeKey))
                        {
                            if (typeKey < stats.stickersPlaced.Length)
                            {
                                stats.stickersPlaced[typeKey] = JSONUtils.ParseInt(key.Key, stickerData, 0);
                            }
                        }
                    }
                }
                ParseKeyList(dict, "stickers_placed", stats.stickersPlaced);
                //donated
                if (JSONUtils.ContainsNotNull("donated", dict))
                {
                    // Inside "donated", the "cards" and "items" sub-objects fill the donated-cards
                    // and donated-stickers arrays by index.
                    var donated = dict["donated"].AsDictionary;
                    ParseKeyList(donated, "cards", stats.cardsDonated);
                    ParseKeyList(donated, "items", stats.stickersDonated);
                }

                stats.lockersOpened = JSONUtils.ParseInt("lockers_opened", dict, 0);
                stats.currentSeasonPvpStats.pvpMaxRank = JSONUtils.ParseInt("pvp_rank", dict, 1);
                stats.heroAttacks = JSONUtils.ParseInt("hero_attacks", dict, 0);
                stats.sessionCount = JSONUtils.ParseInt("sessions", dict, 1);

                if(JSONUtils.ContainsNotNull("cards", dict))
                {
                    var cardData = dict["cards"].AsDictionary;
                    // usedCards is rebuilt only when "cards" is present. Counts for the same card
                    // id are summed across all type groups; for example, {"a":{"7":2},"b":{"7":3}}
                    // gives usedCards[7] = 5.
                    stats.usedCards.Clear();
                    foreach (var key in cardData)
                    {
                        var typeData = key.Value.AsDictionary;
                        foreach (var card in typeData)
                        {
                            int cardKey = 0;
                            if (int.TryParse(card.Key, out cardKey))
                            {
                                if(!stats.usedCards.ContainsKey(cardKey))
                                {
                                    stats.usedCards.Add(cardKey, 0);
                                }
                                stats.usedCards[cardKey] += JSONUtils.ParseInt(card.Key, typeData, 0);
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                Debug.LogError("could not parse statistics");
            }
        }

        /// <summary>
        /// Writes each numeric-keyed value under dict[key] into resultList at that index. A missing
        /// section, non-numeric keys and indices at or past the length are ignored, and slots that
        /// are not named keep their previous values.
        /// </summary>
        private void ParseKeyList(Dictionary<string, fsData> dict, string key, int[] resultList)
        {
            if (JSONUtils.ContainsNotNull(key, dict))
            {
                var signData = dict[key].AsDictionary;
                foreach (var sign in signData)
                {
                    int signKey = 0;
                    if (int.TryParse(sign.Key, out signKey))
                    {
                        if (signKey < resultList.Length)
                        {
                            resultList[signKey] = JSONUtils.ParseInt(sign.Key, signData, 0);
                        }
                    }
                }
            }
        }
    }
}
