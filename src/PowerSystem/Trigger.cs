/*
 * Wraps a parsed JSON trigger or end trigger as a type plus an optional parameter container. Both
 * classes hand parameter lookups and stat collection to that container, and the trigger type's
 * name is passed to it so it can parse formulas.
 */
using System.Collections.Generic;
using FullSerializer;
using UnityEngine;

namespace PrivoTro.DragonFire.PowerSystem
{
    public class Trigger : ICardStatProvider
    {
        public TriggerType type;
        private TriggerCustomParameterContainer parameters;

        public Trigger(fsData json)
        {
            Dictionary<string, fsData> dict = json.AsDictionary;

            // When "Type" is missing, the fallback passed here is CardPlayed.
            type = JSONUtils.ParseEnum("Type", dict, TriggerType.CardPlayed);
            parameters = null;
            // Without a "Params" key, parameters stays null. HasParameter and GetPowerStats then
            // do nothing, and AddParameter discards the value.
            if (dict.ContainsKey("Params"))
            {
                parameters = new TriggerCustomParameterContainer(dict["Params"], type.ToString());
            }
        }

        public T GetParameter<T>(string paramName)
        {
            return parameters.GetParameter<T>(paramName);
        }

        public bool HasParameter(string name)
        {
            if (parameters == null) return false;
            return parameters.parameters.ContainsKey(name);
        }

        public void AddParameter(string name, System.Object value)
        {
            if (parameters != null)
                parameters.AddParameter(name, value);
        }

        public void GetPowerStats(CardStatConfigs cardVariables)
        {
            if (parameters != null)
                parameters.GetPowerStats(cardVariables);
        }
    }

    public class EndTrigger : ICardStatProvider
    {
        public EndTriggerType type;
        private TriggerCustomParameterContainer parameters;

        public EndTrigger(fsData json)
        {
            Dictionary<string, fsData> dict = json.AsDictionary;

            // When "Type" is missing, the fallback passed here is Never.
            type = JSONUtils.ParseEnum("Type", dict, EndTriggerType.Never);
            parameters = null;
            if (dict.ContainsKey("Params"))
            {
                parameters = new TriggerCustomParameterContainer(dict["Params"], type.ToString());
            }
        }

        /// <summary>
        /// Builds an end trigger of type Never with no parameters, the same result as JSON that has
        /// neither key.
        /// </summary>
        public EndTrigger()
        {
            parameters = null;
            type = EndTriggerType.Never;
        }

        /// <summary>
        /// The class constraint allows returning null when no parameters were parsed, instead of a
        /// default value.
        /// </summary>
        public T GetParameter<T>(string paramName) where T : class
        {
            if (parameters == null) return null;
            return parameters.GetParameter<T>(paramName);
        }

        public bool HasParameter(string name)
        {
            if (parameters == null) return false;
            return parameters.parameters.ContainsKey(name);
        }

        public void GetPowerStats(CardStatConfigs cardVariables)
        {
            if (parameters != null)
                parameters.GetPowerStats(cardVariables);
        }
    }

}
