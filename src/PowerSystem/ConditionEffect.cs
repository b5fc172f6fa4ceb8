using System.Collections.Generic;
using FullSerializer;

namespace PrivoTro.DragonFire.PowerSystem
{
    /// <summary>
    /// Stops the rest of a power's nodes for this run when its Formula is false. The formula reads
    /// the power's named values and SelectionCount, the number of selected targets so far.
    /// </summary>
    public class ConditionEffect : Node
    {
        private Expression formula;
        private CardStatConfigFormula formulaVariable;

        public ConditionEffect(fsData data) : base(data)
        {
            Dictionary<string, fsData> prms = data.AsDictionary["Params"].AsDictionary;
            formula = JSONUtils.ParseExpression("Formula", prms, "1");
            formulaVariable = CardStatConfigFormula.parse("Formula", prms, this);
        }

        public bool Evaluate(Dictionary<string, object> namedValues, Selection selection)
        {
            UpdateConstants(formula, namedValues);
            Expression.SetGlobalConstant("SelectionCount", selection != null ? selection.Count : 0);
            return formula.EvaluateBool();
        }

        public override void GetPowerStats(CardStatConfigs cardVariables)
        {
            base.GetPowerStats(cardVariables);
            cardVariables.Add(formulaVariable);
        }
    }
}
