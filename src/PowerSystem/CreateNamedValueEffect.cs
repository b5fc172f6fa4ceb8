using System.Collections.Generic;
using FullSerializer;

namespace PrivoTro.DragonFire.PowerSystem
{
    /// <summary>
    /// Stores the result of its Value formula under Name among the power's named values, for the
    /// nodes after it. The formula reads the named values and SelectionCount, the number of
    /// selected targets so far.
    /// </summary>
    public class CreateNamedValueEffect : Node
    {
        private string name;
        private Expression value;
        private CardStatConfigFormula valueVariable;

        public CreateNamedValueEffect(fsData data) : base(data)
        {
            Dictionary<string, fsData> prms = data.AsDictionary["Params"].AsDictionary;
            name = JSONUtils.ParseString("Name", prms);
            value = JSONUtils.ParseExpression("Value", prms, "0");
            valueVariable = CardStatConfigFormula.parse("Value", prms, this);
        }

        public void Activate(Dictionary<string, object> namedValues, Selection selection)
        {
            UpdateConstants(value, namedValues);
            Expression.SetGlobalConstant("SelectionCount", selection != null ? selection.Count : 0);
            namedValues[name] = value.EvaluateFloat();
        }

        public override void GetPowerStats(CardStatConfigs cardVariables)
        {
            base.GetPowerStats(cardVariables);
            cardVariables.Add(valueVariable);
        }
    }
}
