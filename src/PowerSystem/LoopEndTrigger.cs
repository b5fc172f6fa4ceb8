/*
 * Builds a loop-end trigger from a JSON object. Its type comes from "Type", and an optional
 * "Params" object goes into a parameter container labelled with the type's name. Parameter lookups
 * and stat collection are forwarded to that container.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using FullSerializer;

namespace PrivoTro.DragonFire.PowerSystem
{
    /// <summary>
    /// DATA CLASS FOR LOOP END TRIGGER STUFF.
    /// </summary>
    public class LoopEndTrigger : ICardStatProvider
    {
        public LoopEndTriggerType type;
        private TriggerCustomParameterContainer parameters;

        public LoopEndTrigger(fsData json)
	    {
            Dictionary<string, fsData> properties = json.AsDictionary;

            // CasterDied is passed as the fallback type for parsing.
            type = JSONUtils.ParseEnum<LoopEndTriggerType>("Type", properties, LoopEndTriggerType.CasterDied);
            parameters = null;

            if (properties.ContainsKey("Params"))
            {
                parameters = new TriggerCustomParameterContainer(properties["Params"], type.ToString());
            }
	    }

        public T GetParameter<T>(string paramName)
        {
            // Needs a trigger built with "Params", since the container is null otherwise; call
            // HasParameter first.
            return parameters.GetParameter(paramName, default(T));
        }

        public bool HasParameter(string name)
        {
            if (parameters == null)
                return false;
            return parameters.parameters.ContainsKey(name);
        }

        public void GetPowerStats(CardStatConfigs cardVariables)
        {
            // A trigger without "Params" adds no stats.
            if (parameters != null)
            {
                parameters.GetPowerStats(cardVariables);
            }
        }
    }
}
