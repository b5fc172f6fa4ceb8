using System;
using System.Collections.Generic;
using FullSerializer;

namespace PrivoTro.DragonFire.PowerSystem
{
    /// <summary>
    /// A power node that makes effects. Its "Type" names an Effect class of this namespace with a
    /// (config, data, owner) constructor; every activation gets its own instance and data.
    /// </summary>
    public class EffectNode : Node
    {
        public Dictionary<string, fsData> config { get; private set; }

        private readonly Type effectType;

        public EffectNode(fsData data) : base(data)
        {
            config = data.AsDictionary;

            string typeName = config["Type"].AsString;
            effectType = Type.GetType("PrivoTro.DragonFire.PowerSystem." + typeName);
            if (effectType == null || !typeof(Effect).IsAssignableFrom(effectType))
            {
                throw new Exception("Unknown effect type: " + typeName);
            }
        }

        public ActiveEffectData CreateInstance()
        {
            ActiveEffectData data = new ActiveEffectData();
            data.effect = (Effect)Activator.CreateInstance(effectType, new object[] { config, data, this });
            return data;
        }

        public override void GetPowerStats(CardStatConfigs cardVariables)
        {
            base.GetPowerStats(cardVariables);
            CreateInstance().effect.GetPowerStats(cardVariables);
        }
    }
}
