/*
 * Turns a JSON object of trigger parameters into a name-to-value table, storing integers,
 * booleans, parsed formula expressions or plain strings. String values that parse as expressions
 * are also turned into stat formulas, which GetPowerStats later appends to a caller's collection.
 * GetParameter reads the table back, casting to the caller's type or returning the formula text
 * for strings.
 */
using System.Collections.Generic;
using FullSerializer;
using System;
using UnityEngine;

namespace PrivoTro.DragonFire.PowerSystem
{
    public class TriggerCustomParameterContainer : ICardStatProvider
    {
        public Dictionary<string, System.Object> parameters = new Dictionary<string, System.Object>();
        /// <summary>
        /// Holds formulas in the order their keys were enumerated, and only for string values that
        /// parsed as expressions.
        /// </summary>
        private List<CardStatConfigFormula> cardVariables = new List<CardStatConfigFormula>();

        public TriggerCustomParameterContainer(fsData data, string triggerName)
        {
            var dict = data.AsDictionary;
            foreach (var param in dict)
            {
                if (param.Value.Type == fsDataType.Int64)
                {
                    // JSON integers are stored as int through a narrowing cast, so a caller must
                    // ask for int, not long.
                    int val = (int) param.Value.AsInt64;
                    System.Object value = val;
                    parameters.Add(param.Key, value);
                }
                else if (param.Value.Type == fsDataType.String)
                {
                    // A string first tries to become an Expression, with its formula recorded for
                    // stats. If that throws, the text is kept as a plain string and no formula is
                    // recorded. For example, "Damage": "2*x" would be stored as an Expression if
                    // it parses.
                    try
                    {
                        Expression val = new Expression(param.Value.AsString);
                        System.Object value = val;
                        parameters.Add(param.Key, value);
                        var stat = CardStatConfigFormula.parse(param.Key, dict, triggerName);
                        cardVariables.Add(stat);
                    }
                    catch (Exception)
                    {
                        System.Object value = param.Value.AsString;
                        parameters.Add(param.Key, value);
                    }
                }
                else if (param.Value.Type == fsDataType.Boolean)
                {
                    var val = param.Value.AsBool;
                    System.Object value = val;
                    parameters.Add(param.Key, value);
                }
                else
                {
                    // Any other JSON kind, such as a float, array or null, stops construction of
                    // the whole container.
                    throw new Exception("Unsupported trigger parameter type " + param.Value.Type);
                }
            }
        }

        /// <summary>
        /// When T is string, an Expression returns its formula text and a plain string returns
        /// itself. Any other stored value falls through to the warning and the default. For any
        /// other T, the stored object is cast directly, so an int asked for as bool throws
        /// InvalidCastException. A missing name logs a warning and returns defaultValue.
        /// </summary>
        public T GetParameter<T>(string name, T defaultValue = default(T))
        {
            System.Object value;
            var exists = parameters.TryGetValue(name, out value);
            if (exists)
            {
                if (typeof (T) == typeof (string))
                {
                    if (parameters[name].GetType() == typeof(Expression))
                    {
                        return (T) (System.Object) ((Expression) parameters[name]).formula;
                    }
                    if (parameters[name] is string)
                    {
                        return (T) parameters[name];
                    }
                }
                else
                {
                    return (T) parameters[name];
                }
            }

            Debug.LogWarning("Parameter " + name + " is not found " + typeof (T));
            return defaultValue;
        }

        public bool HasParameter(string name)
        {
            if (parameters == null) return false;
            return parameters.ContainsKey(name);
        }

        /// <summary>
        /// Unlike the constructor's Add, the indexer overwrites an existing name instead of
        /// throwing.
        /// </summary>
        public void AddParameter(string name, System.Object value)
        {
            if (parameters != null)
                parameters[name] = value;
        }

        /// <summary>
        /// Appends every recorded formula to the caller's collection and leaves this container's
        /// list unchanged, so calling it twice adds each formula twice.
        /// </summary>
        public void GetPowerStats(CardStatConfigs cardVariables)
        {
            for (int i = 0; i < this.cardVariables.Count; i++)
            {
                var stat = this.cardVariables[i];
                cardVariables.Add(stat);
            }
        }
    }
}
