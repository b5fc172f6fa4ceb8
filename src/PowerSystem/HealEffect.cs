using System.Collections.Generic;
using FullSerializer;

namespace PrivoTro.DragonFire.PowerSystem
{
    /// <summary>
    /// Gives each selected living unit "Amount" hit points back, as far as its health bar section
    /// allows.
    /// </summary>
    public class HealEffect : Effect
    {
        private Expression amount;
        private CardStatConfigFormula amountVariable;

        public HealEffect(Dictionary<string, fsData> config, ActiveEffectData data, EffectNode owner) : base(config, data, owner)
        {
            // A config without a Params entry throws KeyNotFoundException here.
            Dictionary<string, fsData> prms = config["Params"].AsDictionary;

            amount = JSONUtils.ParseExpression("Amount", prms, "0");
            amountVariable = CardStatConfigFormula.parse("Amount", prms, this);
        }

        protected override void Activate(int unitId)
        {
            Unit character = GetCharacter(unitId);
            // An id with no character behind it is skipped without error.
            if (character == null)
            {
                return;
            }

            // The amount is evaluated again for every activated unit, after its constants are
            // updated.
            UpdateConstants(amount);
            character.Heal(amount.EvaluateInt());
        }

        public override void GetPowerStats(CardStatConfigs cardVariables)
        {
            base.GetPowerStats(cardVariables);
            cardVariables.Add(amountVariable);
        }
    }
}
