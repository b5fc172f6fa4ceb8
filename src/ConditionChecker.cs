/*
 * Parses a JSON list of conditions, each a function name plus name/value string parameters, and
 * evaluates them by reflection. CheckConditions looks up a private instance method with that exact
 * name and invokes it with the parameter dictionary. The list passes only if every method returns
 * true; evaluation stops at the first false, and a null list passes. The checks read player,
 * inventory, episode and online configuration state. Most of them return false when their required
 * parameter is missing or empty.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Reflection;
using FullSerializer;

namespace PrivoTro.DragonFire
{
    public class ConditionChecker : OnDemandSingletonMonoBehaviour<ConditionChecker>
    {
        /// <summary>
        /// function names the private check method to call, and parameters maps parameter names to
        /// raw strings that each check parses itself.
        /// </summary>
        public struct Condition
        {
            public string function;
            public Dictionary<string, string> parameters;
        }

        /// <summary>
        /// Expects a JSON array of objects, each with function_name and an optional parameters
        /// array of name/value objects. An object without parameters gets an empty dictionary.
        /// </summary>
        public List<Condition> FromJSON(fsData json)
        {
            var top = json.AsList;

            var conditions = new List<Condition>();

            foreach (fsData data in top)
            {
                Dictionary<string, fsData> parameter = data.AsDictionary;
                Condition condition;
                condition.function = JSONUtils.ParseString("function_name", parameter);
                condition.parameters = new Dictionary<string, string>();
                if (parameter.ContainsKey("parameters"))
                {
                    var parameters = parameter["parameters"].AsList;

                    foreach (fsData data2 in parameters)
                    {
                        Dictionary<string, fsData> parameter2 = data2.AsDictionary;
                        string name = JSONUtils.ParseString("name", parameter2);
                        string value = JSONUtils.ParseString("value", parameter2);
                        // Dictionary.Add throws if a parameter name repeats within one condition.
                        condition.parameters.Add(name, value);
                    }
                }
                conditions.Add(condition);
            }

            return conditions;
        }

        public bool CheckConditions(List<Condition> conditions)
        {
            if (conditions != null)
            {
                foreach (var condition in conditions)
                {
                    // Only non-public instance methods are searched, so only the private checks in
                    // this class can be named. An unknown name leaves mi null, and the Invoke call
                    // then throws.
                    var mi = this.GetType().GetMethod(condition.function, BindingFlags.NonPublic | BindingFlags.Instance);
                    // Every check must accept the parameter dictionary and return bool, because
                    // the result is unboxed to bool.
                    var check = (bool)mi.Invoke(this, new object[] { condition.parameters });
                    if (!check)
                        return false;
                }
            }
            return true;
        }

        /// <summary>
        /// With paying_only "true", a user with more than zero USD spent passes; with "false", only
        /// a user with exactly zero passes. bool.Parse throws on any other text.
        /// </summary>
        private bool paying_users(Dictionary<string, string> parameters)
        {
            string paying_only;
            if (parameters.TryGetValue("paying_only", out paying_only) && !string.IsNullOrEmpty(paying_only))
            {
                bool isPayingOnly = bool.Parse(paying_only);
                int usdSpentOnUser = Singleton<PhoneUIData>.Instance.statistics.currencyUsed[(int)PhoneUIStatistics.CurrencyType.USD];
                if (isPayingOnly && usdSpentOnUser > 0)
                {
                    return true;
                }
                else if (!isPayingOnly && usdSpentOnUser == 0)
                {
                    return true;
                }
            }
            return false;
        }

        private bool player_level_gte(Dictionary<string, string> parameters)
        {
            string conditionLevel;
            if (parameters.TryGetValue("level", out conditionLevel) && !string.IsNullOrEmpty(conditionLevel))
            {
                int currentLevel = PlayerConfig.experienceConfig.GetPlayerLevelFromExperience(ClientMetaGame.MetaPlayer.Experience);
                // For example, level "10" passes at player level 10 or higher.
                if (currentLevel >= int.Parse(conditionLevel))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// With no stage, episode is treated as one-based and the last level of that episode is
        /// checked: episode "3" looks up index 2. With a stage, episode and stage are used as keys
        /// directly. The check passes only when the chosen level has been completed at least once,
        /// and it fails when no levels are loaded.
        /// </summary>
        private bool episode_stage_gte(Dictionary<string, string> parameters)
        {
            string _value;
            int episodeId = 0;
            int stageId = -1;
            if (parameters.TryGetValue("episode", out _value) && !string.IsNullOrEmpty(_value))
            {
                episodeId = int.Parse(_value);
            }
            if (parameters.TryGetValue("stage", out _value) && !string.IsNullOrEmpty(_value))
            {
                stageId = int.Parse(_value);
            }

            if (Singleton<Episodes>.Instance.levels != null && Singleton<Episodes>.Instance.levels.Count > 0)
            {
                string level = string.Empty;
                if (stageId == -1)
                {
                   // Episodes 0 and 1 both map to index 0.
                   episodeId = (episodeId > 0 ? episodeId - 1 : episodeId);
                   level = Singleton<Episodes>.Instance.GetLastLevelInEpisode(episodeId);
                }
                else
                {
                    if(Singleton<Episodes>.Instance.levels.ContainsKey(episodeId))
                    {
                        // On a miss, TryGetValue sets level to null, which the empty check below
                        // rejects.
                        Singleton<Episodes>.Instance.levels[episodeId].TryGetValue(stageId, out level);
                    }
                }
                
                if (!string.IsNullOrEmpty(level))
                {
                    LevelConfig lc = LevelConfigs.GetLevel(level);
                    LevelMetaData data = ClientMetaGame.MetaPlayer.GetLevelData(lc.IntId);
                    if(data.amountLevelCompleted > 0)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        private bool has_card(Dictionary<string, string> parameters)
        {
            string conditionCardId;
            if (parameters.TryGetValue("card_id", out conditionCardId) && !string.IsNullOrEmpty(conditionCardId))
            {
                int cardId = int.Parse(conditionCardId);
                Card card = ClientMetaGame.MetaPlayer.FindCard(cardId);
                if (card != null)
                {
                    string _value;

                    // The card must be owned. card_level, card_count_gte and card_count_lt are
                    // each optional, and each one present must hold. For example, card_count_gte
                    // "2" with card_count_lt "5" passes for duplicateCount 2 through 4.
                    if (parameters.TryGetValue("card_level", out _value) && !string.IsNullOrEmpty(_value) && card.techTree.starLevel < int.Parse(_value))
                    {
                        return false;
                    }
                    if (parameters.TryGetValue("card_count_gte", out _value) && !string.IsNullOrEmpty(_value) && card.duplicateCount < int.Parse(_value))
                    {
                        return false;
                    }
                    if (parameters.TryGetValue("card_count_lt", out _value) && !string.IsNullOrEmpty(_value) && card.duplicateCount >= int.Parse(_value))
                    {
                        return false;
                    }

                    return true;
                }
            }
            return false;
        }

        private bool has_gear(Dictionary<string, string> parameters)
        {
            string conditionGearId;
            if (parameters.TryGetValue("gear_id", out conditionGearId) && !string.IsNullOrEmpty(conditionGearId))
            {
                ItemId gearId = (ItemId)int.Parse(conditionGearId);

                // An id that is not gear fails even if the player holds it.
                if(HeroEquippableItemConfigs.IsGear(gearId))
                {
                    return ClientMetaGame.MetaPlayer.inventory.GetItemAmount(gearId) > 0;
                }
            }
            return false;
        }

        private bool has_item(Dictionary<string, string> parameters)
        {
            string conditionItemId;
            if (parameters.TryGetValue("item_id", out conditionItemId) && !string.IsNullOrEmpty(conditionItemId))
            {
                ItemId itemId = (ItemId)int.Parse(conditionItemId);
                int amount = ClientMetaGame.MetaPlayer.inventory.GetItemAmount(itemId);
                // Any amount of zero fails before the bounds are read. With item_count_gte "3", an
                // amount of 2 fails.
                if (amount > 0)
                {
                    string _value;
                    if (parameters.TryGetValue("item_count_gte", out _value) && !string.IsNullOrEmpty(_value) && amount < int.Parse(_value))
                    {
                        return false;
                    }
                    if (parameters.TryGetValue("item_count_lt", out _value) && !string.IsNullOrEmpty(_value) && amount >= int.Parse(_value))
                    {
                        return false;
                    }
                    return true;
                }
            }
            return false;
        }

        private bool wallet_size_gte(Dictionary<string, string> parameters)
        {
            string value;
            if (parameters.TryGetValue("wallet_size_min", out value) && !string.IsNullOrEmpty(value))
            {
                // wallet_size_min is compared with the amount of the USDCentCurrency item, so it
                // is written in those units.
                if (ClientMetaGame.MetaPlayer.inventory.GetItemAmount(ItemId.USDCentCurrency) >= int.Parse(value))
                {
                    return true;
                }
            }
            return false;
        }

        private bool country_code_in(Dictionary<string, string> parameters)
        {
            string value;
            if (parameters.TryGetValue("country_codes", out value) && !string.IsNullOrEmpty(value))
            {
                // This is a substring test on the raw list text, so "US,DE" passes for "US". An
                // empty local country code always fails.
                if (!string.IsNullOrEmpty(OnlineConfiguration.countryCode) && value.Contains(OnlineConfiguration.countryCode))
                {
                    return true;
                }
            }
            return false;
        }

        private bool random_between(Dictionary<string, string> parameters)
        {
            string valueGTE, valueLT;
            if (parameters.TryGetValue("value_gte", out valueGTE) && !string.IsNullOrEmpty(valueGTE) &&
                parameters.TryGetValue("value_lt", out valueLT) && !string.IsNullOrEmpty(valueLT))
            {
                // Parsing with the invariant culture reads "0.5" with a dot whatever the device
                // locale.
                float randomValueGTE = float.Parse(valueGTE, System.Globalization.CultureInfo.InvariantCulture);
                float randomValueLT = float.Parse(valueLT, System.Globalization.CultureInfo.InvariantCulture);
                // The range is half-open: value_gte "0" with value_lt "0.5" passes for 0.0 but not
                // for 0.5.
                if (OnlineConfiguration.vallaraRandomValue >= randomValueGTE && OnlineConfiguration.vallaraRandomValue < randomValueLT)
                {
                    return true;
                }
            }
            return false;
        }
    }

}
