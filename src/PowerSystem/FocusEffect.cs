using System.Collections.Generic;
using FullSerializer;

namespace PrivoTro.DragonFire.PowerSystem
{
    /// <summary>
    /// Asks the camera to focus on the units it selects. With OnStart the focus already starts on
    /// the caster when the power is used, and this effect's activation only adds its targets.
    /// </summary>
    public class FocusEffect : Effect
    {
        public static FocusEvents.FocusDelegate OnTriggerFocusEffectCallbacks = delegate { };

        public bool activateOnStart;

        public FocusEffect(Dictionary<string, fsData> config, ActiveEffectData data, EffectNode owner)
            : base(config, data, owner)
        {
            Dictionary<string, fsData> prms = config.ContainsKey("Params") ? config["Params"].AsDictionary : new Dictionary<string, fsData>();
            activateOnStart = JSONUtils.ParseBool("OnStart", prms, false);
        }

        public override void Activate(ActiveEffectData data)
        {
            base.Activate(data);

            // All targets are handed over at once, so the camera can centre on them together.
            List<Unit> units = new List<Unit>();
            foreach (Selectable target in data.targets)
            {
                if (target.type != Selectable.Type.Unit)
                {
                    continue;
                }

                Unit unit = logic.GetAnyCharacter(target.unitId);
                if (unit != null)
                {
                    units.Add(unit);
                }
            }

            OnTriggerFocusEffectCallbacks(units);
        }
    }
}
