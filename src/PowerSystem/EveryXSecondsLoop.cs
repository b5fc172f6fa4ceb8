/*
 * Fires a loop's effects once per configured interval, with the first firing due at time zero. The
 * interval comes from the "Time" expression in the config's Params and is also reported as a card
 * stat.
 */
using FullSerializer;
namespace PrivoTro.DragonFire.PowerSystem
{
    public class EveryXSecondsLoop : Loop
    {
        Expression time;
        CardStatConfigFormula cardVariable;
    
        public EveryXSecondsLoop(fsData config) : base(config)
        {
            var entry = config.AsDictionary;
            var dict = entry["Params"].AsDictionary;
        
            time = JSONUtils.ParseExpression("Time", dict, "0");
            cardVariable = CardStatConfigFormula.parse("Time", dict, this);
        }

        public override bool ShouldActivateEffects(ActivePowerData data, float timeDelta)
        {
            PowerTools.UpdateConstants(time, data.namedValues);
            // With Time 2 and 5.0 seconds elapsed, 5/2 = 2.5 truncates to 2, plus 1 gives 3 due
            // activations, so effects fire while fewer than 3 iterations have run.
            var effectsShouldHaveBeenActivatedByTime = (int) (data.timeSinceActivation / time.EvaluateFloat()) + 1;
            if (data.loopIterationCounter < effectsShouldHaveBeenActivatedByTime)
            {
                return true;
            }

            return false;
        }

        public override void GetPowerStats(CardStatConfigs cardVariables)
        {
            base.GetPowerStats(cardVariables);
            cardVariables.Add(cardVariable);
        }
    }
}
