using System.Collections.Generic;
using FullSerializer;

namespace PrivoTro.DragonFire.PowerSystem
{
	/// <summary>
	/// Selects the caster's currently targeted unit if it is still valid.
	/// 
	/// Inputs: Nothing, CasterId named value.
	/// Outputs: a Selectable.Type.Unit selection of the unit that caster is currently targeting.
	/// </summary>
	public class CasterTargetSelector : Selector
	{
		public CasterTargetSelector(fsData data) : base(data) {}

		public override void Transform(Dictionary<string, object> namedValues, Selection input)
		{
			// The output is empty when the caster is unknown or has no current target. The target
			// isn't checked here for being alive or targetable.
			int currentId = NamedValues.GetNamedValueValue<int>(namedValues, NamedValues.CasterId, -1);
			Unit caster = logic.GetAnyCharacter(currentId);

			input.Clear(Selectable.Type.Unit);
			if (caster != null && caster.target.unit != null)
			{
				Unit unit = caster.target.unit;
				input.Add(new Selectable(unit.id, unit.position));
			}
		}
	}
}
