using System.Collections.Generic;
using FullSerializer;

namespace PrivoTro.DragonFire.PowerSystem
{
    /// <summary>
    /// Hurts each selected unit once by "Amount", in the caster's name when there is one.
    /// "HideDamage" deals it without the hurt reaction and the shown number.
    /// </summary>
    public class DamageEffect : Effect
    {
        private Expression amount;
        private CardStatConfigFormula amountVariable;
        private bool hideDamage;

        public DamageEffect(Dictionary<string, fsData> config, ActiveEffectData data, EffectNode owner) : base(config, data, owner)
        {
            Dictionary<string, fsData> prms = config["Params"].AsDictionary;

            amount = JSONUtils.ParseExpression("Amount", prms, "0");
            amountVariable = CardStatConfigFormula.parse("Amount", prms, this);
            hideDamage = JSONUtils.ParseBool("HideDamage", prms, false);
        }

        protected override void Activate(int unitId)
        {
            Unit character = GetCharacter(unitId);
            if (character == null)
            {
                return;
            }

            UpdateConstants(amount);
            int attackerId = NamedValues.GetNamedValueValue<int>(data.namedValues, NamedValues.CasterId, -1);
            character.handler.HandleDamage(attackerId, amount.EvaluateInt(), hideDamage);
        }

        public override void GetPowerStats(CardStatConfigs cardVariables)
        {
            base.GetPowerStats(cardVariables);
            cardVariables.Add(amountVariable);
        }
    }
}
