/*
 * Reads four physical tuning values from a JSON object into readonly MemFloat fields, which only
 * this constructor can set. For each missing key, the fallback is the field's current value. At
 * that point the field is still unassigned, so it holds its type's default.
 */
using FullSerializer;
using System;
using System.Collections.Generic;

namespace PrivoTro.DragonFire
{
    [Serializable]
    public class PhysicsProperties
    {
        public readonly MemFloat FrictionCoefficient;
        public readonly MemFloat RestingFriction;
        public readonly MemFloat BounceFactor;
        public readonly MemFloat Weight;

        //--------------------------------------------------------------------------------------------
        // Constructors
        //--------------------------------------------------------------------------------------------
        public PhysicsProperties(fsData json)
        {
            Dictionary<string, fsData> dict = json.AsDictionary;

            // Each field is read here before it is assigned, so its fallback is default(MemFloat)
            // converted to float.
            Weight = (MemFloat)JSONUtils.ParseFloat("Weight", dict, (float)Weight);
            BounceFactor = (MemFloat)JSONUtils.ParseFloat("BounceFactor", dict, (float)BounceFactor);
            RestingFriction = (MemFloat)JSONUtils.ParseFloat("RestingFriction", dict, (float)RestingFriction);
            FrictionCoefficient = (MemFloat)JSONUtils.ParseFloat("FrictionCoefficient", dict, (float)FrictionCoefficient);
        }
    }
}
