/*
 * Abstract base for the repeating node a power may hold. It parses an optional effect impact and
 * an optional list of end triggers from config. It adds the end triggers' stats to the base node's
 * stats.
 */
using FullSerializer;
using System.Collections.Generic;
namespace PrivoTro.DragonFire.PowerSystem
{
    public abstract class Loop : Node
    {
        public abstract bool ShouldActivateEffects(ActivePowerData data, float timeDelta);

        public List<LoopEndTrigger> endTriggers;
        public Effect.Impact impact;
    
        public Loop(fsData data) : base(data)
        {
            var config = data.AsDictionary;
            // endTriggers stays null, not empty, when the config has no EndTriggers key, so
            // readers must null-check it as GetPowerStats does.
            endTriggers = null;

            if (config.ContainsKey("EffectImpact")) 
            {
                // Enum.Parse throws if the EffectImpact string names no member of Effect.Impact.
                impact = (Effect.Impact)System.Enum.Parse(typeof(Effect.Impact), JSONUtils.ParseString("EffectImpact", config, null));
            }

            if (config.ContainsKey("EndTriggers")) 
            {
                endTriggers = new List<LoopEndTrigger>();
                var entries = config["EndTriggers"].AsList;
                foreach(var entry in entries)
                {
                    var endTrigger = new LoopEndTrigger(entry);
                    endTriggers.Add(endTrigger);
                }
            }
        }

        public override void GetPowerStats(CardStatConfigs cardVariables)
        {
            base.GetPowerStats(cardVariables);
            if (endTriggers != null) {
                foreach (var endTrigger in endTriggers)
                {
                    endTrigger.GetPowerStats(cardVariables);
                }
            }
        }
    }
}
