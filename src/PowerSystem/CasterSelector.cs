using System.Collections.Generic;
using FullSerializer;

namespace PrivoTro.DragonFire.PowerSystem
{
	/// <summary>
	/// Selects the caster unit.
	/// 
	/// Inputs: Nothing, CasterId named value.
	/// Outputs: a Selectable.Type.Unit selection of the caster unit (if it's alive and still on the battlefield).
	/// </summary>
	public class CasterSelector : Selector
	{
		public CasterSelector(fsData data) : base(data) {}

		public override void Transform(Dictionary<string, object> namedValues, Selection input)
		{
			// If CasterId is missing it becomes -1. The output is then an empty unit selection.
			int casterId = NamedValues.GetNamedValueValue<int>(namedValues, NamedValues.CasterId, -1);
			Unit unit = logic.GetAnyCharacter(casterId);

			input.Clear(Selectable.Type.Unit);

			if (unit != null)
			{
				Selectable newSelectable = new Selectable(casterId, unit.position);
				input.Add(newSelectable);
			}
		}
	}
}
