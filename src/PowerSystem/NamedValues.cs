/*
 * Holds the shared key names used in a power's named-value dictionary, plus a typed lookup into
 * that dictionary. The lookup returns the stored object directly when its type fits and otherwise
 * tries a Convert.ChangeType conversion. It falls back to the supplied default when the dictionary
 * is null, the key is absent or the conversion fails.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace PrivoTro.DragonFire.PowerSystem
{
    public static class NamedValues
    {
        public static readonly string CasterId = "CasterId";
        public static readonly string CastPosition = "CastPosition";
        public static readonly string IgnoreAreaBoundaries = "IgnoreAreaBoundaries";
        public static readonly string CastTeam = "CastTeam";
        public static readonly string TriggerTargetId = "TriggerTargetId";
        public static readonly string DamageDone = "DamageDone";
        public static readonly string LastSpawned = "LastSpawned";
        public static readonly string ActivationCounter = "ActivationCounter";
        public static readonly string TargetId = "TargetId";
        public static readonly string HitPosition = "HitPosition";
        public static readonly string KillerId = "KillerId";
        public static readonly string AttackCounter = "AttackCounter";
        public static readonly string PowerRandomUniqueId = "PowerRandomUniqueId";
        public static readonly string NearestFriendlyUnitId = "NearestFriendlyUnitId";

        /// <summary>
        /// The Optional attribute lets callers omit defaultValue, in which case it receives
        /// default(T), such as 0 for int or null for string.
        /// </summary>
        public static T GetNamedValueValue<T>(Dictionary<string, object> namedValues, string namedValueName, [Optional] T defaultValue)
        {
            if (namedValues != null)
            {
                var namedValueType = typeof(T);

                // This only warns: types other than Vector3, float, int and string are still
                // looked up and returned.
                if(!typeof(Vector3).IsAssignableFrom(namedValueType) 
                    && !typeof(float).IsAssignableFrom(namedValueType) 
                    && !typeof(int).IsAssignableFrom(namedValueType) 
                    && !typeof(string).IsAssignableFrom(namedValueType))
                {
                    Debug.LogWarning("NamedValue type " + namedValueType + " not serializable ");
                }

                object resultObject;
                var namedValueFound = namedValues.TryGetValue(namedValueName, out resultObject);

                if (namedValueFound)
                {
                    if (typeof(T).IsAssignableFrom(resultObject.GetType()))
                    {
                        return (T) resultObject;
                    }
                    else
                    {
                        try
                        {
                            // For example, a stored int 3 requested as float becomes 3f. A value
                            // that cannot be converted throws here, and the exception is
                            // swallowed, so execution reaches the warning and then returns the
                            // default.
                            return (T)System.Convert.ChangeType(resultObject, namedValueType);
                        }
                        catch
                        {
                        }
                    }
                
                    Debug.LogWarning("Type of " + namedValueName + " is not matching " + typeof(T));
                }
            }

            return defaultValue;
        }
    }
}
